namespace CommunicationRTD
{
	/// <summary>
	/// Authorization answer: the player's status. Its session comes back as the RTDSESSID cookie.
	/// </summary>
	public class ResponseAuthUser : ResponseCommon
	{
		public ComPlayerData result;
	}

	/// <summary>
	/// Create-user answer: the new player's status and the server's time of creation.
	/// </summary>
	public class ResponseCreateUser : ResponseCommon
	{
		public ComPlayerData	result;
		public string			create_date;	// 作成日時(サーバーのローカル時刻)
	}

	/// <summary>
	/// The answer of a request that changes the player's status (name, stamina, limits, tutorial
	/// progress): the status after the change.
	/// </summary>
	public class ResponsePlayerData : ResponseCommon
	{
		public ComPlayerData result;
	}

	public class RequestLogin : RequestCommon
	{
		public RequestLogin(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	public class ResponseLogin : ResponseCommon
	{
		public LoginData result;
	}

	/// <summary>
	/// Tells the server how far the tutorial has come.
	/// </summary>
	public class RequestNotifyTutorialProgress : RequestCommon
	{
		public int progress;	// チュートリアルの段階

		public RequestNotifyTutorialProgress(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}

	/// <summary>
	/// The unit chosen at the start of the tutorial, given to the player.
	/// </summary>
	public class RequestEntryTutorialUnit : RequestCommon
	{
		public int unit_id;

		public RequestEntryTutorialUnit(int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
		}
	}
}
