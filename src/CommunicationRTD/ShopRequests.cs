namespace CommunicationRTD
{
	/// <summary>
	/// Spends quartz on refilling stamina.
	/// </summary>
	public class RequestBuyActionPoint : RequestCommon
	{
		public RequestBuyActionPoint(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Spends quartz on a fallen party's continue.
	/// </summary>
	public class RequestContinueQuest : RequestCommon
	{
		public RequestContinueQuest(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Spends quartz on more friend slots.
	/// </summary>
	public class RequestBuyMaxFriend : RequestCommon
	{
		public RequestBuyMaxFriend(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Spends quartz on more accessory slots.
	/// </summary>
	public class RequestBuyMaxAccessory : RequestCommon
	{
		public RequestBuyMaxAccessory(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Asks the server to allow buying a product before the store's payment opens.
	/// </summary>
	public class RequestGooglePlayBillBegin : RequestCommon
	{
		public string	product_id;
		public double	price;

		public RequestGooglePlayBillBegin(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Tells the server that the purchase it allowed was not paid.
	/// </summary>
	public class RequestPurchaseCancel : RequestCommon
	{
		public RequestPurchaseCancel(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// The store's receipt of a paid purchase (its signed data and signature) for the server to
	/// check before it grants the quartz.
	/// </summary>
	public class RequestGooglePlayBillPoint : RequestCommon
	{
		public string	signed_data;
		public string	signature;

		public RequestGooglePlayBillPoint(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
