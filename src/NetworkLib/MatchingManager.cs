/*
 * Drives matchmaking over the PhotonDummy network API as a single component instance: connecting,
 * joining the lobby, creating or joining rooms, searching for friends, leaving and disconnecting.
 * Most public requests only change the state of m_stateMcn. The state handlers make the network
 * call when a state is entered, and some of them poll on later updates. The network event
 * overrides move the state on, rebuild the cached room, player and friend wrappers, and then run
 * any callback registered for that event. Awake must run before the public methods, because
 * InitInstance is what creates m_stateMcn and the callback array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PhotonPlayer = PhotonDummy.PhotonPlayer;
using RoomInfo = PhotonDummy.RoomInfo;
using RoomOptions = PhotonDummy.RoomOptions;
using FriendInfo = PhotonDummy.FriendInfo;
using Hashtable = System.Collections.Hashtable;
using DisconnectCause = PhotonDummy.DisconnectCause;

namespace NetworkLib
{
	public class MatchingManager : PhotonDummy.PunBehaviour
	{
		/// <summary>
		/// MAX is not a state; its value sizes the state machine in InitInstance, so any new state
		/// must go before it.
		/// </summary>
		public enum State
		{
			OUTSIDE_MULTIPLAY,
			CONNECTING_LOBBY,
			IN_LOBBY,
			CREATE_ROOM,
			JOIN_ROOM,
			JOIN_RANDOM_ROOM,
			FIND_FRIENDS_IN_LOBBY,
			LEAVE_LOBBY,
			CONNECTING_ROOM,
			IN_ROOM,
			LEAVE_ROOM,
			MAX
		}
		
		/// <summary>
		/// The contents of args depend on the event: PLAYER_CONNECTED, PLAYER_DISCONNECTED and
		/// MASTER_CLIENT_SWITCHED pass one NetPlayerInfo, DISCONNECT_BY_SOME_REASON passes the
		/// DisconnectCause, and events without a payload pass null.
		/// </summary>
		public delegate void MatchingCallbackFunc( object[] args );

		const int DEFAULT_PLAYER_MAX = 4;

		static readonly string APPLICATION_VER = "0.1";
		string m_AppliVer = APPLICATION_VER;
		string m_PlayerName = string.Empty;
		string m_RoomName = string.Empty;
		int m_PlayerMax = DEFAULT_PLAYER_MAX;
		/// <summary>
		/// When true, a failed room create or join ends in OUTSIDE_MULTIPLAY, which disconnects;
		/// when false, it goes back to CONNECTING_LOBBY.
		/// </summary>
		bool m_AutoDisconnectOnRoomAccessFailed = true;
		/// <summary>
		/// Chooses the state OnLeftRoom moves to: OUTSIDE_MULTIPLAY to disconnect, or
		/// CONNECTING_LOBBY so that the next OnConnectedToMaster joins the lobby again.
		/// </summary>
		bool m_AutoDisconnectOnLeftRoom = true;

		bool m_IsOpenRoom = true;
		bool m_IsVisibleRoom = true;

		/// <summary>
		/// Set by the first Awake; any later instance destroys its own GameObject, so GetInstance
		/// returns the first one.
		/// </summary>
		static MatchingManager m_Instance;
		public static MatchingManager GetInstance() { return m_Instance; }

		RoomInfoCustom	m_CurrentRoom;
		public RoomInfoCustom currentRoom{ get { return m_CurrentRoom; } }

		/// <summary>
		/// A null value means the list is stale; GetRoomList and GetFriendRoomList rebuild it on
		/// demand.
		/// </summary>
		public RoomInfoCustom[] m_RoomList;
		public RoomInfoCustom[] m_FriendRoomList;
		/// <summary>
		/// A key lives in only one of these two tables (SetRoomProperty keeps them apart); the
		/// filter table's keys are also shown in the lobby and used as random-join filters.
		/// </summary>
		Hashtable m_RoomProperties = new Hashtable();
		Hashtable m_RandomMatchFilterProp = new Hashtable();

		NetPlayerInfo m_LocalPlayer;
		/// <summary>
		/// A local copy of this client's properties; the whole table is sent on every change.
		/// </summary>
		Hashtable m_PlayerProperties;
		NetPlayerInfo[] m_PlayerList;

		string[] m_RequestFriendList;
		FriendInfoCustom[] m_FriendList;


		StateMachine_Int m_stateMcn;
		public MatchingManager.State currentState
		{
			// Reports OUTSIDE_MULTIPLAY before InitInstance has run and after OnDestroy has
			// released the machine.
			get { return ( m_stateMcn == null ? MatchingManager.State.OUTSIDE_MULTIPLAY : (MatchingManager.State)m_stateMcn.currentState ); }
		}

		/// <summary>
		/// 0 while a disconnect may still be pending, 1 once the client is neither connected nor
		/// connecting.
		/// </summary>
		int m_OutsideMultiplayStep = 0;



		/// <summary>
		/// Indexed by the int value of MatchingCallback, with one slot per event kind.
		/// </summary>
		MatchingCallbackFunc [] m_Callbacks;


//---

		int m_BackgroundTimeOut = 0;

		void Awake()
		{
			if( m_Instance == null )
			{
				m_Instance = this;
				InitInstance();
			}
			else
			{
				GameObject.Destroy( gameObject );
			}
		}

		void OnDestroy()
		{
    		m_CurrentRoom = null;
			ReleasePhotonHashtable( ref m_RoomProperties );
			ReleasePhotonHashtable( ref m_RandomMatchFilterProp );


			if( m_FriendRoomList != null )
			{
				m_FriendRoomList = null;
			}
			if( m_FriendList != null )
			{
				foreach( FriendInfoCustom info in m_FriendList )
				{
					info.Release();
				}
				m_FriendList = null;
			}
			if( m_RoomList != null )
			{
				foreach( RoomInfoCustom info in m_RoomList ){ info.Release(); }
				m_RoomList = null;
			}

			if( m_LocalPlayer != null ){ m_LocalPlayer.Release(); m_LocalPlayer = null; }
			ReleasePhotonHashtable( ref m_PlayerProperties );

			if( m_PlayerList != null )
			{
				foreach( NetPlayerInfo player in m_PlayerList ){ player.Release(); }
				m_PlayerList = null;
			}

			if( m_stateMcn != null ){ m_stateMcn.Release(); m_stateMcn = null; }
			ClearAllCallback();
		}

		/// <summary>
		/// Passed by ref so that the caller's field itself becomes null; ClearRoomProperty and
		/// SetRoomProperty create the tables again when they are needed.
		/// </summary>
		void ReleasePhotonHashtable( ref Hashtable hashTable )
		{
			if( hashTable != null )
			{
				hashTable.Clear();
				hashTable = null;
			}
		}



		void Start()
		{
			// Resets the background timeout until ConnectNetwork applies the configured value.
			NetworkUtil.SetBackgroundTimeout( 0.0f );
		}


		void InitInstance()
		{
			// Every MatchingCallback value must be below 15; ExecCallback indexes this array
			// without a range check.
			int callbackKinds = 15;
			m_Callbacks = new MatchingCallbackFunc  [ callbackKinds ];

			m_stateMcn = new StateMachine_Int((int)MatchingManager.State.MAX);
			m_stateMcn.Setup();

			m_stateMcn.AddState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY,		State_OutsideMultiplay );
			// A null handler is for a state that only waits for a network event override to move
			// it on.
			m_stateMcn.AddState( (int)MatchingManager.State.CONNECTING_LOBBY,		null );
			m_stateMcn.AddState( (int)MatchingManager.State.IN_LOBBY,				null );
			m_stateMcn.AddState( (int)MatchingManager.State.CREATE_ROOM,			State_CreateRoom );
			m_stateMcn.AddState( (int)MatchingManager.State.JOIN_ROOM,				State_JoinRoom );
			m_stateMcn.AddState( (int)MatchingManager.State.JOIN_RANDOM_ROOM,		State_JoinRandomRoom );
			m_stateMcn.AddState( (int)MatchingManager.State.FIND_FRIENDS_IN_LOBBY,	State_FindFriendsInLobby );
			m_stateMcn.AddState( (int)MatchingManager.State.LEAVE_LOBBY,			State_LeaveLobby );
			m_stateMcn.AddState( (int)MatchingManager.State.CONNECTING_ROOM,		null );
			m_stateMcn.AddState( (int)MatchingManager.State.IN_ROOM,				null );
			m_stateMcn.AddState( (int)MatchingManager.State.LEAVE_ROOM,				State_LeaveRoom );

			// Starting here lets State_OutsideMultiplay drop any connection that is already open.
			m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY );

			m_PlayerProperties = new Hashtable();
			InitPlayerList();
		}

		void Update()
		{
			// Lets the state machine run the handler of the current state each frame.
			if( m_stateMcn != null ){ m_stateMcn.Update(); }
		}

		// プレイヤープロパティ

		public void SetPlayerProperty( string key, object value )
		{
			// With no local player the value is not stored at all.
			if( PhotonDummy.PhotonNetwork.player == null ){ return; }
			if( m_PlayerProperties.ContainsKey( key ) == true ){ m_PlayerProperties[key] = value; }
			else { m_PlayerProperties.Add( key, value ); }

			PhotonDummy.PhotonNetwork.player.SetCustomProperties( m_PlayerProperties );
		}

		public object GetPlayerProperty( string key )
		{
			if( PhotonDummy.PhotonNetwork.player == null ){ return null; }
			// Only returns values set on this client through SetPlayerProperty, not values changed
			// remotely.
			if( m_PlayerProperties.ContainsKey( key ) == false ){ return null; }
			return m_PlayerProperties[key];
		}

		public NetPlayerInfo [] GetPlayerList()
		{
			if( m_PlayerList == null ){ UpdatePlayerList(); } 
			return m_PlayerList;
		}

		void InitPlayerList()
		{
			UpdatePlayerList();
		}


		// ルーム関連(外)
		public RoomInfoCustom[] GetRoomList()
		{
			if( m_RoomList == null )
			{
				UpdateRoomList();
			}
			return m_RoomList;
		}
		public RoomInfoCustom[] GetFriendRoomList()
		{
			// Returns null until a friend search has returned at least one friend.
			if( m_FriendList == null || m_FriendList.Length <= 0 )
			{
				return null;
			}
			if( m_RoomList == null )
			{
				UpdateRoomList();
			}
			List<RoomInfoCustom> tmp = new List<RoomInfoCustom>();

			// A room is added once for each friend in it, so two friends in the same room put that
			// room in the result twice.
			foreach( RoomInfoCustom room in m_RoomList )
			{
				foreach( FriendInfoCustom friend in m_FriendList )
				{
					// Matches on the friend's room name against the name in the cached room list.
					if( friend.isInRoom == true && string.Compare( friend.roomName, room.name ) == 0 )
					{
						tmp.Add( room );
					}
				}
			}

			m_FriendRoomList = tmp.ToArray();
			return m_FriendRoomList;
		}

		void UpdateCurrentRoom()
		{
			// The old wrapper is released first; m_CurrentRoom stays null while the client is not
			// in a room.
			if( m_CurrentRoom != null )
			{
				m_CurrentRoom.Release();
				m_CurrentRoom = null;
			}
			if( PhotonDummy.PhotonNetwork.room == null ){ return; }
			m_CurrentRoom = new RoomInfoCustom();
			m_CurrentRoom.Setup( PhotonDummy.PhotonNetwork.room );
		}

		// ルームを閉じる( マスター クライアント のみ )
		public void HideCurrentRoom()
		{
			if( PhotonDummy.PhotonNetwork.isMasterClient == false )
			{
				return;
			}
			PhotonDummy.Room currentRoom = PhotonDummy.PhotonNetwork.room;
			if( currentRoom != null )
			{
				// Hidden rooms drop out of lobby lists, and closed rooms refuse new joins.
				currentRoom.visible = false;
				currentRoom.open = false;
			}
		}

		// プレイヤーの強制切断( マスター クライアント のみ ) 
		public void KickPlayer( NetPlayerInfo player )
		{
			// Calls from a client that is not the master do nothing.
			if( NetworkUtil.IsMasterClient() == false ){ return; }
			PhotonDummy.PhotonNetwork.CloseConnection( player.photonPlayer );
		}
		public void KickPlayer( int actorId )
		{
			if( NetworkUtil.IsMasterClient() == false ){ return; }
			// Searches the cached m_PlayerList, so a player missing from the last refresh cannot
			// be kicked by ID; the loop runs over all entries with no break.
			foreach( NetPlayerInfo netPlayer in m_PlayerList )
			{
				if( netPlayer.photonPlayer.ID == actorId )
				{
					PhotonDummy.PhotonNetwork.CloseConnection( netPlayer.photonPlayer );
				}
			}
		}

		// コールバック関数
		public void SetCallback( MatchingCallback kind, MatchingCallbackFunc callback )
		{
			// Calls before InitInstance, or with a kind out of range, are ignored; each kind holds
			// one callback, and a new one replaces the old.
			if( m_Callbacks == null ){ return; }
			int kindInt = (int)kind;
			if( kindInt < 0 || kindInt >= m_Callbacks.Length ){ return; }
			m_Callbacks[kindInt] = callback;
		}
		public void ClearCallback( MatchingCallback kind )
		{
			if( m_Callbacks == null ){ return; }
			int kindInt = (int)kind;
			if( kindInt < 0 || kindInt >= m_Callbacks.Length ){ return; }
			m_Callbacks[kindInt] = null;
		}
		public void ClearAllCallback()
		{
			if( m_Callbacks == null ){ return; }
			
			int count = m_Callbacks.Length;
			for( int i=0; i<count; ++i )
			{
				m_Callbacks[i] = null;
			}
		}

		void ExecCallback( MatchingCallback kind, object [] args = null )
		{
			if( m_Callbacks == null ){ return; }
			MatchingCallbackFunc callback = m_Callbacks[ (int)kind ];
			if( callback != null )
			{
				callback( args );
			}
		}





		// ルーム入室失敗時に自動切断するか
		public void SetAutoDisconnectOnRoomAccessFailed( bool flag )
		{
			m_AutoDisconnectOnRoomAccessFailed = flag;
			
		}

		// ルーム退室時に自動切断するか
		public void SetAutoDisconnectOnLeftRoom( bool flag )
		{
			m_AutoDisconnectOnLeftRoom = flag;
		}
		// OnLeftRoom()時にローカルで管理しているステージ内オブジェクトを自動で削除する
		public void SetAutoCleanUpPlayerObjects( bool flag )
		{
			// Sets a global PhotonNetwork flag, so it affects every room this client leaves.
			PhotonDummy.PhotonNetwork.autoCleanUpPlayerObjects = flag;
		}


		public static bool isConnectedOrConnecting
		{
			get
			{
				bool isConnected = PhotonDummy.PhotonNetwork.connected;
				bool isConnecting = PhotonDummy.PhotonNetwork.connecting;

				return ( isConnected || isConnecting );
			}
		}

		public static bool inLobby
		{
			get{ return PhotonDummy.PhotonNetwork.insideLobby; }
		}

		public static bool inRoom
		{
			get{ return PhotonDummy.PhotonNetwork.inRoom; }
		}

		public bool StartOfflineMode()
		{
			// Offline mode cannot start while a connection attempt is still in progress.
			if( PhotonDummy.PhotonNetwork.connecting == true )
			{
				return false;
			}
			if( PhotonDummy.PhotonNetwork.connected == true )
			{
				Disconnect_body();
			}
			PhotonDummy.PhotonNetwork.offlineMode = true;
			// Creates the room directly under m_RoomName without changing the state of m_stateMcn.
			PhotonDummy.PhotonNetwork.CreateRoom( m_RoomName );
			return true;
		}

		public void SetNetworkInfo( string appliVer, string playerName, int backgroundTimeOut )
		{
			m_AppliVer = appliVer;
			m_PlayerName = playerName;
			m_BackgroundTimeOut = backgroundTimeOut;
		}

		// == ネットワーク関連 ==
		public bool ConnectNetwork()
		{
			// Both values must first be set through SetNetworkInfo; APPLICATION_VER only supplies
			// the default version.
			if( string.IsNullOrEmpty( m_AppliVer ) == true || string.IsNullOrEmpty( m_PlayerName ) == true )
			{
				return false;
			}

			// In any other state the call does nothing and still returns true.
			if( (MatchingManager.State)m_stateMcn.currentState == MatchingManager.State.OUTSIDE_MULTIPLAY )
			{
				// Joining the lobby is done by OnConnectedToMaster, which checks for
				// CONNECTING_LOBBY.
				PhotonDummy.PhotonNetwork.autoJoinLobby = false;

				if( PhotonDummy.PhotonNetwork.ConnectUsingSettings( m_AppliVer ) == false )
				{
					return false;
				}
				PhotonDummy.PhotonNetwork.playerName = m_PlayerName;

				NetworkUtil.SetBackgroundTimeout( m_BackgroundTimeOut );

				m_stateMcn.ChangeState( (int)MatchingManager.State.CONNECTING_LOBBY );
			}
			return true;
		}
		void Disconnect_body()
		{
			PhotonDummy.PhotonNetwork.Disconnect();
			// The timeout goes back to 0 whenever the client disconnects.
			NetworkUtil.SetBackgroundTimeout( 0.0f );
		}

		// ロビー退室~切断
		public void DisconnectNetwork()
		{
			// The actual disconnect happens on the next updates of State_OutsideMultiplay.
			m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY );
		}
		bool Disconnect()
		{
			Disconnect_body();
			return true;
		}

		// == ルーム作成関連 ==
		public void SetRoomInfo(  string roomName, bool isOpen = true, bool isVisible = true, int playerMax = DEFAULT_PLAYER_MAX )
		{
			// These values are read when a create, join or random-join state is entered; playerMax
			// is later cast to byte, so 300 becomes 44.
			m_RoomName = roomName;
			m_PlayerMax = playerMax;
			m_IsOpenRoom = isOpen;
			m_IsVisibleRoom = isVisible;
		}

		public void ClearRoomProperty()
		{
  			// Both tables are created again if OnDestroy released them, or otherwise emptied.
  			if( m_RoomProperties == null ){ m_RoomProperties = new Hashtable(); }
			else { m_RoomProperties.Clear(); }

  			if( m_RandomMatchFilterProp == null ){ m_RandomMatchFilterProp = new Hashtable(); }
			else { m_RandomMatchFilterProp.Clear(); }
		}
		public void SetRoomProperty( string key, object value, bool forFiltering = false )
		{
  			if( m_RoomProperties == null ){ m_RoomProperties = new Hashtable(); }
  			if( m_RandomMatchFilterProp == null ){ m_RandomMatchFilterProp = new Hashtable(); }

			// The key moves between the tables: SetRoomProperty("mode", 1, true) followed by
			// SetRoomProperty("mode", 2) leaves "mode" only in m_RoomProperties.
			if( forFiltering == true )
			{
				// マッチング属性
				if( m_RandomMatchFilterProp.ContainsKey( key ) == true ){ m_RandomMatchFilterProp[key] = value; }
				else { m_RandomMatchFilterProp.Add( key, value ); }

				if( m_RoomProperties.ContainsKey( key ) == true )
				{
					m_RoomProperties.Remove( key );
				}
			}
			else
			{
				// ルーム属性
				if( m_RoomProperties.ContainsKey( key ) == true ){ m_RoomProperties[key] = value; }
				else { m_RoomProperties.Add( key, value ); }

				if( m_RandomMatchFilterProp.ContainsKey( key ) == true )
				{
					m_RandomMatchFilterProp.Remove( key );
				}
			}
			// 入室中にパラメータ変更したら反映
			if( PhotonDummy.PhotonNetwork.room != null )
			{
				Hashtable hashTable = MergeRoomProperties();
				PhotonDummy.PhotonNetwork.room.SetCustomProperties( hashTable );
			}
		}

		Hashtable MergeRoomProperties()
		{
			Hashtable merged = new Hashtable();
			// The two tables share no keys, so the order of the merge does not decide any value.
			PhotonDummy.Extensions.Merge( merged, m_RoomProperties );
			PhotonDummy.Extensions.Merge( merged, m_RandomMatchFilterProp );
			return merged;
		}

		public object GetRoomProperty( string key )
		{
			// Reads the cached snapshot, which is refreshed only on room events and on LeaveRoom.
			if( m_CurrentRoom == null ){ return null; }
			return m_CurrentRoom.GetProperty( key );
		}


		// == ロビー入室~退室関連 ==
		// ロビー退室(同期)
		public void LeaveLobby()
		{
  			// State_LeaveLobby makes the call and then waits until the client is out of the lobby.
  			m_stateMcn.ChangeState( (int)MatchingManager.State.LEAVE_LOBBY );
		}

		// ルーム作成
		public void CreateRoom()
		{
			// The work happens in the ENTER phase of State_CreateRoom; the result arrives through
			// OnCreatedRoom and OnJoinedRoom, or through OnPhotonCreateRoomFailed.
			m_stateMcn.ChangeState( (int)MatchingManager.State.CREATE_ROOM );
		}

		// ルーム入室
		public void JoinRoom()
		{
			m_stateMcn.ChangeState( (int)MatchingManager.State.JOIN_ROOM );
		}

		// ランダムルーム入室
		public void JoinRandomRoom()
		{
			m_stateMcn.ChangeState( (int)MatchingManager.State.JOIN_RANDOM_ROOM );
		}

		// フレンドマッチング
		public bool FindFriendList( string [] friendList )
		{
			// A search can only start once the lobby has been joined.
			if( (MatchingManager.State)m_stateMcn.currentState != MatchingManager.State.IN_LOBBY )
			{
				return false;
			}

			// Kept for the ENTER phase of State_FindFriendsInLobby.
			m_RequestFriendList = friendList;
			m_stateMcn.ChangeState( (int)MatchingManager.State.FIND_FRIENDS_IN_LOBBY );
			return true;
		}

		// ルーム退室(同期)
		public void LeaveRoom()
		{
			MatchingManager.State state = (MatchingManager.State)m_stateMcn.currentState;
			// Requests made while already leaving or disconnected are ignored.
			if( state == MatchingManager.State.LEAVE_LOBBY ||
				state == MatchingManager.State.LEAVE_ROOM ||
				state == MatchingManager.State.OUTSIDE_MULTIPLAY )
			{
				return;
			}
			// Refreshes the snapshot so that GetRoomProperty still works while the room is being
			// left.
			UpdateCurrentRoom();

			m_stateMcn.ChangeState( (int)MatchingManager.State.LEAVE_ROOM );
		}

		// 強制ディスコネ
		public void DisconnectForcibly()
		{
			// Disconnects at once instead of waiting for the update step of OUTSIDE_MULTIPLAY.
			Disconnect_body();
			m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY );
		}


		// == バックグラウンド問題 ==
		public void SetBackgroundTimeout( int timeout, bool immediately )
		{
			// With immediately set to false, the value takes effect on the next ConnectNetwork.
			m_BackgroundTimeOut = timeout;
			if( immediately == true )
			{
				NetworkUtil.SetBackgroundTimeout( m_BackgroundTimeOut );
			}
		}


//---


		void State_OutsideMultiplay( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
					m_OutsideMultiplayStep = 0;
					break;

				case StateMachineDef.Phase.UPDATE:
					switch( m_OutsideMultiplayStep )
					{
						case 0:
							// A client that is still connecting is left alone until that finishes,
							// and is then disconnected on a later update.
							if( NetworkUtil.Connected() == true && NetworkUtil.Connecting() == false )
							{
								Disconnect_body();
							}
							// Step 1 is an idle step, so no further disconnect is attempted.
							if( NetworkUtil.isConnectedOrConnecting == false )
							{
								m_OutsideMultiplayStep ++;
							}
							break;
						case 1:
							break;
					}
					break;
			}
		}

		void State_CreateRoom( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
				{
					// Only the keys of the filter table are listed for the lobby; plain room
					// properties can be seen only from inside the room.
					string [] keys = new string[ m_RandomMatchFilterProp.Count ];
					m_RandomMatchFilterProp.Keys.CopyTo( keys, 0 );

					Hashtable roomHashTable = MergeRoomProperties();

					RoomOptions options = new RoomOptions();
					options.isOpen = m_IsOpenRoom;
					options.isVisible = m_IsVisibleRoom;
					options.maxPlayers = (byte)m_PlayerMax;
					options.customRoomProperties = roomHashTable;
					options.customRoomPropertiesForLobby = keys;

					// The return value is not used; a failure is reported through
					// OnPhotonCreateRoomFailed.
					bool success = false;
					success = PhotonDummy.PhotonNetwork.CreateRoom( m_RoomName, options, PhotonDummy.TypedLobby.Default );
					break;
				}
			}
		}

		void State_JoinRoom( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
				{
					// A failure is reported through OnPhotonJoinRoomFailed.
					PhotonDummy.PhotonNetwork.JoinRoom( m_RoomName );
					break;
				}
			}
		}

		void State_JoinRandomRoom( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
				{
					// With filters set, the player maximum must also match; with no filters, any
					// room may be joined.
					if( m_RandomMatchFilterProp != null && m_RandomMatchFilterProp.Count > 0 )
					{
						PhotonDummy.PhotonNetwork.JoinRandomRoom( m_RandomMatchFilterProp, (byte)m_PlayerMax );
					}
					else
					{
						PhotonDummy.PhotonNetwork.JoinRandomRoom();
					}
					break;
				}
			}
		}

		void State_FindFriendsInLobby( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
				{
					// The result arrives in OnUpdatedFriendList, which returns the state to
					// IN_LOBBY.
					PhotonDummy.PhotonNetwork.FindFriends( m_RequestFriendList );
					break;
				}
				case StateMachineDef.Phase.UPDATE:
				{
					break;
				}
			}
		}

		void State_LeaveLobby( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
				{
					// オフラインモードなら退室のバックシーケンスを通らない( OnLeftLobby()が呼ばれない )ので強制退室 
					if( PhotonDummy.PhotonNetwork.offlineMode == false )
					{
						PhotonDummy.PhotonNetwork.LeaveLobby();
					}
					break;
				}
				case StateMachineDef.Phase.UPDATE:
				{
					// Polls each update, so the state moves on even when no OnLeftLobby event
					// arrives.
					if( inLobby == false )
					{
						m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY, false );
					}
					break;
				}
			}
		}

		void State_LeaveRoom( StateMachineDef.Phase phase )
		{
			switch( phase )
			{
				case StateMachineDef.Phase.ENTER:
				{
					// Removes this player's RPCs before leaving the room.
					PhotonDummy.PhotonNetwork.RemoveRPCs( PhotonDummy.PhotonNetwork.player );
					PhotonDummy.PhotonNetwork.LeaveRoom();
					break;
				}
				case StateMachineDef.Phase.UPDATE:
				{
					// ルームに入っていなければ...
					if( inRoom == false )
					{
						// OnLeftRoom also changes the state when the room has been left.
						m_stateMcn.ChangeState((int)MatchingManager.State.LEAVE_LOBBY, false );
					}
					break;
				}
			}
		}


		public override void OnConnectedToPhoton()
		{
			NetworkUtil.Log(">>>> OnConnectedToPhoton" );
		}

		public override void OnConnectedToMaster()
		{
			NetworkUtil.Log(">>>> OnConnectedToMaster" );
			// ロビー移行
			if( currentState == State.CONNECTING_LOBBY )
			{
				// Only a connect started by ConnectNetwork joins the lobby; a master connection
				// reported in any other state sends the client to OUTSIDE_MULTIPLAY, which
				// disconnects it.
				PhotonDummy.PhotonNetwork.JoinLobby();
			}
			else
			{
				m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY, false );
			}
		}

		public override void OnJoinedLobby()
		{
			NetworkUtil.Log(">>>> OnJoinedLobby" );
			// Marks the room list as stale so that it is rebuilt on demand or on the next list
			// update.
			m_RoomList = null;
			ExecCallback(MatchingCallback.JOINED_LOBBY);

			// FindFriendList requires IN_LOBBY.
			m_stateMcn.ChangeState( (int)MatchingManager.State.IN_LOBBY, false );
		}

		public override void OnCreatedRoom()
		{
			NetworkUtil.Log(">>>> OnCreatedRoom" );
			UpdateCurrentRoom();
		}

		public override void OnJoinedRoom()
		{
			NetworkUtil.Log(">>>> OnJoinedRoom() : num = " + PhotonDummy.PhotonNetwork.playerList.Length );
			// The snapshots are refreshed before the callback, so handlers see the new room and
			// its players.
			UpdateCurrentRoom();
			UpdatePlayerList();
			ExecCallback( MatchingCallback.JOINED_ROOM );

			m_stateMcn.ChangeState( (int)MatchingManager.State.IN_ROOM, false	 );
		}

		public override void OnReceivedRoomListUpdate()
		{
			NetworkUtil.Log(">>>> OnReceivedRoomListUpdate" );
			UpdateCurrentRoom();
			UpdateRoomList();
			ExecCallback( MatchingCallback.UPDATE_ROOM_LIST );
		}

		public override void OnPhotonCustomRoomPropertiesChanged( Hashtable propertiesThatChanged )
		{
			NetworkUtil.Log(">>>> OnPhotonCustomRoomPropertiesChanged" );
			UpdateCurrentRoom();

			UpdateRoomList();
			ExecCallback( MatchingCallback.UPDATE_ROOM_LIST );
		}


		void UpdateRoomList()
		{
			RoomInfo [] roomInfos = PhotonDummy.PhotonNetwork.GetRoomList();
			// An empty server list gives a zero-length array, not null.
			int count = roomInfos.Length;

			m_RoomList = new RoomInfoCustom[count];

			for( int i=0; i<count; ++i )
			{
				m_RoomList[i] = new RoomInfoCustom();
				m_RoomList[i].Setup( roomInfos[i] );
			}
		}

		public override void OnLeftRoom()
		{
			NetworkUtil.Log(">>>> OnLeftRoom" );
			// The callback runs after the lists are refreshed and the room is cleared, and before
			// the state changes.
			UpdatePlayerList();
			UpdateRoomList();

			if( m_CurrentRoom != null )
			{
				m_CurrentRoom.Release();
				m_CurrentRoom = null;
			}
			ExecCallback( MatchingCallback.LEFT_ROOM );

			int state = ( m_AutoDisconnectOnLeftRoom == true ? (int)MatchingManager.State.OUTSIDE_MULTIPLAY : (int)MatchingManager.State.CONNECTING_LOBBY );
			m_stateMcn.ChangeState( state, false );
		}

		public override void OnLeftLobby()
		{
			NetworkUtil.Log(">>>> OnLeftLobby" );
	    }

		public override void OnDisconnectedFromPhoton()
		{
			NetworkUtil.Log(">>>> OnDisconnectedFromPhoton" );
			ExecCallback( MatchingCallback.DISCONNECTED_FROM_SERVER );

 			// State_OutsideMultiplay then finds the client disconnected and moves to its idle
 			// step.
 			m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY, false );
		}

		public override void OnConnectionFail( DisconnectCause cause )
		{
			NetworkUtil.LogWarning(">>>> OnConnectionFail : cause = " + cause );
			ProccessOnDisconnect( cause );
		}

		public override void OnFailedToConnectToPhoton( DisconnectCause cause )
		{
			NetworkUtil.LogWarning(">>>> OnFailedToConnectToPhoton : cause = " + cause );
			ProccessOnDisconnect( cause );
		}

		/// <summary>
		/// Only reports the failure; it does not change the state.
		/// </summary>
		void ProccessOnDisconnect( DisconnectCause cause )
		{
			switch( cause )
			{
				case DisconnectCause.ExceptionOnConnect:
				case DisconnectCause.SecurityExceptionOnConnect:
				case DisconnectCause.DisconnectByClientTimeout:
				case DisconnectCause.InternalReceiveException:
				case DisconnectCause.DisconnectByServerTimeout:
				case DisconnectCause.DisconnectByServerLogic:
				case DisconnectCause.DisconnectByServerUserLimit:
				case DisconnectCause.Exception:

				case DisconnectCause.InvalidRegion:
				case DisconnectCause.MaxCcuReached:
				case DisconnectCause.InvalidAuthentication:
				case DisconnectCause.AuthenticationTicketExpired:
				{
					break;
				}
			}

			// Every cause, whether listed above or not, ends up here and is passed as the only
			// argument.
			ExecCallback( MatchingCallback.DISCONNECT_BY_SOME_REASON, new object[] { cause } );
		}

		void UpdatePlayerList()
		{
			// Two passes, one to count and one to fill, size the array exactly: three players, one
			// of them with ID 0, give a length of 2.
			int num = PhotonDummy.PhotonNetwork.playerList.Length;


			int validCount = 0;	// ID不正 or 名前無し は除外
			foreach( PhotonDummy.PhotonPlayer tmp in PhotonDummy.PhotonNetwork.playerList )
			{
				// Players with an ID of 0 or below, or with an empty name, are left out.
				if( tmp.ID <= 0 || string.IsNullOrEmpty( tmp.name ) == true ){ continue; }
				validCount ++;
			}

			m_PlayerList = new NetPlayerInfo[ validCount ];
			{
				int n = 0;
				for( int i=0; i<num; ++i )
				{
					PhotonDummy.PhotonPlayer rawPlayer = PhotonDummy.PhotonNetwork.playerList[i];
					if( rawPlayer.ID <= 0 || string.IsNullOrEmpty( rawPlayer.name ) == true ){ continue; }

					NetPlayerInfo player = new NetPlayerInfo();
					player.Setup( PhotonDummy.PhotonNetwork.playerList[i] );
					m_PlayerList[n++] = player;
				}
			}
		}

		public override void OnPhotonPlayerConnected( PhotonDummy.PhotonPlayer newPlayer )
		{
			NetworkUtil.Log(">>>> OnPhotonPlayerConnected : " + newPlayer.name + " : num = " + PhotonDummy.PhotonNetwork.playerList.Length );
			UpdatePlayerList();

			// A separate wrapper built from the event's player, so it is passed to the callback
			// even if the list filter dropped that player.
			NetPlayerInfo nPlayer = new NetPlayerInfo();
			nPlayer.Setup( newPlayer );
			ExecCallback( MatchingCallback.UPDATE_PLAYER_LIST );
			ExecCallback( MatchingCallback.PLAYER_CONNECTED, new object[]{ nPlayer } );
		}

		public override void OnPhotonPlayerDisconnected( PhotonDummy.PhotonPlayer otherPlayer )
		{
			NetworkUtil.Log(">>>> OnPhotonPlayerDisconnected : player = " + otherPlayer.name + " : num = " + PhotonDummy.PhotonNetwork.playerList.Length );
			UpdatePlayerList();

			NetPlayerInfo nPlayer = new NetPlayerInfo();
			nPlayer.Setup( otherPlayer );
			ExecCallback( MatchingCallback.UPDATE_PLAYER_LIST );
			ExecCallback( MatchingCallback.PLAYER_DISCONNECTED, new object[]{ nPlayer } );
		}

		public override void OnMasterClientSwitched( PhotonDummy.PhotonPlayer newMasterClient )
		{
			NetworkUtil.Log(">>>> OnMasterClientSwitched : new MC = " + newMasterClient.name );
			UpdatePlayerList();

			NetPlayerInfo nPlayer = new NetPlayerInfo();
			nPlayer.Setup( newMasterClient );
			ExecCallback( MatchingCallback.MASTER_CLIENT_SWITCHED, new object[]{ nPlayer } );
		}

		public override void OnPhotonPlayerPropertiesChanged( object[] playerAndUpdatedProps )
		{
			UpdatePlayerList();

			NetPlayerInfo changedInfo = null;
			// The first element is expected to be the player; if it is not, the callback receives
			// null.
			PhotonPlayer photonPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
			if( photonPlayer != null )
			{
				changedInfo = new NetPlayerInfo();
				changedInfo.Setup( photonPlayer );
			}

			ExecCallback( MatchingCallback.UPDATE_PLAYER_PROPERTIES, new object[]{ (object)changedInfo } );
		}

		public override void OnPhotonCreateRoomFailed( object[] codeAndMsg )
		{
			NetworkUtil.Log(">>>> OnPhotonCreateRoomFailed : " + codeAndMsg.Length );
			foreach( object tmp in codeAndMsg )
			{
				NetworkUtil.Log( ">>>> >> " + tmp.ToString() );
			}
	     	ExecCallback( MatchingCallback.FAILED_CREATE_ROOM );
			// Which state follows depends on m_AutoDisconnectOnRoomAccessFailed.
			m_stateMcn.ChangeState( m_AutoDisconnectOnRoomAccessFailed == true ? (int)MatchingManager.State.OUTSIDE_MULTIPLAY : (int)MatchingManager.State.CONNECTING_LOBBY, false );
		}

		// ルーム存在しない
		public override void OnPhotonJoinRoomFailed( object[] codeAndMsg )
		{
			NetworkUtil.Log(">>>> OnPhotonCreateRoomFailed : " + codeAndMsg.Length );
			foreach( object tmp in codeAndMsg )
			{
				NetworkUtil.Log( ">>>> >> " + tmp.ToString() );
			}
	     	// Both direct and random join failures share FAILED_JOIN_ROOM.
	     	ExecCallback( MatchingCallback.FAILED_JOIN_ROOM );
			m_stateMcn.ChangeState( m_AutoDisconnectOnRoomAccessFailed == true ? (int)MatchingManager.State.OUTSIDE_MULTIPLAY : (int)MatchingManager.State.CONNECTING_LOBBY, false );
		}

		public override void OnPhotonRandomJoinFailed( object[] codeAndMsg )
		{
			NetworkUtil.Log(">>>> OnPhotonRandomJoinFailed" );
			foreach( object tmp in codeAndMsg )
			{
				NetworkUtil.Log( ">>>> " + tmp.ToString() );
			}
	     	ExecCallback( MatchingCallback.FAILED_JOIN_ROOM );
	     	
	     	// A failed random join always disconnects, whatever m_AutoDisconnectOnRoomAccessFailed
	     	// says.
	     	m_stateMcn.ChangeState( (int)MatchingManager.State.OUTSIDE_MULTIPLAY, false );
		}

		public override void OnUpdatedFriendList()
		{
			List<FriendInfo> pFriendInfo = PhotonDummy.PhotonNetwork.Friends;
			int num = pFriendInfo.Count;
			// Rebuilt in full on every update; GetFriendRoomList matches rooms against this array.
			m_FriendList = new FriendInfoCustom[ num ];
			for( int i=0; i<num; ++i )
			{
				FriendInfoCustom f = new FriendInfoCustom();
				f.Setup( pFriendInfo[i] );
				m_FriendList[i] = f;
			}
			ExecCallback( MatchingCallback.UPDATE_FRIEND_ROOM_LIST );

			// Returns to IN_LOBBY, where the search began.
			m_stateMcn.ChangeState( (int)MatchingManager.State.IN_LOBBY, false	 );
		}
	}
}
