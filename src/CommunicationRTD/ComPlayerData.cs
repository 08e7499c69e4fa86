using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The player's status as the server sends it (user, stamina, money, quartz, rank, limits and
	/// progress flags); ClientData keeps the latest one.
	/// </summary>
	[Serializable]
	public class ComPlayerData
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
		public int		payment_total;			// 課金累計額
		public int		friend_point;			// フレンドポイント
		public int		rank;					// ランク
		public int		exp;					// 累計経験値
		public int		exp_cur;				// 今のランクで得た経験値
		public int		exp_next;				// 次のランクまでに要る経験値
		public int		max_unit;				// ユニット所持上限
		public int		max_cost;				// コスト上限
		public int		max_friend;				// フレンド上限
		public int		max_accessory;			// アクセサリー所持上限
		public int		login_days;				// 累計ログイン日数
		public int		sequence_login_days;	// 連続ログイン日数
		public int		tutorial_flags;			// チュートリアル進行フラグ
		public byte[]	quest_clear_flags;		// クリアしたクエストのフラグ
		public byte[]	quest_new_flags;		// 新規クエストのフラグ
		public QuestChallengeState[]		quest_challenge_state;			// クリアしたチャレンジ記録
		public QuestChallengeRewardState[]	quest_challenge_reward_state;	// 受け取ったチャレンジ報酬の記録
		public int		remaining_sec;			// カウントダウンの残り秒数
		public int		system_flag;			// SYSTEM_FLAG のビット
	}
}
