namespace CommunicationRTD
{
	/// <summary>
	/// The result code of a server request: the "code" of each response, or one the client sets
	/// itself (TIMEOUT_RETRY when no answer came in time, MOVE_DATA_FAILD when the save was moved
	/// away). OK is success.
	/// </summary>
	public enum PROC_CODE
	{
		OK						= 0,	// 成功
		ERROR					= 1,	// 続行できないエラー(タイトルへ戻る)
		RETRY					= 2,	// 認証し直して再送
		TIMEOUT_RETRY			= 3,	// タイムアウト(認証は保ったまま再送)
		DB_DEADLOCK				= 4,	// サーバーDBの競合(再送)
		RESTART					= 5,	// マスターが古い(マスターを取り直す)
		SERVER_MENTENANCE		= 6,	// サーバーメンテナンス中
		INVALID_VERSION			= 7,	// アプリのバージョンが古い
		INVAILD_USR				= 8,	// 使えないユーザー
		MOVE_DATA_FAILD			= 9,	// データが別の端末へ移された
		NG_NAME					= 10,	// 使えない名前
		MULTI_MAINTENANCE		= 11,	// マルチプレイのメンテナンス中

		NO_USER					= 20,	// ユーザーがいない
		ALREADY_FRIEND			= 21,	// 既にフレンド
		FRIEND_OVER				= 22,	// フレンド(申請)数が上限

		ACTION_POINT_FULL		= 30,	// スタミナが満タン
		BUY_MAX_FRIEND_LIMIT	= 31,	// 枠の拡張が上限

		INVALID_PURCHASE		= 40,	// 購入が認められない(未払い・不正なレシート)
		PURCHASE_DIFFERENT		= 41,	// 購入の内容が違う
		PURCHASE_OUT_OF_PERIOD	= 42,	// 販売期間外
		PURCHASE_OVER_LIMIT		= 43,	// 購入回数の上限
		PURCHASE_STOP			= 44,	// 購入が止められている

		YORITREE_RETURN_TITLE	= 50,	// 宵白の樹: タイトルへ戻る
	}
}
