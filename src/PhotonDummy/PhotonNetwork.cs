/*
 * Exposes the PhotonNetwork API as static members with fixed results. Every connection, room and
 * master-client query reports false, null, zero or a disconnected state, and view id allocation
 * returns -1. The connect, create, join, leave, lobby and friend calls return false and do
 * nothing. Only the auto properties, BackgroundTimeout and PhotonServerSettings hold values that
 * callers can set and read back. So NetworkUtil takes its guarded branches; for example,
 * AllocateSceneViewID returns -1 because player is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PhotonDummy
{
	public static class PhotonNetwork
	{
		public static ServerSettings PhotonServerSettings = new ServerSettings();

		/// <summary>
		/// A shared empty array, so playerList is never null and has zero entries.
		/// </summary>
		private static PhotonPlayer[] m_PlayerList = new PhotonPlayer[0];

		public static float BackgroundTimeout = 0f;

		public static string gameVersion { get; set; }
		public static bool connected { get { return false; } }
		public static bool connecting { get { return false; } }
		public static bool connectedAndReady { get { return false; } }

		public static ConnectionState connectionState { get { return ConnectionState.Disconnected; } }
		public static PeerState connectionStateDetailed { get { return PeerState.Uninitialized; } }

		public static Room room { get { return null; } }
		public static PhotonPlayer player { get { return null; } }
		public static PhotonPlayer masterClient { get { return null; } }

		public static string playerName { get; set; }
		public static PhotonPlayer[] playerList { get { return m_PlayerList; } }
		/// <summary>
		/// The setter is internal, so only this assembly can assign it; it starts out null.
		/// </summary>
		public static List<FriendInfo> Friends { get; internal set; }
		public static bool offlineMode { get; set; }
		public static bool autoJoinLobby { get; set; }
		public static bool insideLobby { get; set; }

		public static bool isMessageQueueRunning { get; set; }
		public static bool isMasterClient { get { return false; } }
		public static bool inRoom { get { return false; } }

		public static int countOfPlayersInRooms { get { return 0; } }
		public static int countOfPlayers { get { return 0; } }
		public static int countOfRooms { get { return 0; } }

		public static bool autoCleanUpPlayerObjects { get; set; }

		public static bool ConnectUsingSettings(string gameVersion) { return false; }
		public static void Disconnect() { }

		public static bool FindFriends(string[] friendsToFind) { return false; }
		public static bool CreateRoom(string roomName) { return false; }
		public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return false; }
		public static bool JoinRoom(string roomName) { return false; }
		public static bool JoinRandomRoom() { return false; }
		public static bool JoinRandomRoom(System.Collections.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) { return false; }

		public static bool JoinLobby() { return false; }
		public static bool JoinLobby(TypedLobby typedLobby) { return false; }
		public static bool LeaveLobby() { return false; }
		public static bool LeaveRoom() { return false; }

		/// <summary>
		/// Returns a new empty array on each call, so callers can loop without a null check.
		/// </summary>
		public static RoomInfo[] GetRoomList() { return new RoomInfo[0]; }
		public static void SetPlayerCustomProperties(System.Collections.Hashtable customProperties) { }

		public static int AllocateViewID() { return -1; }
		public static int AllocateSceneViewID() { return -1; }

		public static int GetPing() { return 0; }

		public static bool CloseConnection(PhotonPlayer kickPlayer) { return false; }

		/// <summary>
		/// Destroy and RemoveRPCs accept any argument and leave the target untouched.
		/// </summary>
		public static void Destroy(PhotonView targetView) { }
		public static void Destroy(GameObject targetGo) { }
		public static void RemoveRPCs(PhotonPlayer targetPlayer) { }
		public static void RemoveRPCs(PhotonView targetPhotonView) { }
	}
}
