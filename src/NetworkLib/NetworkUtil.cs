/*
 * Wraps the static PhotonNetwork API of the PhotonDummy namespace in one static class. It covers
 * connection and room queries, view id allocation, PhotonView setup, ownership transfer,
 * destruction, message queue control and a text summary of the connection state. Most methods
 * forward their call directly. A few add guards, such as requiring the master client or a local
 * player, and return -1 when the guard fails. The lag simulation object is created on first
 * request and kept in a static field.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace NetworkLib
{
	public static class NetworkUtil
	{
		/// <summary>
		/// Id for an actor with none; GetActorID returns the same -1 when there is no local player.
		/// </summary>
		public const int UNDEFINED_ACTOR_ID = -1;

		static NetworkUtil()
		{
		}

		public static void SetAppID(string appId)
		{
		}

		public static string GetAppID()
		{
			return PhotonDummy.PhotonNetwork.PhotonServerSettings.AppID;
		}

		public static void PauseMessageQueue()
		{
			// Stops incoming message processing until ResumeMessageQueue sets the flag again.
			PhotonDummy.PhotonNetwork.isMessageQueueRunning = false;
			LogWarning( ">>>> PhotonNetwork.isMessageQueueRunning = false" );
		}

		public static void ResumeMessageQueue()
		{
			LogWarning( ">>>> PhotonNetwork.isMessageQueueRunning = true" );
			PhotonDummy.PhotonNetwork.isMessageQueueRunning = true;
		}

		public static void SetBackgroundTimeout(float timeout)
		{
			// The value is kept here as well as being passed on to PhotonNetwork.
			m_BackgroundTimeout = timeout;
			PhotonDummy.PhotonNetwork.BackgroundTimeout = m_BackgroundTimeout;
		}

		public static void RemoveRPCs(PhotonDummy.PhotonPlayer player)
		{
			PhotonDummy.PhotonNetwork.RemoveRPCs( player );
		}

		public static int AllocateViewID()
		{
			return PhotonDummy.PhotonNetwork.AllocateViewID();
		}

		public static int AllocateSceneViewID()
		{
			// Only the master client allocates scene view ids; any other client, or a missing
			// local player, gets -1.
			if( PhotonDummy.PhotonNetwork.player == null || !PhotonDummy.PhotonNetwork.player.isMasterClient )
			{
				return -1;
			}
			return PhotonDummy.PhotonNetwork.AllocateSceneViewID();
		}

		public static bool Connected()
		{
			return PhotonDummy.PhotonNetwork.connected;
		}

		public static bool Connecting()
		{
			return PhotonDummy.PhotonNetwork.connecting;
		}

		public static bool IsMasterClient()
		{
			return PhotonDummy.PhotonNetwork.isMasterClient;
		}

		public static bool IsOfflineMode()
		{
			return PhotonDummy.PhotonNetwork.offlineMode;
		}

		public static bool isConnectedOrConnecting
		{
			get
			{
				bool connected	= PhotonDummy.PhotonNetwork.connected;
				bool connecinng	= PhotonDummy.PhotonNetwork.connecting;

				// Uses a non-short-circuit or, so both flags are read; the result is true if
				// either one is true.
				return (connected | connecinng);
			}
		}

		public static bool isCurrentRoomOpen
		{
			get
			{
				// A missing room counts as closed, and isCurrentRoomVisible treats it as hidden in
				// the same way.
				return PhotonDummy.PhotonNetwork.room != null && PhotonDummy.PhotonNetwork.room.open;
			}
		}

		public static bool isCurrentRoomVisible
		{
			get
			{
				return PhotonDummy.PhotonNetwork.room != null && PhotonDummy.PhotonNetwork.room.visible;
			}
		}

		public static int GetActorID()
		{
			if( PhotonDummy.PhotonNetwork.player == null )
			{
				LogError( ">>>> player is null." );
				return -1;
			}
			return PhotonDummy.PhotonNetwork.player.ID;
		}
		
		public static void AddPhotonView( GameObject gameObj, int viewID )
		{
			if( gameObj != null )
			{
				PhotonDummy.PhotonView view = gameObj.GetComponent< PhotonDummy.PhotonView >();
				// Adds a view only when there is none, giving it an empty ObservedComponents list;
				// an existing view keeps its list.
				if( view == null )
				{
					view = gameObj.AddComponent< PhotonDummy.PhotonView >();
					view.ObservedComponents = new List< Component >();
				}
				if( view != null )
				{
					// Either way, the view is set to no synchronization and takes the passed id.
					view.synchronization	= PhotonDummy.ViewSynchronization.Off;
					view.viewID				= viewID;
				}
			}
		}

		public static void TransferOwnershipToMasterClient( GameObject gameObj )
		{
			// Only the master client transfers, and only views that have no owner yet are moved.
			if( !PhotonDummy.PhotonNetwork.isMasterClient )
			{
				return;
			}
			PhotonDummy.PhotonView view = PhotonDummy.PhotonView.Get( gameObj );
			int masterId = PhotonDummy.PhotonNetwork.masterClient.ID;
			if( view != null && view.owner == null )
			{
				view.TransferOwnership( masterId );
			}
		}
		
		public static void Destroy( PhotonDummy.PhotonView view )
		{
			PhotonDummy.PhotonNetwork.Destroy( view );
		}
		public static void Destroy( GameObject obj )
		{
			PhotonDummy.PhotonNetwork.Destroy( obj );
		}
		
		private static string GetBoolStr( bool val )
		{
			return (val == true ? "o" : "x");
		}
		
		public static string[] GetConnectionInfo()
		{
			// Six lines: version, ping and state, background timeout, connection flags, lobby and
			// room flags, then player and room counts.
			string[] retStr = new string[6];

			PhotonDummy.ConnectionState	state		= PhotonDummy.PhotonNetwork.connectionState;
			PhotonDummy.PeerState		detailState	= PhotonDummy.PhotonNetwork.connectionStateDetailed;

			string gameVersion = PhotonDummy.PhotonNetwork.gameVersion;
			if( gameVersion != null )
			{
				// Keeps at most 20 characters and always appends an ellipsis; example: abc becomes
				// GameVersion : abc...
				retStr[0] = "GameVersion : " + gameVersion.Substring( 0, Math.Min( 20, gameVersion.Length ) ) + "...";
			}
			else
			{
				retStr[0] = "GameVersion : ----";
			}

			retStr[1] = string.Format( "PING : {0}, State : {1} ({2})", PhotonDummy.PhotonNetwork.GetPing(), state.ToString(), detailState.ToString() );
			retStr[2] = string.Format( "BackGround TimeOut : {0}", PhotonDummy.PhotonNetwork.BackgroundTimeout );

			bool offline		= PhotonDummy.PhotonNetwork.offlineMode;
			bool connected		= PhotonDummy.PhotonNetwork.connected;
			bool connecting		= PhotonDummy.PhotonNetwork.connecting;
			bool insideLobby	= PhotonDummy.PhotonNetwork.insideLobby;
			bool inRoom			= PhotonDummy.PhotonNetwork.inRoom;
			bool runRpc			= PhotonDummy.PhotonNetwork.isMessageQueueRunning;

			// GetBoolStr writes o for true and x for false.
			retStr[3] = string.Format( "Offline : {0}, Connected : {1}, Connecting : {2}", GetBoolStr( offline ), GetBoolStr( connected ), GetBoolStr( connecting ) );
			retStr[4] = string.Format( "inLobby : {0}, inRoom : {1}, RunRPC : {2}", GetBoolStr( insideLobby ), GetBoolStr( inRoom ), GetBoolStr( runRpc ) );

			int playerCount			= PhotonDummy.PhotonNetwork.countOfPlayers;
			int roomCount			= PhotonDummy.PhotonNetwork.countOfRooms;
			int playersInRoomCount	= PhotonDummy.PhotonNetwork.countOfPlayersInRooms;

			retStr[5] = string.Format( "AllPlayersInRoom : {0} (Include InLobby : {1}), RoomCount : {2}", playersInRoomCount, playerCount, roomCount );

			return retStr;
		}

		public static void Log( string str, params object[] args )
		{
		}

		public static void LogWarning( string str, params object[] args )
		{
		}

		public static void LogError( string str, params object[] args )
		{
		}

		/// <summary>
		/// The last value given to SetBackgroundTimeout.
		/// </summary>
		private static float			m_BackgroundTimeout;

		private static GameObject	m_PhotonLagSim;
		private static GameObject	m_PhotonStats;



//-------------------------------------------------------------
		public static void ShowLagSimulation()
		{
			// Unity's null check also treats a destroyed object as null, so a call after
			// CloseLagSimulation builds a new object.
			if( m_PhotonLagSim == null )
			{
				m_PhotonLagSim = new GameObject();
				m_PhotonLagSim.name = "Photon Lag Simulation";
				m_PhotonLagSim.AddComponent< PhotonLagSimulationGui_Custom >();
				m_PhotonLagSim.AddComponent< DontDestroy >();
			}
		}
		
		public static void CloseLagSimulation()
		{
			if( m_PhotonLagSim != null )
			{
				GameObject.Destroy( m_PhotonLagSim );
			}
		}
//-------------------------------------------------------------
	}
}
