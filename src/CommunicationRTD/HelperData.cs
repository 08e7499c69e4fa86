using System;

namespace CommunicationRTD
{
	/// <summary>
	/// A helper offered for the next quest: a friend's or another user's leader unit, and whether
	/// taking it counts as a friend and gives friend points.
	/// </summary>
	[Serializable]
	public class HelperData
	{
		public uint		user_id;			// ユーザーID
		public string	user_name;			// ユーザー名
		public int		rank;				// ランク
		public bool		friend;				// フレンドか
		public bool		friend_point;		// フレンドポイントがもらえるか
		public int		unit_id;			// ユニットID
		public int		unit_level;			// レベル
		public int		unit_bonus_life;	// 生命力ボーナス
		public int		unit_bonus_attack;	// 力ボーナス
		public int		unit_bonus_heal;	// 回復ボーナス
		public int[]	equip_acce;			// 装備しているアクセサリーID
	}
}
