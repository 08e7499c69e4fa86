using NetworkLib;

/// <summary>
/// Multiplayer game side of matching: turns network players into room members and drops the
/// connection when a menu or the quest leaves multiplay.
/// </summary>
public class MultiplayGameManager : Singleton<MultiplayGameManager>
{
	/// <summary>プレイヤープロパティ: ユーザーID</summary>
	public const string PLAYER_PROP_USER_ID = "user_id";

	/// <summary>
	/// The member's name is the network player name, and its user id the "user_id" player property
	/// (0 when the player has not set one).
	/// </summary>
	public static MultiPlayerInfo MakePlayerInfo( NetPlayerInfo netPlayer )
	{
		MultiPlayerInfo info = new MultiPlayerInfo();
		if( netPlayer == null )
		{
			return info;
		}

		uint userId = 0;
		object userIdProp = netPlayer.GetProperty( PLAYER_PROP_USER_ID );
		if( userIdProp != null )
		{
			uint.TryParse( userIdProp.ToString(), out userId );
		}
		info.Setup( netPlayer.actorId, userId, netPlayer.name );
		return info;
	}

	/// <summary>
	/// Leaves any room and lobby at once and returns matching to outside multiplay. Without a
	/// matching manager only the network connection is closed.
	/// </summary>
	public void DisconnectForcibly()
	{
		MatchingManager matching = MatchingManager.GetInstance();
		if( matching != null )
		{
			matching.DisconnectForcibly();
		}
		else
		{
			PhotonDummy.PhotonNetwork.Disconnect();
			NetworkUtil.SetBackgroundTimeout( 0.0f );
		}
	}
}
