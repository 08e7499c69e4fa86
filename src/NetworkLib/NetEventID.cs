namespace NetworkLib
{
	/// <summary>
	/// Event ids that callers register callbacks for. Each value is the id of the event command that
	/// carries it, so it indexes NetEventManagerBase's callback table the same way.
	/// </summary>
	public static class NetEventID
	{
		public enum Type
		{
			CHAT_STAMP_SEND	= (int)MultiEvCmd.SEND_CHAT_DATA,	// チャットスタンプ送信
		}
	}
}
