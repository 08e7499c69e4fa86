using UnityEngine;

/// <summary>
/// The party in a quest: its unit models in party order, the life they share (its maximum is the
/// party's life from ClientData plus what skills and balls add), its soul, its heal power and
/// per-class attack, and the party-wide changes skills make (attribute gauges, changed
/// attribute, attack magnification).
/// </summary>
public static class Party
{
	public delegate void UnitHandler(Character unit);

	/// <summary>
	/// A party attack magnification a skill sets for the current attack (100 = unchanged) and the
	/// name of the skill, shown once when it takes effect.
	/// </summary>
	public class MagnificationParam
	{
		public int		m_Param = 100;
		public string	m_Name = string.Empty;

		public void UpdateParam(int param, string skillName, bool showUI)
		{
			m_Param = (param > 0) ? param : 100;
			bool changed = (m_Name != skillName);
			m_Name = (skillName == null) ? string.Empty : skillName;
			if (showUI && changed && m_Name.Length > 0 && BattleManager.GetInstanceIfExists() != null)
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC, m_Name, false);
			}
		}

		public void Reset()
		{
			m_Param = 100;
			m_Name = string.Empty;
		}
	}

	// 魂の初期値と上限
	public const int SOUL_START	= 10;
	public const int SOUL_MAX	= 99;
	// ユニットの並び(左から右へ)
	private static readonly Vector3 UNIT_OFFSET = new Vector3(0.5f, 0.0f, 0.0f);

	private static Character[]	s_Units = new Character[GlobalDefines.PartyMemberMax];
	private static int			s_UnitNum = 0;
	private static int			s_UnitMaxNum = 0;
	private static int			s_BaseMaxLife = 1;
	private static int			s_AddMaxLife = 0;
	private static int			s_Life = 1;
	private static int			s_Soul = SOUL_START;
	private static int			s_HealPower = 0;
	private static int[]		s_ClassAttack = new int[4];

	public static bool			SoulFreeFlg = false;			// 魂消費なし
	public static int			MaxLifePanelSkillUp = 0;		// パネルスキルで上げた最大ライフ
	public static int			atkUpFix_Ball = 0;				// ボールで上がった攻撃力
	public static MagnificationParam m_Skill_MagCategory_B_1 = new MagnificationParam();

	public static int Life
	{
		get { return s_Life; }
	}

	public static int Soul
	{
		get { return s_Soul; }
	}

	/// <summary>
	/// Builds the party for a quest from the battle party (each unit at its party place, an empty
	/// place left empty, as a quest's helper sits at the fourth): makes each unit's model (placed
	/// in a row), reads the party's life, heal and class attack from the unit party, fills the life
	/// and sets the starting soul.
	/// </summary>
	public static void Setup(CharacterData[] members)
	{
		Release();
		s_UnitMaxNum = (members != null) ? members.Length : 0;
		if (ClientData.m_SelectedQuest != null && ClientData.m_SelectedQuest.pt_num > 0)
		{
			s_UnitMaxNum = Mathf.Min(s_UnitMaxNum, ClientData.m_SelectedQuest.pt_num);
		}
		int placed = 0;
		for (int i = 0; i < s_UnitMaxNum && i < s_Units.Length; i++)
		{
			CharacterData cData = members[i];
			if (cData == null)
			{
				continue;
			}
			Vector3 pos = GlobalDefines.UNIT_BASE_POSITION + UNIT_OFFSET * placed;
			Character unit = UnitFactory.CreateUnitObject(ref cData, pos);
			if (unit == null)
			{
				continue;
			}
			unit.InitMotion();
			s_Units[i] = unit;
			s_UnitNum = i + 1;
			placed++;
		}
		UpdateStatus();
		MaxLifePanelSkillUp = 0;
		atkUpFix_Ball = 0;
		SoulFreeFlg = false;
		s_AddMaxLife = 0;
		s_Life = GetMaxLife();
		s_Soul = SOUL_START;
		m_Skill_MagCategory_B_1.Reset();
		PassiveSkillManager.Setup();
	}

	/// <summary>
	/// A resumed quest: the party's life and soul as they were saved.
	/// </summary>
	public static void Restore(int life, int soul)
	{
		s_Life = Mathf.Clamp(life, 0, GetMaxLife());
		s_Soul = soul;
	}

	/// <summary>
	/// Reads the party's life, heal power and per-class attack again from the unit party
	/// (ClientData's party formulas, party skills included).
	/// </summary>
	public static void UpdateStatus()
	{
		int num = ClientData.m_UnitParty.Count;
		s_BaseMaxLife = Mathf.Max(1, ClientData.GetPartyHP(ref ClientData.m_UnitParty, num));
		s_HealPower = Mathf.Max(0, ClientData.GetPartyRecover(ref ClientData.m_UnitParty, num));
		int[] atk = ClientData.GetPartyClassAttack(ClientData.m_UnitParty, num);
		for (int i = 0; i < s_ClassAttack.Length; i++)
		{
			s_ClassAttack[i] = (atk != null && i < atk.Length) ? atk[i] : 0;
		}
		ValidateCurrentLife();
	}

	/// <summary>
	/// Destroys the unit models and empties the party.
	/// </summary>
	public static void Release()
	{
		for (int i = 0; i < s_Units.Length; i++)
		{
			if (s_Units[i] != null)
			{
				s_Units[i].UnLoad();
				Object.Destroy(s_Units[i].gameObject);
				s_Units[i] = null;
			}
		}
		s_UnitNum = 0;
	}

	// ----- ユニット -----
	public static int GetUnitNum()
	{
		return s_UnitNum;
	}

	/// <summary>
	/// Slots the quest's party has (4, or 6 with the larger layout).
	/// </summary>
	public static int GetUnitMaxNum()
	{
		return s_UnitMaxNum;
	}

	public static Character GetUnit(int index)
	{
		if (index < 0 || index >= s_UnitNum)
		{
			return null;
		}
		return s_Units[index];
	}

	public static CharacterData GetCharacterData(int index)
	{
		Character unit = GetUnit(index);
		return (unit != null) ? unit.CharaData : null;
	}

	public static Character GetLeaderUnit()
	{
		return GetUnit(0);
	}

	public static void ForEachUnit(UnitHandler handler)
	{
		if (handler == null)
		{
			return;
		}
		for (int i = 0; i < s_UnitNum; i++)
		{
			if (s_Units[i] != null && s_Units[i].CharaData != null)
			{
				handler(s_Units[i]);
			}
		}
	}

	/// <summary>
	/// Units of a class in the party that are not jumping in or out.
	/// </summary>
	public static int GetClassMember(PlayerUnitData.Class unitClass)
	{
		int count = 0;
		for (int i = 0; i < s_UnitNum; i++)
		{
			CharacterData cData = GetCharacterData(i);
			if (cData != null && cData.ActClass == unitClass && !cData.IsJumpping())
			{
				count++;
			}
		}
		return count;
	}

	// ----- ライフ -----
	public static int GetMaxLife()
	{
		return Mathf.Clamp(s_BaseMaxLife + s_AddMaxLife, 1, GlobalDefines.PartyMaxLife);
	}

	/// <summary>
	/// Raises (or with a negative value lowers) the maximum life; the current life is left as it
	/// is, ValidateCurrentLife trims it.
	/// </summary>
	public static void AddMaxLife(int add)
	{
		s_AddMaxLife += add;
	}

	public static void ValidateCurrentLife()
	{
		s_Life = Mathf.Clamp(s_Life, 0, GetMaxLife());
	}

	/// <summary>
	/// Takes damage from the life (a negative damage heals). With fromEnemy the party's guards
	/// apply: the defence preparations buff takes its percent off, and while the limit life guard
	/// runs the life does not drop below 1.
	/// </summary>
	public static void FluctuationLife(int damage, bool fromEnemy)
	{
		if (fromEnemy && damage > 0)
		{
			PanelSkillManager panelSkill = Singleton<PanelSkillManager>.Instance;
			int guard = panelSkill.GetDefencePreparationsNum();
			if (guard > 0)
			{
				damage = damage * Mathf.Max(0, 100 - guard) / 100;
			}
			if (panelSkill.m_LimitLifeGuardFlag && s_Life > 1 && s_Life - damage < 1)
			{
				damage = s_Life - 1;
			}
		}
		s_Life = Mathf.Clamp(s_Life - damage, 0, GetMaxLife());
	}

	/// <summary>
	/// Heals by a skill; with showCounter the healed amount pops up over the party.
	/// </summary>
	public static void HealLifeSkill(int heal, bool showCounter)
	{
		if (heal <= 0)
		{
			return;
		}
		int prev = s_Life;
		s_Life = Mathf.Min(s_Life + heal, GetMaxLife());
		if (showCounter && s_Life > prev)
		{
			UICounterFactory.HealCreate(s_Life - prev, GlobalDefines.UNIT_BASE_POSITION);
		}
	}

	/// <summary>
	/// The party's heal power raised by addPercent and by the recovery-up skills in effect.
	/// </summary>
	public static int GetTotalHealPower(int addPercent)
	{
		int percent = 100 + addPercent + Singleton<ActiveSkillManager>.Instance.skillEffect.GetParamTotal(SkillEffectParam.ParamType.RecoveryUp);
		return Mathf.Max(0, s_HealPower * percent / 100);
	}

	/// <summary>
	/// The party's attack of one class before the panels: ClientData's class attack plus what
	/// balls added.
	/// </summary>
	public static int GetClassAttack(PlayerUnitData.Class unitClass)
	{
		int idx = (int)unitClass;
		if (idx < 0 || idx >= s_ClassAttack.Length)
		{
			return 0;
		}
		return s_ClassAttack[idx] + atkUpFix_Ball;
	}

	// ----- 魂 -----
	/// <summary>
	/// Spends soul (a negative amount adds it), kept within 0..SOUL_MAX.
	/// </summary>
	public static void FluctuationSoul(int consume)
	{
		s_Soul = Mathf.Clamp(s_Soul - consume, 0, SOUL_MAX);
	}

	// ----- 属性 -----
	/// <summary>
	/// Moves the attribute gauge of the units of an attribute by num; NONE means every unit.
	/// </summary>
	public static void FluctuationAttribute(PlayerUnitData.UnitAttribute attr, int num)
	{
		ForEachUnit(delegate(Character unit)
		{
			if (attr == PlayerUnitData.UnitAttribute.NONE || unit.CharaData.GetMainAttribute(false, false) == attr)
			{
				unit.CharaData.AddAttributeCnt(num);
			}
		});
	}

	/// <summary>
	/// Changes every unit's attribute to the server attributes given, for turn turns.
	/// </summary>
	public static void ChangeAttribute(int turn, int attribute, int subAttribute)
	{
		PlayerUnitData.UnitAttribute mainAttr = CommunicationRTD.ConvertServerToClient.ConvertAttribute(attribute);
		PlayerUnitData.UnitAttribute subAttr = CommunicationRTD.ConvertServerToClient.ConvertAttribute(subAttribute);
		ForEachUnit(delegate(Character unit)
		{
			unit.CharaData.VertualAttributeTurn = turn;
			unit.CharaData.VertualMainAttribute = mainAttr;
			unit.CharaData.VertualSubAttribute = subAttr;
		});
	}

	/// <summary>
	/// A turn passed: each unit's seal and changed attribute count down; the end of a changed
	/// attribute is told once.
	/// </summary>
	public static void ProgressTurn()
	{
		bool attributeEnd = false;
		ForEachUnit(delegate(Character unit)
		{
			if (unit.CharaData.ProgressTurn())
			{
				attributeEnd = true;
			}
		});
		if (attributeEnd && BattleManager.GetInstanceIfExists() != null)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.ATTRIBUTE_CHANGE_E, string.Empty, false);
		}
	}
}
