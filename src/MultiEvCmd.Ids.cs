/// <summary>
/// Event type ids of the multiplayer event commands (MultiEvCmd*.cs). They index
/// MultiEventManager's callback table of 10, and PLAYER_ACTION_HISTORY must stay equal to
/// GlobalDefines.MultiEvCmdType.PLAYER_ACTION_HISTORY.
/// </summary>
public enum MultiEvCmd
{
	SEND_HOST_GUEST_SIGNAL	= 0,	// ホスト/ゲスト間の合図
	SYNC_PLAYER_GAME_STATE	= 1,	// プレイヤーのクエスト参加状態
	SYNC_ENEMY_DAMAGE		= 2,	// 敵へのダメージ
	PLAYER_ACTION_HISTORY	= 3,	// プレイヤーの行動履歴
	SEND_QUEST_START_INFO	= 4,	// 途中参加者へのクエスト状況
	SEND_QUEST_RESULT		= 5,	// クエスト結果
	PREPARED_ASSET_BUNDLE	= 6,	// アセットバンドル準備完了
	SYNC_QUEST_TIME			= 7,	// 制限時間
	SEND_CHAT_DATA			= 8,	// チャットスタンプ
}
