namespace CommunicationRTD
{
	public class RequestGetPresents : RequestCommon
	{
		public RequestGetPresents(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// The present box.
	/// </summary>
	public class ResponseGetPresents : ResponseCommon
	{
		public PresentData[] result;
	}

	/// <summary>
	/// Collects the reward of a map event (its id); the reward goes to the present box.
	/// </summary>
	public class RequestGetMapEventReward : RequestCommon
	{
		public uint map_event_id;

		public RequestGetMapEventReward(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// How often each map event has been joined, after the reward.
	/// </summary>
	public class ResponseGetMapEventReward : ResponseCommon
	{
		public MapEventCount[] result;
	}
}
