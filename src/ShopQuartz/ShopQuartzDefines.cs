namespace ShopQuartz
{
	/// <summary>
	/// The buyer's age group picked in the age dialog before paying. The two under-20 groups have
	/// a spending ceiling (GlobalDefines.PURCHASE_CEILING_*); 20 and above has none.
	/// </summary>
	public enum E_BUYER_AGE
	{
		E_BUYER_AGE_16UNDER,
		E_BUYER_AGE_FROM_16_DURING_19,
		E_BUYER_AGE_20ABOVE,
	}

	/// <summary>Steps of the iOS store: ask StoreManager for the products, then wait for them.</summary>
	public enum E_IOS_SEQ
	{
		INIT,
		GET_PRODUCT,
	}

	/// <summary>
	/// Steps of the Google Play billing flow the shops run through StoreManager: set billing up,
	/// read the store's products and pending purchases, consume (restore) purchases left unconsumed,
	/// and after a payment check the products again and consume the paid one so the server grants
	/// the quartz.
	/// </summary>
	public enum E_IAB_SEQ
	{
		INIT,
		GET_PRODUCT,
		RESTORE_BILL,
		POINT_CHECK,
		POINT_BILL,
	}

	/// <summary>
	/// Where the quartz shop goes back to after a retry dialog: the values are the shop's own mode
	/// numbers (MMShopQuartz.Update), GET_PRODUCT fetching the product list again and
	/// PURCHASE_AND_BEG running the current billing step again.
	/// </summary>
	public enum E_SEQ_PURCHASE
	{
		GET_PRODUCT			= 5200,
		PURCHASE_AND_BEG	= 5400,
	}
}
