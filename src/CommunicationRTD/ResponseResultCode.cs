namespace CommunicationRTD
{
	/// <summary>
	/// The part every answer has: its code, the session and, on an error, the server's message.
	/// ComManager reads an answer as this first.
	/// </summary>
	public class ResponseResultCode : ResponseCommon
	{
		public string error_msg;	// エラー時のメッセージ(無ければnull)
	}
}
