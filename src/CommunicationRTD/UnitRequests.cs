namespace CommunicationRTD
{
	public class RequestGetUnits : RequestCommon
	{
		public RequestGetUnits(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// The units the player holds and the saved parties.
	/// </summary>
	public class ResponseGetUnits : ResponseCommon
	{
		public struct Result
		{
			public UnitInfo[]				unit_list;
			public MasterDataRTD.PartyInfo	party_info;
		}

		public Result result;
	}
}
