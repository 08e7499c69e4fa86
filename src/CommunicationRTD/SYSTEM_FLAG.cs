namespace CommunicationRTD
{
	/// <summary>
	/// Bits of ComPlayerData.system_flag that the server sets on a player.
	/// </summary>
	public static class SYSTEM_FLAG
	{
		public const int COM_SERIAL_USR = 1 << 0;	// このセーブデータは別の端末へ移された
	}
}
