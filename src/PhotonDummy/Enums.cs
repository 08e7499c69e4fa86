// Stand-ins for the Photon (PUN) enums the dummy and NetworkLib name. The dummy never connects,
// so PhotonNetwork only ever reports ConnectionState.Disconnected and PeerState.Uninitialized.
namespace PhotonDummy
{
	/// <summary>
	/// Member names are shown as text in NetworkUtil.GetConnectionInfo.
	/// </summary>
	public enum ConnectionState
	{
		Disconnected,
		Connecting,
		Connected,
		Disconnecting,
		InitializingApplication
	}

	/// <summary>
	/// Member names are shown as text in NetworkUtil.GetConnectionInfo.
	/// </summary>
	public enum PeerState
	{
		Uninitialized,
		PeerCreated,
		Queued,
		Authenticated,
		JoinedLobby,
		DisconnectingFromMasterserver,
		ConnectingToGameserver,
		ConnectedToGameserver,
		Joining,
		Joined,
		Leaving,
		DisconnectingFromGameserver,
		ConnectingToMasterserver,
		QueuedComingFromGameserver,
		Disconnecting,
		Disconnected,
		ConnectedToMaster,
		ConnectingToNameServer,
		ConnectedToNameServer,
		DisconnectingFromNameServer,
		Authenticating
	}

	/// <summary>
	/// Why a connection failed or was closed. The values are Photon's status and error codes.
	/// Nothing in the dummy produces one, since nothing connects.
	/// </summary>
	public enum DisconnectCause
	{
		SecurityExceptionOnConnect	= 1022,
		ExceptionOnConnect			= 1023,
		Exception					= 1026,
		InternalReceiveException	= 1039,
		DisconnectByClientTimeout	= 1040,
		DisconnectByServerTimeout	= 1041,
		DisconnectByServerUserLimit	= 1042,
		DisconnectByServerLogic		= 1043,
		AuthenticationTicketExpired	= 32753,
		InvalidRegion				= 32756,
		MaxCcuReached				= 32757,
		InvalidAuthentication		= 32767
	}

	/// <summary>
	/// Default is 0, so a TypedLobby with an unset Type is a default lobby.
	/// </summary>
	public enum LobbyType : byte
	{
		Default				= 0,
		SqlLobby			= 2,
		AsyncRandomLobby	= 3
	}

	/// <summary>
	/// Off is 0, so a new PhotonView starts with synchronization Off.
	/// </summary>
	public enum ViewSynchronization
	{
		Off,
		ReliableDeltaCompressed,
		Unreliable,
		UnreliableOnChange
	}
}
