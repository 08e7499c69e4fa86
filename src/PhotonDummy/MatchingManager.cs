/*
 * Minimal PhotonDummy types whose members mostly return fixed values: rooms have empty names, zero
 * counts and are closed and hidden, and every player has ID -1 and reports being the master
 * client. FriendInfo derives IsInRoom from its stored fields, and ServerSettings holds an AppID.
 */
using System.Collections;
using UnityEngine;

namespace PhotonDummy {

	public class RoomInfo {
        public RoomInfo() {
        }

        public Hashtable customProperties {
            get { return null; }
        }

        public string name {
            get { return string.Empty; }
        }
        public int playerCount { get; private set; }

        public byte maxPlayers {
            get { return 0; }
        }
		public bool open {
			get { return false; }
		}
		public bool visible {
			get { return false; }
		}
	}

	public class PhotonPlayer {
		public readonly bool isLocal = false;

        public PhotonPlayer() {
        }

        public int ID {
            // With ID always -1, UpdatePlayerList in NetworkLib skips every player, so its list is
            // always empty.
            get { return -1; }
        }

        public string name { get; set; }

        public bool isMasterClient {
            get { return true; }
        }

        public Hashtable customProperties { get; internal set; }

        public void SetCustomProperties(Hashtable propertiesToSet) {
        }
	}

	public class FriendInfo {
        public FriendInfo() {
        }

        public string Name { get; protected internal set; }

        public bool IsOnline { get; protected internal set; }

        public string Room { get; protected internal set; }

        public bool IsInRoom {
            get { return IsOnline && !string.IsNullOrEmpty(Room); }
        }
    }

    [System.Serializable]
    public class ServerSettings : ScriptableObject {

        public string AppID = string.Empty;

        public ServerSettings() {
        }
    }
}
