using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The user a friend search by user code found, with the leader unit they show.
	/// </summary>
	[Serializable]
	public class SearchedFriend
	{
		public uint		user_id;			// ユーザーID
		public string	user_name;			// ユーザー名
		public int		rank;				// ランク
		public DateTime	last_play_date;		// 最終プレイ日時(UTC)
		public int		unit_id;			// リーダーのユニットID
		public int		unit_level;			// リーダーのレベル
		public int		unit_bonus_life;	// リーダーの生命力ボーナス
		public int		unit_bonus_attack;	// リーダーの力ボーナス
		public int		unit_bonus_heal;	// リーダーの回復ボーナス
		public int[]	equip_acce;			// リーダーが装備しているアクセサリーID
	}
}
