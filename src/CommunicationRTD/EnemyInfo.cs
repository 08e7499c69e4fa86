using System;

namespace CommunicationRTD
{
	/// <summary>
	/// The server's word on one enemy cell of the quest about to be played: where it is, whether
	/// it appears, and what defeating it gives.
	/// </summary>
	[Serializable]
	public class EnemyInfo
	{
		public int		x;				// セルX
		public int		y;				// セルY
		public bool		flag;			// 出現するか(falseなら出さない)
		public int		unit_exp;		// 獲得経験値
		public int		unit_attack;	// 獲得攻撃力
		public int		unit_life;		// 獲得生命力
	}
}
