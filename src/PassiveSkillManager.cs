using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party skills (passive skills) at work in a quest: the party's party skills gathered by
/// type, so a type counts once with its best parameters, and what they do when the party steps,
/// links panels, sends them, defeats enemies or lays out the board.
/// </summary>
public static class PassiveSkillManager
{
	/// <summary>
	/// Party skill types (the party skill master's type). The life, heal and attack types
	/// ClientData reads are listed with the same numbers.
	/// </summary>
	public enum PassiveSkillType
	{
		NONE						= 0,
		ANY_CLASS_UP				= 2,	// クラス攻撃力アップ
		HEAL						= 3,	// 回復力アップ
		LIFE						= 21,	// 属性ライフアップ
		SOUL_STEP					= 120,	// 移動で魂を消費しない
		SOUL_STEP_AND_SOUL_GET		= 121,	// 移動で魂を獲得
		LIFE_SOUL_FREE				= 122,	// ライフが一定以上なら魂消費なし
		SKILL_ZERO_SUPPORT			= 123,	// 確率でスキルの魂消費なし
		SP_PANEL_UP					= 124,	// SPパネル出現率アップ
		LIFE_UP_BY_UNITCLASS		= 125,	// クラス毎のライフアップ
		PANEL_COMP_SOUL				= 126,	// 盤面のパネル数で魂獲得
		SERIAL_KILLER				= 127,	// 連続討伐で攻撃力アップ
		SERIAL_LIFE_UP				= 128,	// 連続討伐で最大ライフアップ
		SERIAL_HEAL_UP				= 129,	// 連続討伐で回復
		GET_TREASURE_ENHANCE		= 130,	// 宝箱で攻撃力アップ
		PANEL_COPY					= 131,	// 移動パネルを確率で複製
		CONVERT_LIFEHEAL_TO_ATK		= 132,	// ライフ・回復を力に変換
		CHAIN_SOUL_GET				= 133,	// 長い連携で魂獲得
		SLASH_LINK_ATK_UP			= 134,	// 同クラス連結で攻撃力アップ
		TIME_STOP_SOUL_GET			= 135,	// 時間停止中の連携で魂獲得
	}

	/// <summary>
	/// Which parameter of a party skill (num, num_01 ... num_05).
	/// </summary>
	public enum PassiveSkillParam
	{
		PS_Param_num	= 0,
		PS_Param_num_01	= 1,
		PS_Param_num_02	= 2,
		PS_Param_num_03	= 3,
		PS_Param_num_04	= 4,
		PS_Param_num_05	= 5,
	}

	/// <summary>
	/// Slots of SaveGameRestore.m_PartySkillInfo.
	/// </summary>
	public enum E_PASSIVESKILL_SAVE_INFO
	{
		SERIAL_KILL_COUNT	= 0,		// 連続討伐数
		GET_TREASURE_COUNT	= 1,		// 獲得した宝箱の数
	}

	private static Dictionary<int, SkillParams> s_PartySkills = new Dictionary<int, SkillParams>();
	private static int s_SerialKillCount = 0;
	private static int s_SlashPanelLinkNum = 0;
	private static bool s_PanelCompReady = false;

	/// <summary>
	/// Gathers the party's party skills by type, keeping each type's best and total parameters.
	/// </summary>
	public static void Setup()
	{
		s_PartySkills.Clear();
		s_SerialKillCount = 0;
		s_SlashPanelLinkNum = 0;
		s_PanelCompReady = false;
		for (int i = 0; i < Party.GetUnitNum(); i++)
		{
			CharacterData cData = Party.GetCharacterData(i);
			if (cData == null || cData.m_PsMaster == null || cData.m_PsMaster.id == 0)
			{
				continue;
			}
			MasterDataRTD.PartySkillMaster psm = cData.m_PsMaster;
			SkillParams param;
			if (s_PartySkills.TryGetValue(psm.type, out param))
			{
				param.UpdateMaxMinAndTotal(ref psm);
			}
			else
			{
				s_PartySkills.Add(psm.type, new SkillParams(ref psm));
			}
		}
	}

	public static bool FindPartySkill(PassiveSkillType type)
	{
		return s_PartySkills.ContainsKey((int)type);
	}

	/// <summary>
	/// The best value of a parameter among the party's skills of a type (the same skill held by
	/// several units does not add up); 0 when no unit has it.
	/// </summary>
	public static int GetNonOverRapPartySkill(PassiveSkillType type, PassiveSkillParam param)
	{
		SkillParams skill;
		if (!s_PartySkills.TryGetValue((int)type, out skill))
		{
			return 0;
		}
		return skill.GetMaxParam((SkillParams.ParamIdx)param);
	}

	private static string GetSkillName(PassiveSkillType type)
	{
		SkillParams skill;
		if (!s_PartySkills.TryGetValue((int)type, out skill))
		{
			return string.Empty;
		}
		return skill.GetUsedSkillName();
	}

	private static void ShowSkillName(PassiveSkillType type)
	{
		if (BattleManager.GetInstanceIfExists() != null)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.PS_EXEC, GetSkillName(type), false);
		}
	}

	// ----- 魂 -----
	/// <summary>
	/// True while the party's life is at or above the LIFE_SOUL_FREE percentage of its maximum:
	/// linking panels and stepping cost no soul then.
	/// </summary>
	public static bool GetLifeSoulFree()
	{
		if (!FindPartySkill(PassiveSkillType.LIFE_SOUL_FREE))
		{
			return false;
		}
		int percent = GetNonOverRapPartySkill(PassiveSkillType.LIFE_SOUL_FREE, PassiveSkillParam.PS_Param_num);
		return (long)Party.Life * 100 >= (long)Party.GetMaxLife() * percent;
	}

	/// <summary>
	/// Soul a step gives with SOUL_STEP_AND_SOUL_GET; 0 without it.
	/// </summary>
	public static int GetSoulStepAndSoulGetNum()
	{
		return GetNonOverRapPartySkill(PassiveSkillType.SOUL_STEP_AND_SOUL_GET, PassiveSkillParam.PS_Param_num);
	}

	/// <summary>
	/// Percent chance an active or limit skill costs no soul.
	/// </summary>
	public static int GetSkillZeroSupportNum()
	{
		return Mathf.Clamp(GetNonOverRapPartySkill(PassiveSkillType.SKILL_ZERO_SUPPORT, PassiveSkillParam.PS_Param_num), 0, 100);
	}

	// ----- パネル -----
	/// <summary>
	/// A panel was chosen to move on: with PANEL_COPY the next panel dealt copies it, by num
	/// percent chance.
	/// </summary>
	public static void PanelSelect_Field(ref SelectPanel selectedPanel)
	{
		if (selectedPanel == null || !FindPartySkill(PassiveSkillType.PANEL_COPY))
		{
			return;
		}
		int percent = GetNonOverRapPartySkill(PassiveSkillType.PANEL_COPY, PassiveSkillParam.PS_Param_num);
		if (Random.Range(0, 100) < percent)
		{
			Singleton<BattleManager>.Instance.PanelCopyFlg = true;
			ShowSkillName(PassiveSkillType.PANEL_COPY);
		}
	}

	/// <summary>
	/// The party sent a chain of panels: a chain of CHAIN_SOUL_GET's num panels or more gives
	/// num_01 soul.
	/// </summary>
	public static void OnSelectedPanels(GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int selectedPanelNum)
	{
		if (panelArray == null || selectedPanelNum <= 0 || !FindPartySkill(PassiveSkillType.CHAIN_SOUL_GET))
		{
			return;
		}
		int need = GetNonOverRapPartySkill(PassiveSkillType.CHAIN_SOUL_GET, PassiveSkillParam.PS_Param_num);
		int soul = GetNonOverRapPartySkill(PassiveSkillType.CHAIN_SOUL_GET, PassiveSkillParam.PS_Param_num_01);
		if (need > 0 && selectedPanelNum >= need && soul > 0)
		{
			ShowSkillName(PassiveSkillType.CHAIN_SOUL_GET);
			Party.FluctuationSoul(-soul);
			UICounterFactory.SoulSubCreate(-soul, false);
		}
	}

	/// <summary>
	/// Keeps the longest run of one class in the chain just sent; SLASH_LINK_ATK_UP raises the
	/// party's attack by it (see GetSlashLinkAttackUp).
	/// </summary>
	public static void SetSlashPanelLinkNum(SelectPanel[] selectedPanels, int selectedPanelNum)
	{
		s_SlashPanelLinkNum = 0;
		if (selectedPanels == null)
		{
			return;
		}
		int run = 0;
		GlobalDefines.PANEL_ACTION_CLASS prev = GlobalDefines.PANEL_ACTION_CLASS.All;
		for (int i = 0; i < selectedPanelNum && i < selectedPanels.Length; i++)
		{
			if (selectedPanels[i] == null || selectedPanels[i].PanelData == null)
			{
				continue;
			}
			GlobalDefines.PANEL_ACTION_CLASS cls = selectedPanels[i].PanelData.CharacterClass;
			run = (cls == prev) ? run + 1 : 1;
			prev = cls;
			s_SlashPanelLinkNum = Mathf.Max(s_SlashPanelLinkNum, run);
		}
	}

	/// <summary>
	/// Attack percent SLASH_LINK_ATK_UP adds: num per linked panel beyond num_01.
	/// </summary>
	public static int GetSlashLinkAttackUp()
	{
		if (!FindPartySkill(PassiveSkillType.SLASH_LINK_ATK_UP))
		{
			return 0;
		}
		int per = GetNonOverRapPartySkill(PassiveSkillType.SLASH_LINK_ATK_UP, PassiveSkillParam.PS_Param_num);
		int from = GetNonOverRapPartySkill(PassiveSkillType.SLASH_LINK_ATK_UP, PassiveSkillParam.PS_Param_num_01);
		return per * Mathf.Max(0, s_SlashPanelLinkNum - from);
	}

	/// <summary>
	/// Panels sent while time is stopped, counted by class: each class sent TIME_STOP_SOUL_GET's
	/// num times or more gives num_01 soul.
	/// </summary>
	public static void ExecOnSendPanelsInTimeStop(int[] panelCount)
	{
		if (panelCount == null || !FindPartySkill(PassiveSkillType.TIME_STOP_SOUL_GET))
		{
			return;
		}
		int need = GetNonOverRapPartySkill(PassiveSkillType.TIME_STOP_SOUL_GET, PassiveSkillParam.PS_Param_num);
		int soulPer = GetNonOverRapPartySkill(PassiveSkillType.TIME_STOP_SOUL_GET, PassiveSkillParam.PS_Param_num_01);
		int soul = 0;
		for (int i = 0; i < panelCount.Length; i++)
		{
			if (need > 0 && panelCount[i] >= need)
			{
				soul += soulPer;
			}
		}
		if (soul > 0)
		{
			ShowSkillName(PassiveSkillType.TIME_STOP_SOUL_GET);
			Party.FluctuationSoul(-soul);
			UICounterFactory.SoulSubCreate(-soul, false);
		}
	}

	/// <summary>
	/// Counts the board's panels of the classes asked for; PANEL_COMP_SOUL gives num_03 soul when
	/// one of them holds num_04 panels or more.
	/// </summary>
	public static void CheckPanelCompSkill(SelectPanel[] panels, bool sword, bool lance, bool archer, bool magic)
	{
		if (!FindPartySkill(PassiveSkillType.PANEL_COMP_SOUL))
		{
			return;
		}
		if (IsPanelCompReady(panels, sword, lance, archer, magic))
		{
			int soul = GetNonOverRapPartySkill(PassiveSkillType.PANEL_COMP_SOUL, PassiveSkillParam.PS_Param_num_03);
			if (soul > 0)
			{
				ShowSkillName(PassiveSkillType.PANEL_COMP_SOUL);
				Party.FluctuationSoul(-soul);
				UICounterFactory.SoulSubCreate(-soul, false);
			}
		}
	}

	/// <summary>
	/// Re-reads after the board changed whether PANEL_COMP_SOUL's layout is there, so the party
	/// UI can show it.
	/// </summary>
	public static void CheckPanelCompSkillUpdateUI(SelectPanel[] panels)
	{
		if (!FindPartySkill(PassiveSkillType.PANEL_COMP_SOUL))
		{
			s_PanelCompReady = false;
			return;
		}
		bool ready = IsPanelCompReady(panels, true, true, true, true);
		if (ready != s_PanelCompReady)
		{
			s_PanelCompReady = ready;
			Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
		}
	}

	private static bool IsPanelCompReady(SelectPanel[] panels, bool sword, bool lance, bool archer, bool magic)
	{
		if (panels == null)
		{
			return false;
		}
		int need = GetNonOverRapPartySkill(PassiveSkillType.PANEL_COMP_SOUL, PassiveSkillParam.PS_Param_num_04);
		if (need <= 0)
		{
			return false;
		}
		int[] count = new int[5];
		for (int i = 0; i < panels.Length; i++)
		{
			if (panels[i] == null || panels[i].PanelData == null)
			{
				continue;
			}
			int cls = (int)panels[i].PanelData.CharacterClass;
			if (cls >= 0 && cls < count.Length)
			{
				count[cls]++;
			}
		}
		bool[] check = new bool[] { sword, lance, archer, magic };
		for (int i = 0; i < check.Length; i++)
		{
			if (check[i] && count[i] >= need)
			{
				return true;
			}
		}
		return false;
	}

	// ----- 討伐・宝箱 -----
	/// <summary>
	/// An enemy was defeated: the serial party skills count it; SERIAL_LIFE_UP raises the maximum
	/// life by num and SERIAL_HEAL_UP heals num at once.
	/// </summary>
	public static void OnKillEnemy()
	{
		s_SerialKillCount++;
		int lifeUp = GetNonOverRapPartySkill(PassiveSkillType.SERIAL_LIFE_UP, PassiveSkillParam.PS_Param_num);
		if (lifeUp > 0)
		{
			Party.AddMaxLife(lifeUp);
			Party.HealLifeSkill(lifeUp, false);
		}
		int heal = GetNonOverRapPartySkill(PassiveSkillType.SERIAL_HEAL_UP, PassiveSkillParam.PS_Param_num);
		if (heal > 0)
		{
			Party.HealLifeSkill(heal, true);
		}
	}

	/// <summary>
	/// The party took damage, which breaks the defeat series.
	/// </summary>
	public static void ResetSerialKill()
	{
		s_SerialKillCount = 0;
	}

	/// <summary>
	/// Attack percent the serial and treasure skills add: num per defeat in the series (at most
	/// num_01 defeats counted) and GET_TREASURE_ENHANCE's num per treasure got in the quest.
	/// </summary>
	public static int GetSerialAttackUp()
	{
		int up = 0;
		if (FindPartySkill(PassiveSkillType.SERIAL_KILLER))
		{
			int per = GetNonOverRapPartySkill(PassiveSkillType.SERIAL_KILLER, PassiveSkillParam.PS_Param_num);
			int max = GetNonOverRapPartySkill(PassiveSkillType.SERIAL_KILLER, PassiveSkillParam.PS_Param_num_01);
			int count = (max > 0) ? Mathf.Min(s_SerialKillCount, max) : s_SerialKillCount;
			up += per * count;
		}
		BattleManager battle = BattleManager.GetInstanceIfExists();
		if (battle != null)
		{
			up += GetNonOverRapPartySkill(PassiveSkillType.GET_TREASURE_ENHANCE, PassiveSkillParam.PS_Param_num) * battle.m_BattleChallengeData.m_Data.GetTreasureCount;
		}
		return up;
	}

	// ----- メニュー -----
	/// <summary>
	/// True when a unit of the first num of a party holds the skill that turns life and heal into
	/// attack.
	/// </summary>
	public static bool IsActive_ConvertLifeHeal_to_Atk(List<ClientData.UnitParty> party, int num)
	{
		if (party == null)
		{
			return false;
		}
		int count = Mathf.Min(num, party.Count);
		for (int i = 0; i < count; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.partySkill == null)
			{
				continue;
			}
			if (party[i].unit.partySkill.type == (int)PassiveSkillType.CONVERT_LIFEHEAL_TO_ATK)
			{
				return true;
			}
		}
		return false;
	}
}
