namespace NetworkLib
{
	/// <summary>
	/// The matching events MatchingManager reports, one callback slot each. The values index its
	/// callback table, which has room for 15.
	/// </summary>
	public enum MatchingCallback
	{
		JOINED_LOBBY,					// ロビー入室
		JOINED_ROOM,					// ルーム入室
		LEFT_ROOM,						// ルーム退室
		FAILED_CREATE_ROOM,				// ルーム作成失敗
		FAILED_JOIN_ROOM,				// ルーム入室失敗
		DISCONNECTED_FROM_SERVER,		// サーバー切断
		DISCONNECT_BY_SOME_REASON,		// 何らかの理由での切断 ( args[0] : DisconnectCause )
		UPDATE_ROOM_LIST,				// ルーム一覧更新
		UPDATE_FRIEND_ROOM_LIST,		// フレンド検索結果更新
		UPDATE_PLAYER_LIST,				// プレイヤー一覧更新
		UPDATE_PLAYER_PROPERTIES,		// プレイヤー情報更新 ( args[0] : NetPlayerInfo )
		PLAYER_CONNECTED,				// プレイヤー入室 ( args[0] : NetPlayerInfo )
		PLAYER_DISCONNECTED,			// プレイヤー退室 ( args[0] : NetPlayerInfo )
		MASTER_CLIENT_SWITCHED,			// ホスト切替 ( args[0] : NetPlayerInfo )
	}
}
