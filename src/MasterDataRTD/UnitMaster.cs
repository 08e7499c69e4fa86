namespace MasterDataRTD
{
	/// <summary>
	/// One row of the unit master: a unit kind's names, class, attributes, skills, growth and
	/// evolution targets, as the server sends it.
	/// </summary>
	[System.Serializable]
	public class UnitMaster
	{
		public int		id;							// ユニットID
		public string	name;						// 名前
		public int		g_id;						// 図鑑ID
		public int		flag_no;					// フラグ番号(図鑑・カットイン用)
		public int		ki;							// 系統
		public int		category;					// レア度
		public int		attribute;					// 主属性
		public int		sub_a1;						// 副属性
		public int		style;						// クラス
		public int		lv_max;						// 最大レベル
		public int		cost;						// コスト
		public int		mix;						// 合成時の統率係数
		public int		set_pt;						// 進化ポイント
		public int		sale;						// 売却係数
		public int		life;						// レベル1の生命力
		public int		attack;						// レベル1の力
		public int		heal;						// レベル1の回復
		public int		up_life;					// 1レベル毎の生命力成長
		public int		up_attack;					// 1レベル毎の力成長
		public int		up_heal;					// 1レベル毎の回復成長
		public int		p_skill_id;					// パーティスキルランクID
		public int		a_skill_id;					// アクティブスキルランクID
		public int		panel_skill_id;				// パネルスキルランクID
		public int		limit_skill_id;				// 奥義スキルランクID
		public int		rev_unit_id;				// 合成での進化先
		public int		ultimate_rev_unit_id_fire;	// 属性進化先(火)
		public int		ultimate_rev_unit_id_water;	// 属性進化先(水)
		public int		ultimate_rev_unit_id_shine;	// 属性進化先(光)
		public int		ultimate_rev_unit_id_dark;	// 属性進化先(闇)
		public string	icon_name;					// アイコン名
		public string	ct_text;					// クリティカルカットインの台詞
		public string	sct_text;					// スーパークリティカルカットインの台詞
		public string	sct6_text;					// 6人編成時のカットインの台詞
		public string	multi_b_text;				// マルチプレイのカットインの台詞
		public string	last_text;					// 最終クエストの台詞

		/// <summary>
		/// Sprite name of the unit's icon: icon_name, or "I" followed by the id when the row has
		/// none (the icon atlas table's naming).
		/// </summary>
		public string GetIconSpriteName()
		{
			if( string.IsNullOrEmpty( icon_name ) ){
				return "I" + id;
			}
			return icon_name;
		}

		/// <summary>
		/// Asks the icon bundle manager to have this unit's icon ready.
		/// </summary>
		public void ReadyIcons()
		{
			IconAssetBundleManager manager = Singleton<IconAssetBundleManager>.Instance;
			if( manager == null ){
				return;
			}
			manager.SetRequestUnitIcon( new string[]{ GetIconSpriteName() } );
		}
	}
}
