using CommunicationRTD;

/// <summary>
/// One party unit in a quest: its unit record and masters, class, attributes and stats, the
/// attribute gauge it fills, its limit-skill gauge and use counts, its state bits (sealed skill,
/// jumping in or out of the party) and the changes skills make to it for a while (attack up,
/// changed attribute, life and heal turned into attack, extra hits).
/// </summary>
public class CharacterData
{
	[System.Flags]
	public enum StateBit : int
	{
		None		= 0,
		SealSkill	= 1 << 0,		// スキル封印中
		Jump		= 1 << 1,		// パーティへの出入りでジャンプ中
	}

	// 属性ゲージの上限
	public const int ATTRIBUTE_CNT_MAX = 99;

	public MasterDataRTD.UnitData			m_UnitData;
	public MasterDataRTD.UnitMaster			m_UnitMaster;
	public MasterDataRTD.PartySkillMaster	m_PsMaster;
	public MasterDataRTD.ActiveSkillMaster	m_AsMaster;
	public MasterDataRTD.PanelSkillMaster	m_PanelSkillMaster;
	public MasterDataRTD.LimitSkillMaster	m_LimitSkillMaster;

	public string							PrefabName;			// モデルのプレハブ名
	public int								dicID;				// 図鑑番号(モデルのバンドルを引く)
	public int								category;			// モーション・攻撃エフェクトの種類
	public PlayerUnitData.Class				ActClass;			// 攻撃クラス

	public int								Attack;				// 力
	public int								Life;				// 生命力
	public int								Heal;				// 回復

	public int								AttributeCnt;		// 属性ゲージ
	public int								AttributeExp;		// クエスト中に得た属性経験値

	public int								m_LimitPoint;		// 奥義ゲージ
	public int[]							m_LimitSkillCount = new int[3];
	public int								m_StateFlag;
	public int								m_DragonEnhance;	// 竜族強化
	public int								AttackUp;			// スキルによる攻撃力アップ(%)
	public int								MultiAttackNum;		// 攻撃回数(暗殺者用)
	public int								m_MultiAttackSkillMasterId;
	public string							m_MultiAttackName;
	public int								convertLifeToAtk;	// 力に変換された生命力
	public int								convertHealToAtk;	// 力に変換された回復
	public int								VertualAttributeTurn;
	public PlayerUnitData.UnitAttribute		VertualMainAttribute;
	public PlayerUnitData.UnitAttribute		VertualSubAttribute;
	public bool								SlotOfZero;			// ゼロ魂スロットの最後の一回
	public bool								TimeStopFlg;		// 時間停止中も攻撃する

	private PlayerUnitData.UnitAttribute	m_MainAttribute;
	private PlayerUnitData.UnitAttribute	m_SubAttribute;
	private int								m_ActiveSkillCount;
	private int								m_SealSkillTurn;

	public int limitPoint
	{
		get { return m_LimitPoint; }
	}

	/// <summary>
	/// Reads a unit record: masters, class (ALL falls back to KNIGHT so the class indexes the
	/// per-class tables), attributes, stats, model names; skill state starts empty.
	/// </summary>
	public void Init(MasterDataRTD.UnitData unitData)
	{
		m_UnitData = unitData;
		if (unitData != null && unitData.master == null)
		{
			unitData.SetMasterRecord();
		}
		m_UnitMaster		= (unitData != null) ? unitData.master : null;
		m_PsMaster			= (unitData != null) ? unitData.partySkill : null;
		m_AsMaster			= (unitData != null) ? unitData.activeSkill : null;
		m_PanelSkillMaster	= (unitData != null) ? unitData.panelSkill : null;
		m_LimitSkillMaster	= (unitData != null) ? unitData.limitSkill : null;

		if (m_UnitMaster != null)
		{
			ActClass = ConvertServerToClient.ConvertStyleToClass(m_UnitMaster.style);
			m_MainAttribute = ConvertServerToClient.ConvertAttribute(m_UnitMaster.attribute);
			m_SubAttribute = ConvertServerToClient.ConvertAttribute(m_UnitMaster.sub_a1);
			dicID = m_UnitMaster.flag_no;
			PrefabName = "unit" + m_UnitMaster.flag_no.ToString("D4");
		}
		else
		{
			ActClass = PlayerUnitData.Class.KNIGHT;
			m_MainAttribute = PlayerUnitData.UnitAttribute.NONE;
			m_SubAttribute = PlayerUnitData.UnitAttribute.NONE;
			dicID = 0;
			PrefabName = string.Empty;
		}
		if (ActClass == PlayerUnitData.Class.ALL)
		{
			ActClass = PlayerUnitData.Class.KNIGHT;
		}
		category = (int)ActClass;

		Attack	= (unitData != null) ? unitData.attack : 0;
		Life	= (unitData != null) ? unitData.hp : 0;
		Heal	= (unitData != null) ? unitData.heal : 0;
		convertLifeToAtk = (unitData != null) ? unitData.convertLifeToAtk : 0;
		convertHealToAtk = (unitData != null) ? unitData.convertHealToAtk : 0;

		AttributeCnt = 0;
		AttributeExp = 0;
		m_LimitPoint = 0;
		for (int i = 0; i < m_LimitSkillCount.Length; i++)
		{
			m_LimitSkillCount[i] = 0;
		}
		m_ActiveSkillCount = 0;
		m_StateFlag = 0;
		m_SealSkillTurn = 0;
		m_DragonEnhance = 0;
		AttackUp = 0;
		MultiAttackNum = 1;
		m_MultiAttackSkillMasterId = 0;
		m_MultiAttackName = null;
		VertualAttributeTurn = 0;
		VertualMainAttribute = PlayerUnitData.UnitAttribute.NONE;
		VertualSubAttribute = PlayerUnitData.UnitAttribute.NONE;
		SlotOfZero = false;
		TimeStopFlg = false;
	}

	/// <summary>
	/// The main attribute; while a skill has changed it (VertualAttributeTurn above 0) the changed
	/// one unless ignoreVertual. With useSubIfNone a unit without a main attribute gives its sub.
	/// </summary>
	public PlayerUnitData.UnitAttribute GetMainAttribute(bool ignoreVertual, bool useSubIfNone)
	{
		PlayerUnitData.UnitAttribute attr = m_MainAttribute;
		if (!ignoreVertual && VertualAttributeTurn > 0 && VertualMainAttribute != PlayerUnitData.UnitAttribute.NONE)
		{
			attr = VertualMainAttribute;
		}
		if (useSubIfNone && attr == PlayerUnitData.UnitAttribute.NONE)
		{
			attr = GetSubAttribute(ignoreVertual);
		}
		return attr;
	}

	public PlayerUnitData.UnitAttribute GetSubAttribute(bool ignoreVertual)
	{
		if (!ignoreVertual && VertualAttributeTurn > 0)
		{
			return VertualSubAttribute;
		}
		return m_SubAttribute;
	}

	/// <summary>
	/// Whether the unit attacks for a panel class: the four weapon classes match the unit's class,
	/// heal panels are no unit's. With checkTimeStop, while time is stopped only the units a skill
	/// marked (TimeStopFlg) attack.
	/// </summary>
	public bool IsCanAttackClass(GlobalDefines.PANEL_ACTION_CLASS panelClass, bool checkTimeStop)
	{
		if (panelClass == GlobalDefines.PANEL_ACTION_CLASS.Heal || panelClass == GlobalDefines.PANEL_ACTION_CLASS.All)
		{
			return false;
		}
		if (checkTimeStop && !TimeStopFlg)
		{
			BattleManager battle = BattleManager.GetInstanceIfExists();
			if (battle != null && battle.TimeStopFlg)
			{
				return false;
			}
		}
		return (byte)panelClass == (byte)ActClass;
	}

	public bool CheckState(StateBit bit)
	{
		return (m_StateFlag & (int)bit) != 0;
	}

	public void SetState(StateBit bit, bool on)
	{
		if (on)
		{
			m_StateFlag |= (int)bit;
		}
		else
		{
			m_StateFlag &= ~(int)bit;
		}
	}

	public bool IsJumpping()
	{
		return CheckState(StateBit.Jump);
	}

	public bool HasActiveSkill()
	{
		return m_AsMaster != null && m_AsMaster.id != 0;
	}

	public bool HasLimitSkill()
	{
		return m_LimitSkillMaster != null && m_LimitSkillMaster.id != 0;
	}

	// ----- 属性ゲージ -----
	/// <summary>
	/// Moves the attribute gauge by num within 0..ATTRIBUTE_CNT_MAX; what it gains also counts as
	/// attribute experience.
	/// </summary>
	public void AddAttributeCnt(int num)
	{
		int prev = AttributeCnt;
		AttributeCnt = System.Math.Max(0, System.Math.Min(ATTRIBUTE_CNT_MAX, AttributeCnt + num));
		if (AttributeCnt > prev)
		{
			AttributeExp += AttributeCnt - prev;
		}
	}

	// ----- 奥義 -----
	/// <summary>
	/// Gauge a level of the limit skill costs: the master's cost, or one gauge level per step when
	/// the master gives none.
	/// </summary>
	public int GetLimitSkillCost(LimitSkillManager.SkillIndex idx)
	{
		int cost = 0;
		if (m_LimitSkillMaster != null)
		{
			cost = m_LimitSkillMaster.GetGaugeCost((int)idx);
		}
		if (cost <= 0)
		{
			cost = LimitSkillManager.GetLimitPoint1Lv() * ((int)idx + 1);
		}
		return cost;
	}

	public bool IsEnoughLimitPoint(LimitSkillManager.SkillIndex idx)
	{
		if (!HasLimitSkill())
		{
			return false;
		}
		return m_LimitPoint >= GetLimitSkillCost(idx);
	}

	public void AddLimitPoint(int point)
	{
		m_LimitPoint = System.Math.Max(0, System.Math.Min(LimitSkillManager.GetLimitPointMax(), m_LimitPoint + point));
	}

	public void SubLimitPoint(LimitSkillManager.SkillIndex idx)
	{
		m_LimitPoint = System.Math.Max(0, m_LimitPoint - GetLimitSkillCost(idx));
	}

	public int GetLimitSkillCount(LimitSkillManager.SkillIndex idx)
	{
		int i = (int)idx;
		if (m_LimitSkillCount == null || i < 0 || i >= m_LimitSkillCount.Length)
		{
			return 0;
		}
		return m_LimitSkillCount[i];
	}

	public void IncrementLimitSkillCount(LimitSkillManager.SkillIndex idx)
	{
		int i = (int)idx;
		if (m_LimitSkillCount == null || i < 0 || i >= m_LimitSkillCount.Length)
		{
			return;
		}
		m_LimitSkillCount[i]++;
	}

	// ----- アクティブスキル -----
	public int GetActiveSkillCount()
	{
		return m_ActiveSkillCount;
	}

	public void SetActiveSkillCount(int count)
	{
		m_ActiveSkillCount = System.Math.Max(0, count);
	}

	public void IncrementActiveSkillCount()
	{
		m_ActiveSkillCount++;
	}

	// ----- スキル封印 -----
	public int GetSealSkillEffectiveTurn()
	{
		return m_SealSkillTurn;
	}

	/// <summary>
	/// Seals the unit's skills for turn turns; 0 lifts the seal.
	/// </summary>
	public void SetSealSkillEffectiveTurn(int turn)
	{
		m_SealSkillTurn = System.Math.Max(0, turn);
		SetState(StateBit.SealSkill, m_SealSkillTurn > 0);
	}

	/// <summary>
	/// One turn of the timed changes passes: the seal and the changed attribute count down.
	/// Returns true when the changed attribute ran out on this turn.
	/// </summary>
	public bool ProgressTurn()
	{
		if (m_SealSkillTurn > 0)
		{
			SetSealSkillEffectiveTurn(m_SealSkillTurn - 1);
		}
		if (VertualAttributeTurn > 0)
		{
			VertualAttributeTurn--;
			if (VertualAttributeTurn == 0)
			{
				VertualMainAttribute = PlayerUnitData.UnitAttribute.NONE;
				VertualSubAttribute = PlayerUnitData.UnitAttribute.NONE;
				return true;
			}
		}
		return false;
	}
}
