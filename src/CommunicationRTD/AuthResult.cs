using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The player status returned by authorization; ClientData copies it field by field into its
	/// ComPlayerData.
	/// </summary>
	[Serializable]
	public class AuthResult
	{
		public uint		user_id;				// ユーザーID
		public string	user_name;				// ユーザー名
		public int		action_point;			// スタミナ
		public int		max_action_point;		// スタミナ最大値
		public long		action_point_recover;	// スタミナ回復基準時刻(UNIX秒)
		public int		game_money;				// ゴールド
		public int		total_paid_point;		// クォーツ合計
		public int		paid_point;				// 有償クォーツ
		public int		free_paid_point;		// 無償クォーツ
		public int		friend_point;			// フレンドポイント
		public int		rank;					// ランク
		public int		exp;					// 累計経験値
		public int		max_unit;				// ユニット所持上限
		public int		max_cost;				// コスト上限
		public int		max_friend;				// フレンド上限
		public int		login_days;				// 累計ログイン日数
		public int		sequence_login_days;	// 連続ログイン日数
		public int		tutorial_flags;			// チュートリアル進行フラグ
		public byte[]	quest_clear_flags;		// クリアしたクエストのフラグ
		public byte[]	quest_new_flags;		// 新規クエストのフラグ
	}
}
