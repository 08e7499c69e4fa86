/*
 * Room properties only store values, and SetCustomProperties does nothing with its argument.
 */
using System.Collections;

namespace PhotonDummy
{
	public class Room : RoomInfo
	{
		public Room()
		{
		}

		public int playerCount { get; set; }
		public string name { get; set; }
		public int maxPlayers { get; set; }
		public bool open { get; set; }
		public bool visible { get; set; }

		public void SetCustomProperties(Hashtable propertiesToSet)
		{
		}
	}
}
