using System;

namespace CommunicationRTD
{
	/// <summary>
	/// One owned unit as the server sends it; ClientData turns each into a UnitData.
	/// </summary>
	[Serializable]
	public class UnitInfo
	{
		public ulong	instance_id;	// 個体ユニークID
		public int		unit_id;		// ユニットID
		public int		member_id;		// パーティ位置(0:なし、1から)
		public int		level;			// レベル
		public int		exp;			// 累計経験値
		public int		attribute_exp;	// 属性経験値
		public int		bonus_limit;	// ボーナス上限
		public int		bonus_life;		// 生命力ボーナス
		public int		bonus_attack;	// 力ボーナス
		public int		bonus_heal;		// 回復ボーナス
	}
}
