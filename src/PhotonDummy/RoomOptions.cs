/*
 * Holds room creation settings as plain fields and properties; customRoomPropertiesForLobby starts
 * as an empty array, while customRoomProperties starts null.
 */
namespace PhotonDummy
{
	public class RoomOptions
	{
		public bool			isVisible {get; set; }

		public bool			isOpen {get; set; }

		public byte			maxPlayers;

		public string[]		customRoomPropertiesForLobby = new string[0];

		public bool			cleanupCacheOnLeave {get; set; }

		public bool			suppressRoomEvents {get; set; }

		public System.Collections.Hashtable	customRoomProperties;

		public RoomOptions()
		{
		}
	}
}
