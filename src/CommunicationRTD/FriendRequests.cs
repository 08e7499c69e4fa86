namespace CommunicationRTD
{
	public class RequestGetFriends : RequestCommon
	{
		public RequestGetFriends(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// Friends, requests sent and requests received, each with its friend_status.
	/// </summary>
	public class ResponseGetFriends : ResponseCommon
	{
		public FriendData[] result;
	}

	/// <summary>
	/// Looks a player up by user id.
	/// </summary>
	public class RequestSearchFriend : RequestCommon
	{
		public uint user_id;

		public RequestSearchFriend(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	public class ResponseSearchFriend : ResponseCommon
	{
		public SearchedFriend result;
	}

	/// <summary>
	/// Asks a player to become a friend.
	/// </summary>
	public class RequestSendFriendRequest : RequestCommon
	{
		public uint user_id;

		public RequestSendFriendRequest(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
