namespace MasterDataRTD
{
	/// <summary>
	/// One row of the active skill master: the skill's name, description, effect type and
	/// parameters, soul cost and use limit.
	/// </summary>
	[System.Serializable]
	public class ActiveSkillMaster
	{
		public int		id;				// スキルID
		public string	name;			// 名前
		public string	text;			// 説明
		public int		type;			// 効果の種類
		public int		num;			// パラメータ
		public int		num_01;			// パラメータ1
		public int		num_02;			// パラメータ2
		public int		num_03;			// パラメータ3
		public int		soul;			// 消費魂
		public int		limit_num;		// 使用回数上限(0以下で無制限)
	}

	/// <summary>
	/// The shape every skill rank master shares: for a unit's skill id, the skill id used in each
	/// level band (0 where the unit has none).
	/// </summary>
	[System.Serializable]
	public class SkillRankMaster
	{
		public int		id;				// ランクID
		public int		skill_01_09;		// Lv01-09 のスキルID
		public int		skill_10_19;		// Lv10-19 のスキルID
		public int		skill_20_29;		// Lv20-29 のスキルID
		public int		skill_30_39;		// Lv30-39 のスキルID
		public int		skill_40_49;		// Lv40-49 のスキルID
		public int		skill_50_59;		// Lv50-59 のスキルID
		public int		skill_60_69;		// Lv60-69 のスキルID
		public int		skill_70_79;		// Lv70-79 のスキルID
		public int		skill_80_89;		// Lv80-89 のスキルID
		public int		skill_90_99;		// Lv90-99 のスキルID
		public int		skill_100;		// Lv100 のスキルID
	}

	/// <summary>
	/// One row of the active skill rank master: for a unit's active skill id, the skill id used in each level
	/// band (0 where the unit has none).
	/// </summary>
	[System.Serializable]
	public class ActiveSkillRankMaster : SkillRankMaster
	{
	}

	/// <summary>
	/// One row of the party skill master: the skill's name, description, effect type, the
	/// attributes and class it works on, and its parameters.
	/// </summary>
	[System.Serializable]
	public class PartySkillMaster
	{
		public int		id;				// スキルID
		public string	name;			// 名前
		public string	text;			// 説明
		public int		type;			// 効果の種類
		public int		attribute;		// 対象属性
		public int		sub_attr;		// 対象副属性
		public int		style;			// 対象クラス
		public int		num;			// パラメータ
		public int		num_01;			// パラメータ1
		public int		num_02;			// パラメータ2
		public int		num_03;			// パラメータ3
		public int		num_04;			// パラメータ4
		public int		num_05;			// パラメータ5
	}

	/// <summary>
	/// One row of the party skill rank master: for a unit's party skill id, the skill id used in each level
	/// band (0 where the unit has none).
	/// </summary>
	[System.Serializable]
	public class PartySkillRankMaster : SkillRankMaster
	{
	}

	/// <summary>
	/// One row of the panel skill master: the skill's name, description, effect type, the
	/// attribute, class and phase it works on, whether copies stack, and its parameters.
	/// </summary>
	[System.Serializable]
	public class PanelSkillMaster
	{
		public int		id;				// スキルID
		public string	name;			// 名前
		public string	text;			// 説明
		public int		type;			// 効果の種類
		public int		attribute;		// 対象属性
		public int		style;			// 対象クラス
		public int		phase;			// 発動フェーズ
		public int		duplication;	// 1:重複時に加算
		public int		num;			// パラメータ
		public int		num_01;			// パラメータ1
		public int		num_02;			// パラメータ2
		public int		num_03;			// パラメータ3
	}

	/// <summary>
	/// One row of the panel skill rank master: for a unit's panel skill id, the skill id used in each level
	/// band (0 where the unit has none).
	/// </summary>
	[System.Serializable]
	public class PanelSkillRankMaster : SkillRankMaster
	{
	}

	/// <summary>
	/// One row of the limit skill master: the skill's name and description and, for each of its
	/// three levels, the active skill it fires and the gauge that costs.
	/// </summary>
	[System.Serializable]
	public class LimitSkillMaster
	{
		public int		id;				// スキルID
		public string	name;			// 名前
		public string	text;			// 説明
		public int		skill_id_00;	// 段階0のアクティブスキルID
		public int		skill_id_01;	// 段階1のアクティブスキルID
		public int		skill_id_02;	// 段階2のアクティブスキルID
		public int		gauge_00;		// 段階0の消費ゲージ
		public int		gauge_01;		// 段階1の消費ゲージ
		public int		gauge_02;		// 段階2の消費ゲージ

		/// <summary>
		/// Gauge a level of the skill costs (0 to 2); 0 for any other index.
		/// </summary>
		public int GetGaugeCost( int index )
		{
			switch( index ){
			case 0: return gauge_00;
			case 1: return gauge_01;
			case 2: return gauge_02;
			}
			return 0;
		}
	}

	/// <summary>
	/// One row of the limit skill rank master: for a unit's limit skill id, the skill id used in each level
	/// band (0 where the unit has none).
	/// </summary>
	[System.Serializable]
	public class LimitSkillRankMaster : SkillRankMaster
	{
	}
}
