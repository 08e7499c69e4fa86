namespace CommunicationRTD
{
	/// <summary>
	/// Moves another device's save data to this one: that player's user id and the password made
	/// there (MakePassword). The answer gives this device the player's new UUID.
	/// </summary>
	public class RequestMoveSaveData : RequestCommon
	{
		public uint		move_user_id;	// 移行元のユーザーID
		public string	password;		// 移行パスワード

		public RequestMoveSaveData(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	public class ResponseMoveSaveData : ResponseCommon
	{
		public struct Result
		{
			public uint		user_id;	// 移行したユーザーID
			public string	uuid;		// この端末の新しいUUID
		}

		public Result result;
	}
}
