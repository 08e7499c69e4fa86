using PhotonDummy;

namespace NetworkLib
{
	public delegate void EventCallback( NetEventCommandBase command );

	/// <summary>
	/// Sends game events to the players in the room and hands each incoming event to the callback
	/// registered for its type. A derived manager says which command each type makes
	/// (CreateCommand) and sizes the callback table (InitCallbackTable). The offline Photon
	/// stand-in has no way to reach other players, so events for the others are dropped, while
	/// events for everyone are run here at once as coming from the local player.
	/// </summary>
	public abstract class NetEventManagerBase : PhotonSingleton<NetEventManagerBase>
	{
		protected EventCallback[]	m_EventCallbacks	= null;

		protected abstract NetEventCommandBase CreateCommand( int evType, int[] intData, byte[] byteData=null, string[] strData=null );

		protected abstract void InitCallbackTable();

		protected override void InitOnAwake()
		{
			base.InitOnAwake();
			InitCallbackTable();
		}

		protected override void ReleaseOnDestroy()
		{
			// A duplicate destroyed in Awake has no table, so null is allowed here.
			m_EventCallbacks	= null;
			base.ReleaseOnDestroy();
		}

		protected virtual void OutputErrorLog_ExecCallback( int cmdType )
		{
			NetworkUtil.LogWarning( ">>>> NetEventManagerBase : Callback[" + cmdType + "] is null." );
		}

		protected virtual void OutputLog_ExecEvent( int eventType, PhotonMessageInfo info )
		{
			NetworkUtil.Log( ">>>> NetEventManagerBase.ExecEvent : " + eventType );
		}

		/// <summary>
		/// One callback per type: a new one replaces the old. Types outside the table are ignored.
		/// </summary>
		public void SetCallback( NetEventID.Type type, EventCallback callback )
		{
			int index = (int)type;
			if( m_EventCallbacks == null || index < 0 || index >= m_EventCallbacks.Length )
			{
				return;
			}
			m_EventCallbacks[index]	= callback;
		}

		/// <summary>
		/// Clears the slot only while it still holds this callback, so one owner cannot remove
		/// another's.
		/// </summary>
		public void RemoveCallback( NetEventID.Type type, EventCallback callback )
		{
			int index = (int)type;
			if( m_EventCallbacks == null || index < 0 || index >= m_EventCallbacks.Length )
			{
				return;
			}
			if( m_EventCallbacks[index] == callback )
			{
				m_EventCallbacks[index]	= null;
			}
		}

		/// <summary>
		/// Returns true when the event was delivered. Sending to other players needs a room, which
		/// the offline stand-in never has, so SendTarget.Others gives false and sends nothing.
		/// </summary>
		public bool RequestEvent( SendTarget target, NetEventCommandBase command )
		{
			if( command == null )
			{
				return false;
			}

			if( target != SendTarget.All )
			{
				NetworkUtil.LogWarning( ">>>> NetEventManagerBase.RequestEvent : not in a room, event " + command.m_EventType + " is not sent." );
				return false;
			}

			// The local player is one of everyone, so it receives the event at once.
			PhotonMessageInfo info = new PhotonMessageInfo();
			info.sender	= PhotonNetwork.player;
			if( info.sender == null )
			{
				info.sender			= new PhotonPlayer();
				info.sender.name	= PhotonNetwork.playerName;
			}
			ExecEvent( command.m_EventType, command.m_IntData, command.m_ByteData, command.m_StrData, info );
			return true;
		}

		/// <summary>
		/// Rebuilds the command from its arrays, as a receiver does, and passes it to the callback
		/// of its type.
		/// </summary>
		protected void ExecEvent( int evType, int[] intData, byte[] byteData, string[] strData, PhotonMessageInfo info )
		{
			OutputLog_ExecEvent( evType, info );

			NetEventCommandBase command = CreateCommand( evType, intData, byteData, strData );
			if( command == null )
			{
				return;
			}
			command.SetSenderActorId( ( info != null && info.sender != null ) ? info.sender.ID : NetworkUtil.UNDEFINED_ACTOR_ID );

			EventCallback callback = null;
			if( m_EventCallbacks != null && evType >= 0 && evType < m_EventCallbacks.Length )
			{
				callback = m_EventCallbacks[evType];
			}
			if( callback == null )
			{
				OutputErrorLog_ExecCallback( evType );
				return;
			}
			callback( command );
		}
	}
}
