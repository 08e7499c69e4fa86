/// <summary>
/// One room member's public profile, made by MultiplayGameManager.MakePlayerInfo from the network
/// player: the actor id that owns it in the room, the user id and the user name.
/// </summary>
public class MultiPlayerInfo
{
	private int		m_OwnerId	= NetworkLib.NetworkUtil.UNDEFINED_ACTOR_ID;	// アクターID
	private uint	m_UserId	= 0;											// ユーザーID
	private string	m_UserName	= string.Empty;									// 名前

	public int ownerId
	{
		get { return m_OwnerId; }
	}

	public uint userId
	{
		get { return m_UserId; }
	}

	public void Setup( int ownerId, uint userId, string userName )
	{
		m_OwnerId	= ownerId;
		m_UserId	= userId;
		m_UserName	= ( userName == null ) ? string.Empty : userName;
	}

	public string GetUserName()
	{
		return m_UserName;
	}

	public void Release()
	{
		m_UserName	= string.Empty;
	}

	/// <summary>
	/// Three debug lines, as MultiRoomInfo.Dbg_GetPlayerList lays them out per player.
	/// </summary>
	public string[] Dbg_GetInfo()
	{
		string[] info = new string[3];
		info[0] = string.Format( "ActorId : {0}", m_OwnerId );
		info[1] = string.Format( "UserId : {0}", m_UserId );
		info[2] = string.Format( "Name : {0}", m_UserName );
		return info;
	}
}
