/*
 * Holds shared multiplayer definitions: slot counts and per-slot colour tables, a container for
 * one player's quest result values, and fixed resource paths, motions and an icon-name builder for
 * placeholder units.
 */
using UnityEngine;
using MultiDefines;

namespace MultiDefines
{
	//-----------------------------------------------
	/// <summary>
	/// マルチプレイ用の定数。
	/// </summary>
	public static class Constants
	{
		public const int LOCAL_PARTY_MAX = 3;
		/// <summary>
		/// Number of player slots. MultiDamageManager sizes its per-slot arrays with it, and the
		/// colour tables here each have four entries.
		/// </summary>
		public const int PLAYER_MAX = 4;

		/// <summary>
		/// Indexed by player slot. The entry at index 0 is black.
		/// </summary>
		public static readonly Color[] PLAYER_COLOR_UI = new Color[]{
			new Color( 0, 0, 0, 1 ),
			new Color( 53f/255f, 71f/255f, 210f/255f, 1 ),
			new Color( 9f/255f, 133f/255f, 56f/255f, 1 ),
			new Color( 194f/255f, 0.33229086f, 20f/255f, 1 ),
		};
		
		/// <summary>
		/// Indexed by player slot. The entry at index 0 is white.
		/// </summary>
		public static readonly Color[] PLAYER_COLOR_DMG_EFT = new Color[]{
			new Color( 1f, 1f, 1f, 1 ),
			new Color( 47f/255f, 116f/255f, 1f, 1 ),
			new Color( 38f/255f, 242f/255f, 67f/255f, 1 ),
			new Color( 1f, 0.49648163f, 24f/255f, 1 ),
		};
	}
	
	/// <summary>
	/// Values can be written only through SetParams or CopyTo. The properties are read-only.
	/// </summary>
	public class MultiQuestResult
	{
		private uint 	m_UserId;				// ユーザーID
		private int 	m_UserRank;				// ランク
		private string 	m_UserName;				// 名前
		
		private int 	m_Exp;
		private int 	m_Gold;
		private int 	m_EnemyKillCount;
		private int 	m_MultiBattleCount;
		
		private uint 	m_UnitId;				// 戦闘出撃したユニットのデータ
		private int		m_UnitLv;
		private int		m_UnitDx;

		public uint userId{ get{ return m_UserId; } }
		public int userRank{ get{ return m_UserRank; } }
		public string userName{ get{ return m_UserName; } }
		public int exp{ get{ return m_Exp; } }
		public int gold{ get{ return m_Gold; } }
		public int enemyKillCount{ get{ return m_EnemyKillCount; } }
		public int multiBattleCount{ get{ return m_MultiBattleCount; } }
		public uint unitId{ get{ return m_UnitId; } }
		public int unitLv{ get{ return m_UnitLv; } }
		public int unitDx{ get{ return m_UnitDx; } }

		public void SetParams( uint userId, int userRank, string userName, int exp, int gold, int enemyKillCount, int multiBattleCount, uint unitId, int unitLv, int unitDx )
		{
			m_UserId = userId;
			m_UserRank = userRank;
			m_UserName = userName;
			m_Exp = exp;
			m_Gold = gold;
			m_EnemyKillCount = enemyKillCount;
			m_MultiBattleCount = multiBattleCount;
			m_UnitId = unitId;
			m_UnitLv = unitLv;
			m_UnitDx = unitDx;
		}
		
		/// <summary>
		/// Overwrites all ten fields of dst with this object's values, so dst must not be null.
		/// </summary>
		public void CopyTo( MultiQuestResult dst )
		{
			dst.m_UserId = m_UserId;
			dst.m_UserRank = m_UserRank;
			dst.m_UserName = m_UserName;
			dst.m_Exp = m_Exp;
			dst.m_Gold = m_Gold;
			dst.m_EnemyKillCount = m_EnemyKillCount;
			dst.m_MultiBattleCount = m_MultiBattleCount;
			dst.m_UnitId = m_UnitId;
			dst.m_UnitLv = m_UnitLv;
			dst.m_UnitDx = m_UnitDx;
		}

		/// <summary>
		/// Builds a three-line string for logging.
		/// </summary>
		public string GetDebugInfo()
		{
			string result = "UserId=" + m_UserId + ", UserRank=" + m_UserRank + ", UserName=" + m_UserName +
				", \nexp=" + m_Exp + ", gold=" + m_Gold + ", enemy=" + m_EnemyKillCount + ", mltBtl=" + m_MultiBattleCount +
				", \nunitId=" + m_UnitId + ", unitLv=" + m_UnitLv + ", unitDx=" + m_UnitDx;
			return result;
		}
	}
	
	public static class MultiDummyResources
	{
		/// <summary>
		/// Four entries in the same order as UNIT_MOTION, which is sword, lance, bow and stick.
		/// </summary>
		public static readonly string[] UNIT_MODEL_PATH = new string[]{
			"Prefab/Character/mlt_d05_kn_swd_01",
			"Prefab/Character/mlt_d05_la_lan_01",
			"Prefab/Character/mlt_d05_ar_bow_01",
			"Prefab/Character/mlt_d05_wz_stk_01",
		};
		
		public static readonly string UNIT_CUTIN_PATH = "Cutin/pvr/MC1";	// 立絵
		
		public static readonly string UNIT_ICON_PATH = "Graphics/IconAtlas/MltIcon_Atlas_01";	// アイコン
		
		public static readonly MotionAssign.AssignID[] UNIT_MOTION
			= new MotionAssign.AssignID[]{
			MotionAssign.AssignID.SWORD,
			MotionAssign.AssignID.LANCE, 
			MotionAssign.AssignID.BOW,
			MotionAssign.AssignID.STICK
		};
		
		public static string MakeDummyIconName( PlayerUnitData.Class atkClass, PlayerUnitData.UnitAttribute attr )
		{
			// Each class takes a block of five ids starting at 1. For example, class 2 with
			// attribute 3 gives 2*5+3+1 = 14, which yields "MI14". Both enum values are cast to
			// byte first.
			int iconID = ((byte)atkClass) * 5 + ((byte)attr) + 1;
			return "MI" + iconID;
		}
	}
}
