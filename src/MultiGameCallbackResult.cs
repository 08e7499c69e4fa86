/**
 * マルチプレイCallback結果.
 */
public class MultiGameCallbackResult
{
	/**
	 * 結果コード.
	 */
	public enum ResultCode
	{
		/// <summary>
		/// The values are explicit, so keep them unchanged wherever codes are stored or compared as
		/// ints.
		/// </summary>
		UNDEFINED = 0,						// 初期化状態
		FAILED = 1,							// 失敗
		SUCCEEDED_JOIN_ROOM = 2,			// 部屋参加成功
		SUCCEEDED_JOIN_LOBBY = 3,			// ロビー参加成功
		FAILED_CREATE_ROOM = 4,				// 部屋作成失敗
		FAILED_JOIN_ROOM = 5,				// 部屋参加失敗
		SUCCEEDED_LEFT_ROOM = 6,			// 部屋退出成功
		DISCONNECTED_FROM_SERVER = 7,		// サーバー切断
		DISCONNECTED_SUCCESSFULLY = 8,		// サーバー切断成功
		UPDATE_PLAYER_PROPERTIES = 9,		// プレイヤー情報更新
		PLAYER_CONNECTED = 10,				// プレイヤー入室
		PLAYER_DISCONNECTED = 11,			// プレイヤー退室
		MASTER_CLIENT_SWITCHED = 12,		// ホスト切替
		UPDATE_ROOMS = 13,					// ルーム一覧更新
		UPDATE_FRIEND_ROOMS = 14,			// フレンドルーム一覧更新
		CHANGED_ACTOR_ID_ON_OFFLINE = 15,	// オフラインでのアクターID変更
	}

	/// <summary>
	/// It starts as FAILED, not UNDEFINED, so a result that is never set reads as a failure.
	/// </summary>
	public ResultCode m_Result = ResultCode.FAILED;	// 結果コード
	/// <summary>
	/// What this holds depends on m_Result.
	/// </summary>
	public object[] m_Objects = null;						// 結果のが格納されたデータリスト
}
