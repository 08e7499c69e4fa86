using System;

namespace CommunicationRTD
{
	/// <summary>
	/// How many times the player has taken part in one map event (the id of its MapEventMaster
	/// row); ClientData.GetMapEventCount reads it against the master's max_count.
	/// </summary>
	[Serializable]
	public class MapEventCount
	{
		public uint	id;		// マップイベントID
		public int	count;	// 参加回数
	}
}
