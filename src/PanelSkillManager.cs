/*
 * Turns the party's panel skills into battle effects. InitSkillTable folds each member's skill
 * master row into m_SkillTable and merges members whose skills match, and ResetOnChangeParty and
 * RestorePanelSkill carry each entry's save data across a party change or a game restore. When
 * special panels are used, ExecPanelSkill sets m_ExecTable to each entry whose phase matches and
 * calls ExecSkill, which dispatches on the type. The effects either act at once or add to shared
 * fields such as m_HealPoint, m_SoulPoint and m_EnemyDamage. Later calls (ExecHealLife,
 * ExecSoulGet, ExecEnemyDamage and the ProgressBeforeCutin methods) apply those sums. Timed buffs
 * count down in ProgressTurn and are cleared by InitTurnSkill, InitParam and ProgressBattleEnds.
 */
using UnityEngine;
using CommunicationRTD;

/// <summary>
/// There is one shared instance, reached through Singleton&lt;PanelSkillManager&gt;.Instance. Most
/// of its fields are mutable state that the Exec, Progress and Restore methods pass between each
/// other, so the order of calls matters as much as any single method.
/// </summary>
public sealed class PanelSkillManager : Singleton<PanelSkillManager>
{
	// 効果処理パネル回数
	// パネルスキル効果回数
	public int m_PanelUseNum;
	/// <summary>
	/// Total panel count passed to ExecPanelSkill. Only the SPPANEL_USE attack-up and life-recover
	/// skills multiply by it instead of m_PanelUseNum.
	/// </summary>
	public int m_AllPanelUseNum;
	/// <summary>
	/// Entry being executed. ExecPanelSkill assigns it before each ExecSkill call, and every effect
	/// method reads its fields from here, so ExecSkill depends on it being set first.
	/// </summary>
	public PanelSkillManager.PanelSkillTable m_ExecTable;
	// パネル効果処理タイプ


	public enum SkillPhase
	{
		/// <summary>
		/// MOVE and BATTLE are compared with PanelSkillTable.phase, and an entry whose phase is 3
		/// (ALL) runs in either phase.
		/// </summary>
		MOVE = 1,
		BATTLE,
		ALL
	}

	public enum SkillType
	{
		/// <summary>
		/// These values match the raw integers in PanelSkillTable.type. The literal type numbers
		/// tested elsewhere in this class (24, 25, 27, 28, 30 to 32, 37, 40) are members of this
		/// list counted from 1.
		/// </summary>
		LIFERECOVER_CALC = 1,
		LIFERECOVER_FIX,
		SOULGET,
		CHASE_ATTACK,
		ENEMY_DEFENCE_DOWN,
		ENEMY_DAMAGE,
		LIFE_AND_SOUL,
		ATTACK_UP,
		GRAVITY,
		SHUFFLE,
		ATTRIBUTE_ADD,
		SOULGET_2,
		CURSE,
		ARCANE,
		LIMIT_ENHANCE,
		LIMIT_SUPERATTACK,
		MOVESOUL_OR_BATTLELIFE,
		BATTLE_EVASION,
		LIMIT_LIFERECOVER_FIX,
		LIFE_UP_LIMIT,
		RANDOM_EFFECT,
		ENEMY_DAMAGE_AND_DEFENCE_DOWN,
		HEAL_CANON,
		DEFENCE_PREPARATIONS,
		LIMIT_ATTACKUP_COLOR,
		IGNORE_DEFENCE,
		UNLIMITED_WEAPON,
		DAMAGE_AND_UNLIMITED,
		ONE_SOULGET_TWO_LIFEFULLHEAL,
		PANEL_CHANGE_RANDOM,
		PANEL_CHANGE_UPPER,
		PANEL_CHANGE_LOWER,
		LIMIT_LIFE_GUARD,
		SPPANEL_USE_ATTACK_UP,
		SPPANEL_USE_LIFERECOVER_FIX,
		SPPANEL_USE_ENEMY_DAMAGE,
		LIMIT_ENEMY_DAMAGE,
		PARTY_ATTACK_MAGNIFICATION,
		LIMIT_PARTY_CHANGE_ATTRIBUTE,
		LIMIT_CLASS_ENHANCE,
		ENEMY_TURN_DELAY,
		ENEMY_LIFE_CUT,
	}

	// 効果切り替え
	public PanelSkillManager.SkillPhase m_PanelUsePhase = PanelSkillManager.SkillPhase.ALL;
	/// <summary>
	/// Raised by the CHASE_ATTACK skill for other code to read.
	/// </summary>
	public bool m_ChaseFlag;
	/// <summary>
	/// Raised by every effect that adds to m_EnemyDamage. ExecEnemyDamage acts only while it is set
	/// and lowers it before dealing the damage.
	/// </summary>
	public bool m_DamageFlag;
	/// <summary>
	/// Life to heal, summed over all entries in one exec and applied once by ExecHealLife.
	/// ResetBeforeExec zeroes it at the start of each exec.
	/// </summary>
	public int m_HealPoint;
	/// <summary>
	/// Soul amount, summed the same way and applied by ExecSoulGet.
	/// </summary>
	public int m_SoulPoint;
	/// <summary>
	/// Pending damage summed across effects. Unlike heal and soul, it is not zeroed by
	/// ResetBeforeExec; ExecEnemyDamage or ExecOnPartyTurnEnd clears it.
	/// </summary>
	public int m_EnemyDamage;
	/// <summary>
	/// Attack bonus summed from ATTACK_UP runs and rebuilt on restore as num times UsePanel.
	/// InitParam is the only place here that zeroes it.
	/// </summary>
	public int m_AttackUp;
	/// <summary>
	/// Set by ARCANE. ResetBeforeExec leaves this flag and m_BloodDrainNum alone while
	/// BattleManager's time stop is active, so blood drain set earlier persists through execs made
	/// during time stop.
	/// </summary>
	public bool m_BloodDrain;
	public int m_BloodDrainNum;
	/// <summary>
	/// Limit buffs: Num holds the effect value and Turn the countdown. ProgressTurn lowers Turn and
	/// ends the buff once Turn drops below zero, so a Turn of 2 is removed on the third counted
	/// turn (2, 1, 0, -1).
	/// </summary>
	public int m_LimitEnhanceTurn;
	public int m_LimitEnhanceNum;
	public int m_LimitSuperAttackTurn;
	public int m_LimitSuperAttackNum;
	public int m_LimitLifeRecoverFixTurn;
	public int m_LimitLifeRecoverFixNum;
	/// <summary>
	/// Class to convert panels to, queued by DAMAGE_AND_UNLIMITED. All means nothing is queued.
	/// </summary>
	public GlobalDefines.PANEL_ACTION_CLASS m_ChangePanel_DamageAndUnlimited = GlobalDefines.PANEL_ACTION_CLASS.All;
	/// <summary>
	/// Attack multiplier stacked by AddAttackMagOnce during one party turn and zeroed in
	/// ExecOnPartyTurnEnd.
	/// </summary>
	private int m_AttackMagOnce;
	/// <summary>
	/// Keeps IGNORE_DEFENCE from adding its multiplier more than once in a party turn.
	/// </summary>
	private bool m_IgnoreDefenceOnce;
	/// <summary>
	/// Start request set by UnlimitedWeapon and consumed by UnlimitedWeapon_Start. The running flag
	/// stays true until UnlimitedWeapon_End and blocks a second start in the meantime.
	/// </summary>
	public bool m_StartUnlimitedWpn;
	private bool m_IsRunningUnlimitedWpn;
	/// <summary>
	/// Damage per qualifying chain, minimum chain length and time-stop length, copied from num_02,
	/// num_01 and num.
	/// </summary>
	public int m_UnlimitedWpnDamage;
	public int m_UnlimitedWpnChainNum;
	public int m_UnlimitedWpnStopTime;
	/// <summary>
	/// Pending panel conversions queued by the PANEL_CHANGE skills and applied by
	/// ProgressBeforeCutin_PanelChange. All marks an empty slot.
	/// </summary>
	private GlobalDefines.PANEL_ACTION_CLASS m_PanelChangeRandom = GlobalDefines.PANEL_ACTION_CLASS.All;
	private int m_PanelChangeRandom_Num = 0;
	private GlobalDefines.PANEL_ACTION_CLASS m_PanelChangeUpper = GlobalDefines.PANEL_ACTION_CLASS.All;
	private GlobalDefines.PANEL_ACTION_CLASS m_PanelChangeLower = GlobalDefines.PANEL_ACTION_CLASS.All;
	/// <summary>
	/// LIMIT_LIFE_GUARD countdown, the skill name shown in its start and end messages, and whether
	/// the guard is active.
	/// </summary>
	public int m_LimitLifeGuardTurn;
	public string m_LimitLifeGuardName = "";
	public bool m_LimitLifeGuardFlag;
	/// <summary>
	/// Largest value of num times total panels from SPPANEL_USE_ATTACK_UP since the last reset.
	/// ProgressPlayerAttackEnd and InitTurnSkill clear it.
	/// </summary>
	public int m_SPPanelUseAttackUp;
	/// <summary>
	/// Last DEFENCE_PREPARATIONS buff. GetDefencePreparationsNum falls back to it only when no
	/// entry of that type exists.
	/// </summary>
	public int m_DefencePreparationsVal;

	// 受け取り情報--
	public PanelSkillManager.PanelSkillTable[] m_SkillTable = new PanelSkillManager.PanelSkillTable[GlobalDefines.PartyMemberMax];
	// 受け取り情報--


	public struct PanelSkillSaveData
	{
		/// <summary>
		/// Per-entry save data. UsePanel sums panels over the quest, and UsePanelBattle sums them
		/// only for the current battle (ProgressBattleEnds clears it). Turn counts ProgressTurn
		/// calls since the entry last fired. Buff holds per-type state such as an attribute index,
		/// a class index, a hit count or an active mark.
		/// </summary>
		public int UsePanel;
		public int UsePanelBattle;
		public int Turn;
		public int Buff;
	}

	/// <summary>
	/// Merged view of one or more members' master rows. Type, attribute, style and phase come from
	/// the first member, and CalcPanelSkillTable combines the num fields as more members join.
	/// </summary>
	public class PanelSkillTable
	{
		public int nameCheck;
		public int type;
		public int attribute;
		public int style;
		public int num;
		public int num_01;
		public int num_02;
		public int num_03;
		public string name = "";
		/// <summary>
		/// Compared with SkillPhase; 3 lets the entry run in both phases.
		/// </summary>
		public int phase;
		public PanelSkillManager.PanelSkillSaveData SaveTable;
		
		/// <summary>
		/// Struct assignment copies all four save fields, so later changes to dst leave src
		/// untouched.
		/// </summary>
		public static void CopySaveTable(ref PanelSkillManager.PanelSkillSaveData src, ref PanelSkillManager.PanelSkillSaveData dst)
		{
			dst = src;
		}

	}
	/// <summary>
	/// Value and remaining turns of one timed buff slot.
	/// </summary>
	private struct TurnValue
	{
		public int value;
		public int turn;
	}
	/// <summary>
	/// Timed attack bonus per attribute, indexed by the byte value of the client attribute, with
	/// five slots.
	/// </summary>
	private PanelSkillManager.TurnValue[] m_LimitAttackColor = new PanelSkillManager.TurnValue[5];

	// クラス効果タイプ
	private PanelSkillManager.TurnValue[] m_LimitClassEnhance = new PanelSkillManager.TurnValue[4];


	/// <summary>
	/// Maps style 1 to 4 onto Sword, Lance, Archer and Magic, and any other value, 0 included, onto
	/// Heal. It never returns All, so a PANEL_CHANGE start always queues a change.
	/// </summary>
	public GlobalDefines.PANEL_ACTION_CLASS GetPanelStyle(PanelSkillManager.PanelSkillTable panelSkillTable)
	{
		GlobalDefines.PANEL_ACTION_CLASS result = GlobalDefines.PANEL_ACTION_CLASS.Heal;
		int style = panelSkillTable.style;
		if (style != 1)
		{
			if (style != 2)
			{
				if (style != 3)
				{
					if (style == 4)
					{
						result = GlobalDefines.PANEL_ACTION_CLASS.Magic;
					}
				}
				else
				{
					result = GlobalDefines.PANEL_ACTION_CLASS.Archer;
				}
			}
			else
			{
				result = GlobalDefines.PANEL_ACTION_CLASS.Lance;
			}
		}
		else
		{
			result = GlobalDefines.PANEL_ACTION_CLASS.Sword;
		}
		return result;
	}

	/// <summary>
	/// Clears the per-exec counters and sums before each ExecPanelSkill. Enemy damage, the attack
	/// bonus and the limit buffs are not touched here.
	/// </summary>
	private void ResetBeforeExec()
	{
		this.m_PanelUseNum = 0;
		this.m_AllPanelUseNum = 0;
		this.m_PanelUsePhase = PanelSkillManager.SkillPhase.ALL;
		this.m_HealPoint = 0;
		this.m_SoulPoint = 0;
		if (!Singleton<BattleManager>.Instance.TimeStopFlg)
		{
			this.m_BloodDrain = false;
			this.m_BloodDrainNum = 0;
		}
	}

	/// <summary>
	/// Counts party units whose skill master exists with a nonzero id. The count feeds
	/// GetSpPanelSkillUnit and so decides whether SP panels can appear.
	/// </summary>
	private void CountPanelSkillUnitNum()
	{
		this.m_PanelSkillUnitNum = 0;
		for (int i = 0; i < Party.GetUnitNum(); i++)
		{
			Character unit = Party.GetUnit(i);
			if (unit != null && unit.CharaData.m_PanelSkillMaster != null && unit.CharaData.m_PanelSkillMaster.id != 0)
			{
				this.m_PanelSkillUnitNum++;
			}
		}
	}

	/// <summary>
	/// Prepares for a quest: reads the quest's SP panel rate, zeroes the summed values and clears
	/// both timed buff arrays without showing end messages. Save tables and the Limit Num and Turn
	/// fields are left as they are.
	/// </summary>
	public void InitParam()
	{
		this.CountPanelSkillUnitNum();
		// Read once per quest; IsAvailableSpPanel and GetSpPanelFlag use this stored value.
		this.m_QuestSpPanelRate = ClientData.GetQuestMaster(ClientData.m_SelectedQuest.id).panel_sp;
		this.m_PanelUseNum = 0;
		this.m_AllPanelUseNum = 0;
		this.m_PanelUsePhase = PanelSkillManager.SkillPhase.ALL;
		this.m_HealPoint = 0;
		this.m_SoulPoint = 0;
		this.m_EnemyDamage = 0;
		this.m_AttackUp = 0;
		this.LimitAttackUpColor_End(false);
		this.LimitClassEnhance_End(false);
		this.m_DefencePreparationsVal = 0;
	}

	/// <summary>
	/// Rebuilds the table for a new party and carries save data over by skill type. Each old
	/// entry's SaveTable is copied into the first new entry with the same type, and old types with
	/// no match are dropped.
	/// </summary>
	public void ResetOnChangeParty()
	{
		this.CountPanelSkillUnitNum();
		// The old array is set aside because InitSkillTable writes into a freshly allocated one.
		PanelSkillManager.PanelSkillTable[] oldSkillTable = this.m_SkillTable;
		this.m_SkillTable = new PanelSkillManager.PanelSkillTable[GlobalDefines.PartyMemberMax];
		this.InitSkillTable();
		int oldCount = oldSkillTable.Length;
		int newCount = this.m_SkillTable.Length;
		for (int i = 0; i < oldCount; i++)
		{
			PanelSkillManager.PanelSkillTable oldEntry = oldSkillTable[i];
			if (oldEntry != null)
			{
				for (int j = 0; j < newCount; j++)
				{
					PanelSkillManager.PanelSkillTable newEntry = this.m_SkillTable[j];
					if (newEntry != null)
					{
						if (newEntry.type == oldEntry.type)
						{
							// Only the first new entry with this type receives the data; the break
							// moves on to the next old entry.
							PanelSkillManager.PanelSkillTable.CopySaveTable(ref oldEntry.SaveTable, ref newEntry.SaveTable);
							oldEntry = null;
							break;
						}
					}
				}
				if (oldEntry == null)
				{
					oldSkillTable[i] = null;
				}
			}
		}
	}


	/// <summary>
	/// Clears the panel counts and turn count of every entry but keeps Buff, so timed states stored
	/// there survive.
	/// </summary>
	public void InitSaveTable()
	{
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				this.m_SkillTable[i].SaveTable.UsePanel = 0;
				this.m_SkillTable[i].SaveTable.UsePanelBattle = 0;
				this.m_SkillTable[i].SaveTable.Turn = 0;
			}
		}
	}

	public int GetAttackMagOnce()
	{
		return this.m_AttackMagOnce;
	}

	public void AddAttackMagOnce(int mag)
	{
		this.m_AttackMagOnce += mag;
	}

	public bool ignoreDefenceOnce
	{
		get
		{
			return this.m_IgnoreDefenceOnce;
		}
	}

	/// <summary>
	/// Builds the skill table from the current party. Members whose skills can merge (see
	/// IsPanelSkillCalc) share one entry, and filledCount counts the filled slots. It expects a
	/// freshly allocated m_SkillTable, and the party must not have more units than PartyMemberMax,
	/// because every unmerged unit takes its own slot.
	/// </summary>
	public void InitSkillTable()
	{
		int filledCount = 0;
		int unitNum = Party.GetUnitNum();
		for (int i = 0; i < unitNum; i++)
		{
			CharacterData characterData = Party.GetCharacterData(i);
			if (characterData == null)
			{
				continue;
			}
			MasterDataRTD.PanelSkillMaster skillMaster = characterData.m_PanelSkillMaster;
			if (skillMaster == null)
			{
				continue;
			}
			PanelSkillManager.PanelSkillTable panelSkillTable = null;
			// Only slots below filledCount are searched, so a member joins the first earlier entry
			// that IsPanelSkillCalc accepts.
			for (int j = 0; j < filledCount; j++)
			{
				PanelSkillManager.PanelSkillTable existingEntry = this.m_SkillTable[j];
				if (existingEntry != null)
				{
					if (this.IsPanelSkillCalc(ref existingEntry, ref skillMaster))
					{
						panelSkillTable = existingEntry;
						// Merging changes the existing entry in place; its type, attribute, style
						// and phase stay those of the first member.
						this.CalcPanelSkillTable(ref panelSkillTable, ref skillMaster);
						break;
					}
				}
			}
			if (panelSkillTable == null)
			{
				// With no merge partner, the entry starts as an exact copy of this member's master
				// row, with empty save data.
				panelSkillTable = new PanelSkillManager.PanelSkillTable();
				panelSkillTable.type = skillMaster.type;
				panelSkillTable.attribute = skillMaster.attribute;
				panelSkillTable.style = skillMaster.style;
				panelSkillTable.phase = skillMaster.phase;
				panelSkillTable.num = skillMaster.num;
				panelSkillTable.num_01 = skillMaster.num_01;
				panelSkillTable.num_02 = skillMaster.num_02;
				panelSkillTable.num_03 = skillMaster.num_03;
				panelSkillTable.name = skillMaster.name;
				panelSkillTable.nameCheck = 0;
				this.m_SkillTable[filledCount] = panelSkillTable;
				filledCount++;
			}
		}
	}

	/// <summary>
	/// Same type is required. LIMIT_ATTACKUP_COLOR (25) also needs the same attribute, and
	/// LIMIT_CLASS_ENHANCE (40) the same style. LIMIT_ENEMY_DAMAGE (37) never merges, so each such
	/// member keeps its own entry and hits separately in LimitEnemyDamage_Exec.
	/// </summary>
	private bool IsPanelSkillCalc(ref PanelSkillManager.PanelSkillTable panelSkillTable, ref MasterDataRTD.PanelSkillMaster panelSkillMaster)
	{
		bool sameType = panelSkillTable.type == panelSkillMaster.type;
		if (sameType && panelSkillTable.type == 25)
		{
			if (panelSkillTable.attribute != panelSkillMaster.attribute)
			{
				return false;
			}
		}
		if (sameType && panelSkillTable.type == 37)
		{
			return false;
		}
		if (sameType && panelSkillTable.type == 40)
		{
			if (panelSkillTable.style != panelSkillMaster.style)
			{
				return false;
			}
		}
		return sameType;
	}

	/// <summary>
	/// The name is settled first, against the values before the merge. Type 25 adds the bonus and
	/// keeps the longer duration, and type 28 adds damage. Type 27 keeps the longer time stop, the
	/// shorter chain requirement and the summed chain damage. Types 30 to 32 keep the first
	/// member's values, and type 40 keeps the larger value and duration.
	/// </summary>
	private void CalcPanelSkillTable(ref PanelSkillManager.PanelSkillTable panelSkillTable, ref MasterDataRTD.PanelSkillMaster panelSkillMaster)
	{
		bool typeHandled = false;
		this.CalcPanelSkillTableName(ref panelSkillTable, ref panelSkillMaster);
		if (panelSkillTable.type == 25)
		{
			typeHandled = true;
			panelSkillTable.num += panelSkillMaster.num;
			panelSkillTable.num_01 = Mathf.Max(panelSkillTable.num_01, panelSkillMaster.num_01);
			panelSkillTable.num_02 = 0;
			panelSkillTable.num_03 = 0;
		}
		else if (panelSkillTable.type == 28)
		{
			typeHandled = true;
			panelSkillTable.num += panelSkillMaster.num;
			panelSkillTable.num_01 = 0;
			panelSkillTable.num_02 = 0;
			panelSkillTable.num_03 = 0;
		}
		else if (panelSkillTable.type == 27)
		{
			typeHandled = true;
			panelSkillTable.num = Mathf.Max(panelSkillTable.num, panelSkillMaster.num);
			panelSkillTable.num_01 = Mathf.Min(panelSkillTable.num_01, panelSkillMaster.num_01);
			panelSkillTable.num_02 += panelSkillMaster.num_02;
			panelSkillTable.num_03 = 0;
		}
		else if (panelSkillTable.type == 30 || panelSkillTable.type == 31 || panelSkillTable.type == 32)
		{
			typeHandled = true;
		}
		else if (panelSkillTable.type == 40)
		{
			typeHandled = true;
			panelSkillTable.num = Mathf.Max(panelSkillTable.num, panelSkillMaster.num);
			panelSkillTable.num_01 = Mathf.Max(panelSkillTable.num_01, panelSkillMaster.num_01);
			panelSkillTable.num_02 = 0;
			panelSkillTable.num_03 = 0;
		}
		else
		{
			typeHandled = false;
		}
		if (!typeHandled)
		{
			// Every other type sums all four fields when the member's duplication is 1 and
			// otherwise takes the larger of each. For example, two members with num 10 and 15 give
			// 25 in the first case and 15 in the second.
			if (panelSkillMaster.duplication == 1)
			{
				panelSkillTable.num += panelSkillMaster.num;
				panelSkillTable.num_01 += panelSkillMaster.num_01;
				panelSkillTable.num_02 += panelSkillMaster.num_02;
				panelSkillTable.num_03 += panelSkillMaster.num_03;
			}
			else
			{
				panelSkillTable.num = Mathf.Max(panelSkillTable.num, panelSkillMaster.num);
				panelSkillTable.num_01 = Mathf.Max(panelSkillTable.num_01, panelSkillMaster.num_01);
				panelSkillTable.num_02 = Mathf.Max(panelSkillTable.num_02, panelSkillMaster.num_02);
				panelSkillTable.num_03 = Mathf.Max(panelSkillTable.num_03, panelSkillMaster.num_03);
			}
		}
	}

	/// <summary>
	/// Adopts the member's name when its values are larger in more fields than they are smaller.
	/// Each field's difference is reduced to -1, 0 or 1 and summed, and a negative sum means the
	/// member wins. Example: entry num 10 and num_01 5 against member num 20 and num_01 3 give -1 +
	/// 1 = 0, so the entry keeps its name. A member with num 20 and num_01 5 gives -1 and takes
	/// over.
	/// </summary>
	private void CalcPanelSkillTableName(ref PanelSkillManager.PanelSkillTable panelSkillTable, ref MasterDataRTD.PanelSkillMaster panelSkillMaster)
	{
		int numSign = panelSkillTable.num - panelSkillMaster.num;
		int num01Sign = panelSkillTable.num_01 - panelSkillMaster.num_01;
		int num02Sign = panelSkillTable.num_02 - panelSkillMaster.num_02;
		int num03Sign = panelSkillTable.num_03 - panelSkillMaster.num_03;
		if (numSign > 0)
		{
			numSign = 1;
		}
		else if (numSign < 0)
		{
			numSign = -1;
		}
		if (num01Sign > 0)
		{
			num01Sign = 1;
		}
		else if (num01Sign < 0)
		{
			num01Sign = -1;
		}
		if (num02Sign > 0)
		{
			num02Sign = 1;
		}
		else if (num02Sign < 0)
		{
			num02Sign = -1;
		}
		if (num03Sign > 0)
		{
			num03Sign = 1;
		}
		else if (num03Sign < 0)
		{
			num03Sign = -1;
		}
		if (numSign + num01Sign + num02Sign + num03Sign < 0)
		{
			panelSkillTable.name = panelSkillMaster.name;
		}
	}

	/// <summary>
	/// Number of units that can bring SP panels. In multiplayer it is raised to at least 1, so SP
	/// panels stay possible even with no skill holder.
	/// </summary>
	public int GetSpPanelSkillUnit()
	{
		int unitCount = this.m_PanelSkillUnitNum;
		if (Singleton<ResidentManager>.Instance.isMultiplay)
		{
			if (unitCount <= 0)
			{
				unitCount = 1;
			}
		}
		return unitCount;
	}

	/// <summary>
	/// True when some unit can attack the class of any selected panel. The delegate writes to the
	/// captured ret, and its break leaves only the panel loop. Remaining units are still visited
	/// but cannot set ret back to false.
	/// </summary>
	public bool IsExistAttackableUnit()
	{
		bool ret = false;

		Party.ForEachUnit(delegate(Character unit)
		{
			int selectedPanelNum = Singleton<SelectPanelManager>.Instance.selectedPanelNum;
			for (int i = 0; i < selectedPanelNum; i++)
			{
				Panel selectedPanel = Singleton<SelectPanelManager>.Instance.GetSelectedPanel(i);
				if (selectedPanel != null)
				{
					if (unit.CharaData.IsCanAttackClass(selectedPanel.CharacterClass, true))
					{
						ret = true;
						break;
					}
				}
				if (ret)
				{
					break;
				}
			}
		});

		return ret;
	}

	/// <summary>
	/// Rolls whether to produce an SP panel. The quest rate plus the party's SP_PANEL_UP passive is
	/// divided by one more than GetSpPanelCount, then compared with a roll of 0 to 99. Example:
	/// rate 30, passive 10 and one SP panel give 40 / 2 = 20, so rolls 0 to 19 succeed.
	/// </summary>
	public bool GetSpPanelFlag()
	{
		if (!this.IsAvailableSpPanel())
		{
			return false;
		}
		int rate = this.m_QuestSpPanelRate;
		if (rate > 0)
		{
			rate += PassiveSkillManager.GetNonOverRapPartySkill(PassiveSkillManager.PassiveSkillType.SP_PANEL_UP, PassiveSkillManager.PassiveSkillParam.PS_Param_num);
		}
		int chance = rate / (Singleton<SelectPanelManager>.Instance.GetSpPanelCount() + 1);
		return chance > UnityEngine.Random.Range(0, 100);
	}
	/// <summary>
	/// SP panels need a skill holder (or multiplayer), no active time stop, a non-tutorial quest
	/// and a positive quest rate. Failing any check returns false.
	/// </summary>
	public bool IsAvailableSpPanel()
	{
		bool hasSpPanelUnit = 0 < this.GetSpPanelSkillUnit();
		if (!hasSpPanelUnit)
		{
			return false;
		}
		if (Singleton<BattleManager>.Instance.TimeStopFlg)
		{
			return false;
		}
		if (ClientData.IsTutorialQuest())
		{
			return false;
		}
		if (this.m_QuestSpPanelRate <= 0)
		{
			return false;
		}
		return true;
	}






	/// <summary>
	/// Runs every entry whose phase is 3 or equal to phase. An entry whose effect reports success
	/// gets Turn reset to 0 and its panel counts raised, which drives later countdowns and
	/// restores. With sppanel_num 0, only the reset happens and no skill fires.
	/// </summary>
	public void ExecPanelSkill(PanelSkillManager.SkillPhase phase, int sppanel_num, int totalpanel_num)
	{
		this.ResetBeforeExec();
		if (sppanel_num == 0)
		{
			return;
		}
		this.m_PanelUseNum = sppanel_num;
		this.m_AllPanelUseNum = totalpanel_num;
		this.m_PanelUsePhase = phase;
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				// The cast lets the phase stored as an int compare with the enum.
				if (this.m_SkillTable[i].phase == 3 || (PanelSkillManager.SkillPhase)this.m_SkillTable[i].phase == phase)
				{
					this.m_ExecTable = this.m_SkillTable[i];
					if (this.ExecSkill((PanelSkillManager.SkillType)this.m_SkillTable[i].type))
					{
						// Restarting Turn at 0 is what the Restore methods subtract from when they
						// compute the remaining duration.
						this.m_SkillTable[i].SaveTable.Turn = 0;
						this.m_SkillTable[i].SaveTable.UsePanel += this.m_PanelUseNum;
						if (phase == PanelSkillManager.SkillPhase.BATTLE)
						{
							this.m_SkillTable[i].SaveTable.UsePanelBattle += this.m_PanelUseNum;
						}
					}
				}
			}
		}
		// Heal and soul are applied once after the loop, so several sources produce one message
		// each. Enemy damage is left for ExecEnemyDamage.
		this.ExecHealLife();
		this.ExecSoulGet();
		Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
		Singleton<UIStatusManager>.Instance.CheckEnemyUI = true;
	}

	/// <summary>
	/// Same per-entry step as the loop in the public overload, for a single table; a null table
	/// does nothing.
	/// </summary>
	private void ExecPanelSkill(PanelSkillManager.SkillPhase phase, PanelSkillManager.PanelSkillTable table)
	{
		if (table == null)
		{
			return;
		}
		if (table.phase == 3 || (PanelSkillManager.SkillPhase)table.phase == phase)
		{
			this.m_ExecTable = table;
			if (this.ExecSkill((PanelSkillManager.SkillType)table.type))
			{
				table.SaveTable.Turn = 0;
				table.SaveTable.UsePanel += this.m_PanelUseNum;
				if (phase == PanelSkillManager.SkillPhase.BATTLE)
				{
					table.SaveTable.UsePanelBattle += this.m_PanelUseNum;
				}
			}
		}
	}

	/// <summary>
	/// Applies the summed heal to the party; a sum of zero or less shows nothing.
	/// </summary>
	public void ExecHealLife()
	{
		if (this.m_HealPoint > 0)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIFE_RECOVER, string.Empty, false);
			Party.HealLifeSkill(this.m_HealPoint, true);
		}
	}

	/// <summary>
	/// Passes the summed soul to Party.FluctuationSoul and to the counter UI as a negative amount.
	/// </summary>
	public void ExecSoulGet()
	{
		if (this.m_SoulPoint > 0)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SOUL_GET, string.Empty, false);
			Party.FluctuationSoul(-this.m_SoulPoint);
			UICounterFactory.SoulSubCreate(-this.m_SoulPoint, false);
		}
	}

	/// <summary>
	/// Returns whether the effect took hold, and a value outside the listed types returns false.
	/// ExecPanelSkill counts only a true result as a use.
	/// </summary>
	public bool ExecSkill(PanelSkillManager.SkillType type)
	{
		bool result = false;
		switch (type)
		{
		case PanelSkillManager.SkillType.LIFERECOVER_CALC:
			result = this.LifeRecover_Calc();
			break;
		case PanelSkillManager.SkillType.LIFERECOVER_FIX:
			result = this.LifeRecover_Fix();
			break;
		case PanelSkillManager.SkillType.SOULGET:
			result = this.SoulGet();
			break;
		case PanelSkillManager.SkillType.CHASE_ATTACK:
			result = this.ChaseAttack();
			break;
		case PanelSkillManager.SkillType.ENEMY_DEFENCE_DOWN:
			result = this.EnemyDefenceDown();
			break;
		case PanelSkillManager.SkillType.ENEMY_DAMAGE:
			result = this.EnemyDamage();
			break;
		case PanelSkillManager.SkillType.LIFE_AND_SOUL:
			result = this.LifeAndSoul();
			break;
		case PanelSkillManager.SkillType.ATTACK_UP:
			result = this.AttackUp();
			break;
		case PanelSkillManager.SkillType.GRAVITY:
			result = this.Gravity();
			break;
		case PanelSkillManager.SkillType.SHUFFLE:
			result = this.Shuffle();
			break;
		case PanelSkillManager.SkillType.ATTRIBUTE_ADD:
			result = this.AttributeAdd();
			break;
		case PanelSkillManager.SkillType.SOULGET_2:
			result = this.SoulGet2();
			break;
		case PanelSkillManager.SkillType.CURSE:
			result = this.Curse();
			break;
		case PanelSkillManager.SkillType.ARCANE:
			result = this.Arcane();
			break;
		case PanelSkillManager.SkillType.LIMIT_ENHANCE:
			result = this.LimitEnhance();
			break;
		case PanelSkillManager.SkillType.LIMIT_SUPERATTACK:
			result = this.LimitSuperAttack();
			break;
		case PanelSkillManager.SkillType.MOVESOUL_OR_BATTLELIFE:
			result = this.MoveSoulOrBattleLife();
			break;
		case PanelSkillManager.SkillType.BATTLE_EVASION:
			result = this.BattleEvasion();
			break;
		case PanelSkillManager.SkillType.LIMIT_LIFERECOVER_FIX:
			result = this.LimitLifeRecoverFix();
			break;
		case PanelSkillManager.SkillType.LIFE_UP_LIMIT:
			result = this.LifeUpLimit();
			break;
		case PanelSkillManager.SkillType.RANDOM_EFFECT:
			result = this.RandomEffect();
			break;
		case PanelSkillManager.SkillType.ENEMY_DAMAGE_AND_DEFENCE_DOWN:
			result = this.EnemyDamageAndDefenceDown();
			break;
		case PanelSkillManager.SkillType.HEAL_CANON:
			result = this.HealCanon();
			break;
		case PanelSkillManager.SkillType.DEFENCE_PREPARATIONS:
			result = this.DefencePreparations();
			break;
		case PanelSkillManager.SkillType.LIMIT_ATTACKUP_COLOR:
			result = this.LimitAttackUpColor_Start();
			break;
		case PanelSkillManager.SkillType.IGNORE_DEFENCE:
			result = this.IgnoreDefence();
			break;
		case PanelSkillManager.SkillType.UNLIMITED_WEAPON:
			result = this.UnlimitedWeapon();
			break;
		case PanelSkillManager.SkillType.DAMAGE_AND_UNLIMITED:
			result = this.DamageAndUnlimited();
			break;
		case PanelSkillManager.SkillType.ONE_SOULGET_TWO_LIFEFULLHEAL:
			result = this.OneSoulGetTwoLifeFullheal();
			break;
		case PanelSkillManager.SkillType.PANEL_CHANGE_RANDOM:
			result = this.PanelChangeRandom_Start();
			break;
		case PanelSkillManager.SkillType.PANEL_CHANGE_UPPER:
			result = this.PanelChangeUpper_Start();
			break;
		case PanelSkillManager.SkillType.PANEL_CHANGE_LOWER:
			result = this.PanelChangeLower_Start();
			break;
		case PanelSkillManager.SkillType.LIMIT_LIFE_GUARD:
			result = this.LimitLifeGuard();
			break;
		case PanelSkillManager.SkillType.SPPANEL_USE_ATTACK_UP:
			result = this.SPPanelUseAttackUp();
			break;
		case PanelSkillManager.SkillType.SPPANEL_USE_LIFERECOVER_FIX:
			result = this.SPPanelUseLifeRecoverFix();
			break;
		case PanelSkillManager.SkillType.SPPANEL_USE_ENEMY_DAMAGE:
			result = this.SPPanelUseEnemyDamage();
			break;
		case PanelSkillManager.SkillType.LIMIT_ENEMY_DAMAGE:
			result = this.LimitEnemyDamage();
			break;
		case PanelSkillManager.SkillType.PARTY_ATTACK_MAGNIFICATION:
			result = this.PartyAttackMagnification();
			break;
		case PanelSkillManager.SkillType.LIMIT_PARTY_CHANGE_ATTRIBUTE:
			result = this.LimitPartyChangeAttribute_Exec();
			break;
		case PanelSkillManager.SkillType.LIMIT_CLASS_ENHANCE:
			result = this.LimitClassEnhance_Exec();
			break;
		case PanelSkillManager.SkillType.ENEMY_TURN_DELAY:
			result = this.EnemyTurnDelay();
			break;
		case PanelSkillManager.SkillType.ENEMY_LIFE_CUT:
			result = this.EnemyLifeCut();
			break;
		}
		return result;
	}

	/// <summary>
	/// Runs at the end of the party turn and clears the one-turn values: the stacked multiplier,
	/// the ignore-defence mark, the party attack magnification and any undelivered enemy damage.
	/// </summary>
	public void ExecOnPartyTurnEnd()
	{
		this.m_AttackMagOnce = 0;
		this.m_IgnoreDefenceOnce = false;
		this.m_IsExecPartyAttackMag = false;
		this.m_EnemyDamage = 0;
	}

	public void ExecOnSendPanelsInTimeStop(int[] panelCount)
	{
		UnlimitedWeapon_ProgressSendPanelsInTimeStop(panelCount);
	}

	/// <summary>
	/// Heals num percent of the party's total heal power per panel. The percentage is truncated
	/// before the panel multiply: heal power 250, num 20 and 3 panels give 50 × 3 = 150.
	/// </summary>
	public bool LifeRecover_Calc()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		this.m_HealPoint += (int)((float)(Party.GetTotalHealPower(0) * this.m_ExecTable.num) * 0.01f) * this.m_PanelUseNum;
		return true;
	}
	/// <summary>
	/// Adds a flat num of life per panel to the exec's heal sum.
	/// </summary>
	public bool LifeRecover_Fix()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		this.m_HealPoint += this.m_ExecTable.num * this.m_PanelUseNum;
		return true;
	}

	/// <summary>
	/// Adds a flat num of soul per panel to the exec's soul sum.
	/// </summary>
	public bool SoulGet()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		this.m_SoulPoint += this.m_ExecTable.num * this.m_PanelUseNum;
		return true;
	}

	/// <summary>
	/// Only raises the chase flag, and always counts as a use.
	/// </summary>
	public bool ChaseAttack()
	{
		this.m_ChaseFlag = true;
		return true;
	}

	/// <summary>
	/// Lowers the target's DefenceEnhance by num percent of its defence per panel: num 10, 2 panels
	/// and defence 500 give 100. Fails when there is no target.
	/// </summary>
	public bool EnemyDefenceDown()
	{
		if (Singleton<BattleManager>.Instance.targetEnemy != null)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DEFENCE_DOWN, string.Empty, false);
			Singleton<BattleManager>.Instance.targetEnemy.DefenceEnhance -= (int)((float)this.m_ExecTable.num * (float)this.m_PanelUseNum * 0.01f * (float)Singleton<BattleManager>.Instance.targetEnemy.GetDefense(true));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds num per panel to the pending damage, which ExecEnemyDamage delivers later.
	/// </summary>
	public bool EnemyDamage()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
		this.m_DamageFlag = true;
		this.m_EnemyDamage += this.m_ExecTable.num * this.m_PanelUseNum;
		return true;
	}

	/// <summary>
	/// Lets BattleManager adjust the pending damage by reference before it is dealt. Nothing
	/// happens unless damage is pending.
	/// </summary>
	public void PreEnemyDamageIgnoreCombo()
	{
		if (this.m_DamageFlag)
		{
			Singleton<BattleManager>.Instance.CheckDamageByIgnoreComboCount(ref this.m_EnemyDamage);
		}
	}

	/// <summary>
	/// Deals all pending damage to the target in one hit and expects a target to exist. The flag
	/// and the sum are cleared before AddDamageToEnemyBySkill, so a second call deals nothing until
	/// more damage is added.
	/// </summary>
	public void ExecEnemyDamage()
	{
		if (this.m_DamageFlag)
		{
			this.m_DamageFlag = false;
			Enemy targetEnemy = Singleton<BattleManager>.Instance.targetEnemy;
			Vector3 position = targetEnemy.transform.position;
			position.z -= 0.72f;
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.ATTACK_MAGIC2, position, true);
			if (UICounterFactory.Total == null)
			{
				Singleton<BattleManager>.Instance.CreateTotalDamageUI();
			}
			int damage = this.m_EnemyDamage;
			this.m_EnemyDamage = 0;
			Singleton<BattleManager>.Instance.AddFinishCount(GlobalDefines.BattleEffectDelay);
			Vector3 hitPosition = Singleton<BattleManager>.Instance.AddDamageToEnemyBySkill(damage, 0, false);
			// The finish effect appears only when the enemy is dead and this hit is the last
			// counted one (damageCount one below damageMaxCount).
			if (Singleton<BattleManager>.Instance.targetEnemy.Life <= 0 && Singleton<BattleManager>.Instance.targetEnemy.damageMaxCount - 1 == Singleton<BattleManager>.Instance.targetEnemy.damageCount)
			{
				Singleton<BattleManager>.Instance.CreateFinishEffectUI();
			}
			hitPosition.x -= 0.2f;
			// The hit particle is delayed by the current damageCount, which is then raised so the
			// next hit is staggered after this one.
			Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, hitPosition, GlobalDefines.BattleEffectStartDelay + Singleton<BattleManager>.Instance.targetEnemy.damageCount * GlobalDefines.BattleEffectDelay, false);
			Singleton<BattleManager>.Instance.targetEnemy.damageCount++;
			Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash, null);
		}
	}

	/// <summary>
	/// Adds num life and num_01 soul per panel, and always counts as a use.
	/// </summary>
	public bool LifeAndSoul()
	{
		this.m_HealPoint += this.m_ExecTable.num * this.m_PanelUseNum;
		this.m_SoulPoint += this.m_ExecTable.num_01 * this.m_PanelUseNum;
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SOUL_GET, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIFE_RECOVER, string.Empty, false);
		return true;
	}

	public bool AttackUp()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ATTACK_UP, string.Empty, false);
		this.m_AttackUp += this.m_ExecTable.num * this.m_PanelUseNum;
		return true;
	}

	/// <summary>
	/// Needs at least two panels; delays the enemy turn by num.
	/// </summary>
	public bool Gravity()
	{
		if (this.m_PanelUseNum >= 2)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_GRAVITY, string.Empty, false);
			Singleton<BattleManager>.Instance.DelayEnemyTurn(this.m_ExecTable.num, false, true);
			return true;
		}
		return false;
	}

	public bool Shuffle()
	{
		Singleton<SelectPanelManager>.Instance.RandomChangePanel(1);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SHUFFLE, string.Empty, false);
		return true;
	}

	public bool AttributeAdd()
	{
		Party.FluctuationAttribute(PlayerUnitData.UnitAttribute.NONE, (this.m_ExecTable.num * this.m_PanelUseNum));
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ATTRIBUTE_UP, string.Empty, false);
		return true;
	}

	/// <summary>
	/// Needs at least two panels and gives num soul once, not scaled by the panel count.
	/// </summary>
	public bool SoulGet2()
	{
		if (this.m_PanelUseNum >= 2)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SOUL_GET, string.Empty, false);
			this.m_SoulPoint += this.m_ExecTable.num;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Needs two or more panels and fires only when num exceeds the target's current status damage,
	/// so a weaker curse never replaces a stronger one.
	/// </summary>
	public bool Curse()
	{
		if (this.m_PanelUseNum >= 2 && Singleton<BattleManager>.Instance.targetEnemy.mStatusDamage < this.m_ExecTable.num)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_CURSE, string.Empty, false);
			Singleton<BattleManager>.Instance.targetEnemy.mStatusDamage = this.m_ExecTable.num;
			Singleton<BattleManager>.Instance.targetEnemy.mStatusAttribute = 1;
			return true;
		}
		return false;
	}
	/// <summary>
	/// Sums AttackCnt for each class 0 to 4 that a unit can attack, once per unit that can. Any
	/// positive total enables blood drain with strength num.
	/// </summary>
	public bool Arcane()
	{
		int cnt = 0;
		Party.ForEachUnit(delegate(Character unit)
		{
			for (int i = 0; i < 5; i++)
			{
				if (unit.CharaData.IsCanAttackClass((GlobalDefines.PANEL_ACTION_CLASS)((byte)i), true))
				{
					cnt += Singleton<BattleManager>.Instance.classParam[i].AttackCnt;
				}
			}
		});

		if (cnt > 0)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ARCANE, string.Empty, false);
			this.m_BloodDrain = true;
			this.m_BloodDrainNum = this.m_ExecTable.num;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Overwrites any running enhance with this entry's value and duration rather than stacking.
	/// </summary>
	public bool LimitEnhance()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ENHANCE_S, string.Empty, false);
		this.m_LimitEnhanceNum = this.m_ExecTable.num;
		this.m_LimitEnhanceTurn = this.m_ExecTable.num_01;
		return true;
	}

	/// <summary>
	/// Overwrites any running super attack buff the same way.
	/// </summary>
	public bool LimitSuperAttack()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_SUPERATTACK_S, string.Empty, false);
		this.m_LimitSuperAttackNum = this.m_ExecTable.num;
		this.m_LimitSuperAttackTurn = this.m_ExecTable.num_01;
		return true;
	}

	/// <summary>
	/// Gives num_01 soul per panel in MOVE and num life per panel in BATTLE. In ALL it gives
	/// neither, yet still counts as a use.
	/// </summary>
	public bool MoveSoulOrBattleLife()
	{
		if (this.m_PanelUsePhase == PanelSkillManager.SkillPhase.MOVE)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			this.m_SoulPoint += this.m_ExecTable.num_01 * this.m_PanelUseNum;
		}
		else if (this.m_PanelUsePhase == PanelSkillManager.SkillPhase.BATTLE)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			this.m_HealPoint += this.m_ExecTable.num * this.m_PanelUseNum;
		}
		return true;
	}

	public bool BattleEvasion()
	{
		Singleton<LevelPanelManager>.Instance.BattleEvasionFlag = true;
		return true;
	}

	/// <summary>
	/// Overwrites any running life-recover buff. Its countdown in ProgressTurn runs on every call,
	/// not only on battle turns.
	/// </summary>
	public bool LimitLifeRecoverFix()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_LIFERECOVER_FIX_S, string.Empty, false);
		this.m_LimitLifeRecoverFixNum = this.m_ExecTable.num;
		this.m_LimitLifeRecoverFixTurn = this.m_ExecTable.num_01;
		return true;
	}

	// Party.MaxLifePanelSkillUp の上限値だけ
	public bool LifeUpLimit()
	{
		// num_01 caps the total max life this skill may add over the quest, tracked in
		// Party.MaxLifePanelSkillUp. Example: cap 100, 80 already added, num 15 and 2 panels give
		// min(30, 20) = 20. The increase is applied before the party cap check, so it stays even
		// when the method returns false.
		if (this.m_ExecTable.num_01 > Party.MaxLifePanelSkillUp)
		{
			int lifeUp = Mathf.Min(this.m_ExecTable.num * this.m_PanelUseNum, this.m_ExecTable.num_01 - Party.MaxLifePanelSkillUp);
			Party.AddMaxLife(lifeUp);
			Party.MaxLifePanelSkillUp += lifeUp;
			if (Party.GetMaxLife() <= GlobalDefines.PartyMaxLife)
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIFE_UP, string.Empty, false);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Picks one of three outcomes with equal odds, since Range(0, 3) yields 0, 1 or 2: num life,
	/// num_01 soul or num_02 attribute per panel.
	/// </summary>
	public bool RandomEffect()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		int effectIndex = UnityEngine.Random.Range(0, 3);
		switch (effectIndex)
		{
		case 0:
		{
			this.m_HealPoint += this.m_ExecTable.num * this.m_PanelUseNum;
			break;
		}
		case 1:
		{
			this.m_SoulPoint += this.m_ExecTable.num_01 * this.m_PanelUseNum;
			break;
		}
		case 2:
		{
			Party.FluctuationAttribute(PlayerUnitData.UnitAttribute.NONE, (this.m_ExecTable.num_02 * this.m_PanelUseNum));
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ATTRIBUTE_UP, string.Empty, false);
			break;
		}
		}
		return true;
	}

	/// <summary>
	/// Adds num damage per panel and lowers defence by num_01 per panel. Fails when there is no
	/// target.
	/// </summary>
	public bool EnemyDamageAndDefenceDown()
	{
		if (Singleton<BattleManager>.Instance.targetEnemy != null)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DEFENCE_DOWN, string.Empty, false);
			this.m_DamageFlag = true;
			this.m_EnemyDamage += this.m_ExecTable.num * this.m_PanelUseNum;
			Singleton<BattleManager>.Instance.targetEnemy.DefenceDown(this.m_ExecTable.num_01 * this.m_PanelUseNum);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Damage is num percent of the party's heal power per panel, plus a random 0 to 9 percent.
	/// Example: heal power 400, num 20, 2 panels and a roll of 5 give 160 + 20 = 180.
	/// </summary>
	public bool HealCanon()
	{
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
		int totalHealPower = Party.GetTotalHealPower(0);
		int percent = this.m_ExecTable.num * this.m_PanelUseNum;
		int baseDamage = (int)((float)totalHealPower * ((float)percent * 0.01f));
		int randomDamage = (int)((float)totalHealPower * ((float)UnityEngine.Random.Range(0, 10) * 0.01f));
		int damage = baseDamage + randomDamage;
		this.m_DamageFlag = true;
		this.m_EnemyDamage += damage;
		return true;
	}

	/// <summary>
	/// Raises the entry's Buff by num per panel up to 100, so 80 plus 15 × 2 gives 100. At 100
	/// nothing changes, but the method still returns true and counts as a use.
	/// </summary>
	public bool DefencePreparations()
	{
		int buffUp = this.m_ExecTable.num * this.m_PanelUseNum;
		if (this.m_ExecTable.SaveTable.Buff < 100)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DEFENCE_UP, string.Empty, false);
			this.m_ExecTable.SaveTable.Buff = Mathf.Min(this.m_ExecTable.SaveTable.Buff + buffUp, 100);
			this.m_DefencePreparationsVal = this.m_ExecTable.SaveTable.Buff;
		}
		return true;
	}

	/// <summary>
	/// Zeroes the buff of every DEFENCE_PREPARATIONS (type 24) entry and the fallback value.
	/// </summary>
	public void InitDefencePreparations()
	{
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == 24)
				{
					this.m_SkillTable[i].SaveTable.Buff = 0;
				}
			}
		}
		this.m_DefencePreparationsVal = 0;
	}

	/// <summary>
	/// Returns the Buff of the first type 24 entry. With none, it returns the last stored value,
	/// never below zero.
	/// </summary>
	public int GetDefencePreparationsNum()
	{
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == 24)
				{
					return this.m_SkillTable[i].SaveTable.Buff;
				}
			}
		}
		return Mathf.Max(0, this.m_DefencePreparationsVal);
	}

	/// <summary>
	/// Turn is num_01 + 1, so the bonus survives num_01 countdowns in LimitAttackUpColor_Update and
	/// is cleared on the next one. The attribute slot is overwritten, not stacked.
	/// </summary>
	private bool LimitAttackUpColor_Start()
	{
		if (this.m_ExecTable == null)
		{
			return false;
		}
		// The slot index comes from the attribute, so only a LIMIT_ATTACKUP_COLOR entry may write
		// it.
		if (this.m_ExecTable.type != 25)
		{
			return false;
		}

		// 保存データにも記録しておく
		PlayerUnitData.UnitAttribute unitAttribute = ConvertServerToClient.ConvertAttribute(this.m_ExecTable.attribute);
		PanelSkillManager.TurnValue turnValue = default(PanelSkillManager.TurnValue);
		turnValue.value = this.m_ExecTable.num;
		turnValue.turn = this.m_ExecTable.num_01 + 1;
		this.m_ExecTable.SaveTable.Buff = (byte)unitAttribute;
		this.m_LimitAttackColor[(byte)unitAttribute] = turnValue;

		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ATK_UP_COLOR_S, string.Empty, false);
		Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
		return true;
	}

	// 実行中の一時バフを破棄(リミット属性強化までも破棄してしまう)
	private void LimitAttackUpColor_End(bool enableUI)
	{
		// Clears all five slots. The end message appears only when enableUI is set and some slot
		// still had turns.
		bool wasActive = false;
		for (int i = 0; i < 5; i++)
		{
			if (0 < this.m_LimitAttackColor[i].turn)
			{
				wasActive = true;
			}
			this.m_LimitAttackColor[i].turn = 0;
			this.m_LimitAttackColor[i].value = 0;
		}
		if (enableUI && wasActive)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ATK_UP_COLOR_E, string.Empty, false);
		}
	}

	private void LimitAttackUpColor_Update()
	{
		// Counts each active slot down by one and clears the value of any slot that reaches zero.
		// The end message is shown once, when every slot active before this call is now at zero.
		// Example: turns 1 and 3 become 0 and 2, so no message yet.
		bool anyActive = false;
		int remainingTurns = 0;
		for (int i = 0; i < 5; i++)
		{
			if (this.m_LimitAttackColor[i].turn <= 0)
			{
				continue;
			}
			anyActive = true;
			this.m_LimitAttackColor[i].turn--;
			if (this.m_LimitAttackColor[i].turn == 0)
			{
				this.m_LimitAttackColor[i].value = 0;
				Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
			}
			remainingTurns += this.m_LimitAttackColor[i].turn;
		}
		if (anyActive && remainingTurns == 0)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ATK_UP_COLOR_E, string.Empty, false);
		}
	}

	private void LimitAttackUpColor_Restore(PanelSkillManager.PanelSkillTable panelSkill)
	{
		// Rebuilds a slot after a restore, but only when an enemy was active and the entry fired
		// in that battle. The remaining turns are num_01 minus the saved Turn, so num_01 3 and
		// Turn 1 leave 2, and Buff selects the attribute slot. The value is added and the turn
		// takes the larger, so several entries for one attribute combine.
		if (SaveDataManager.m_GameRestore.m_EnemyActive == 0)
		{
			return;
		}
		if (panelSkill.SaveTable.UsePanelBattle == 0)
		{
			return;
		}

		int remainingTurns = panelSkill.num_01 - panelSkill.SaveTable.Turn;
		if (0 < remainingTurns)
		{
			int attributeIndex = panelSkill.SaveTable.Buff;
			this.m_LimitAttackColor[attributeIndex].value += panelSkill.num;
			this.m_LimitAttackColor[attributeIndex].turn = Mathf.Max(this.m_LimitAttackColor[attributeIndex].turn, remainingTurns);
		}
	}

	private bool IgnoreDefence()
	{
		// Needs two or more panels and a unit able to attack a selected panel. Multiplier num is
		// added once per party turn; a later firing in the same turn still returns true but adds
		// nothing.
		bool enoughPanels = (this.m_PanelUseNum >= 2);
		bool hasAttackableUnit = false;
		if (enoughPanels)
		{
			hasAttackableUnit = this.IsExistAttackableUnit();
		}
		if (!hasAttackableUnit || !enoughPanels)
		{
			return false;
		}

		if (!this.m_IgnoreDefenceOnce)
		{
			this.AddAttackMagOnce(this.m_ExecTable.num);
		}
		this.m_IgnoreDefenceOnce = true;
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_ANAPHYLAXIS_STOCK, string.Empty, false);
		return true;
	}

	private bool UnlimitedWeapon()
	{
		// Refuses while already running or during time stop, and needs two or more panels. It only
		// records the parameters and raises the start request; UnlimitedWeapon_Start begins the
		// time stop.
		if (this.UnlimitedWeapon_IsRunning())
		{
			return false;
		}
		if (Singleton<BattleManager>.Instance.TimeStopFlg)
		{
			return false;
		}
		if (this.m_PanelUseNum >= 2)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			this.m_UnlimitedWpnStopTime = this.m_ExecTable.num;
			this.m_UnlimitedWpnChainNum = this.m_ExecTable.num_01;
			this.m_UnlimitedWpnDamage = this.m_ExecTable.num_02;
			this.m_StartUnlimitedWpn = true;
			this.m_IsRunningUnlimitedWpn = true;
			return true;
		}
		return false;
	}

	public void UnlimitedWeapon_AddDamage()
	{
		// Adds one chain's damage to the pending enemy damage.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
		this.m_DamageFlag = true;
		this.m_EnemyDamage += this.m_UnlimitedWpnDamage;
	}

	public bool UnlimitedWeapon_IsRunning()
	{
		return this.m_IsRunningUnlimitedWpn;
	}

	// タイムストップ開始時に実行
	public void UnlimitedWeapon_Start()
	{
		// Does nothing unless UnlimitedWeapon has queued a start. It marks each unit whose own
		// skill is UNLIMITED_WEAPON (27), starts the time stop with the stored length and consumes
		// the request, while the running flag stays set.
		if (!this.m_StartUnlimitedWpn)
		{
			return;
		}

		Party.ForEachUnit(delegate(Character unit)
		{
			MasterDataRTD.PanelSkillMaster skillMaster = unit.CharaData.m_PanelSkillMaster;
			if (skillMaster != null)
			{
				if (skillMaster.type == 27)
				{
					unit.CharaData.TimeStopFlg = true;
				}
			}
		});

		Singleton<BattleManager>.Instance.ExecSkillTimeStop(this.m_UnlimitedWpnStopTime, false);
		this.m_StartUnlimitedWpn = false;
	}

	private void UnlimitedWeapon_ProgressSendPanelsInTimeStop(int[] panelCount)
	{
		// Each panelCount entry that reaches the chain length adds one hit. Example: chain 3 and
		// counts {2, 4, 3} add two hits.
		if (this.UnlimitedWeapon_IsRunning())
		{
			int unlimitedWpnChainNum = this.m_UnlimitedWpnChainNum;
			for (int i = 0; i < panelCount.Length; i++)
			{
				if (panelCount[i] >= unlimitedWpnChainNum)
				{
					this.UnlimitedWeapon_AddDamage();
				}
			}
		}
	}

	// タイムストップ終了時に実行
	public void UnlimitedWeapon_End()
	{
		// Clears both flags. ProgressBattleEnds also calls this, so nothing is left running when a
		// battle ends during time stop.
		this.m_IsRunningUnlimitedWpn = false;
		this.m_StartUnlimitedWpn = false;
	}

	private bool DamageAndUnlimited()
	{
		// Always adds num damage per panel. With two or more panels it also queues a conversion to
		// the class given by style (1 to 4, otherwise Heal), which
		// ProgressBeforeCutin_DamageAndUnlimited applies.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
		this.m_DamageFlag = true;
		this.m_EnemyDamage += this.m_ExecTable.num * this.m_PanelUseNum;
		if (this.m_PanelUseNum >= 2)
		{
			GlobalDefines.PANEL_ACTION_CLASS changeClass = GlobalDefines.PANEL_ACTION_CLASS.Heal;
			switch (this.m_ExecTable.style)
			{
			case 1:
				changeClass = GlobalDefines.PANEL_ACTION_CLASS.Sword;
				break;
			case 2:
				changeClass = GlobalDefines.PANEL_ACTION_CLASS.Lance;
				break;
			case 3:
				changeClass = GlobalDefines.PANEL_ACTION_CLASS.Archer;
				break;
			case 4:
				changeClass = GlobalDefines.PANEL_ACTION_CLASS.Magic;
				break;
			}
			this.m_ChangePanel_DamageAndUnlimited = changeClass;
		}
		return true;
	}

	public void ProgressBeforeCutin_DamageAndUnlimited()
	{
		// Converts panels to the queued class with a count of 8, then clears the queue so the
		// conversion happens once.
		if (this.m_ChangePanel_DamageAndUnlimited != GlobalDefines.PANEL_ACTION_CLASS.All)
		{
			Singleton<SelectPanelManager>.Instance.ChangeClassPanel(this.m_ChangePanel_DamageAndUnlimited, 8);
			this.m_ChangePanel_DamageAndUnlimited = GlobalDefines.PANEL_ACTION_CLASS.All;
		}
	}

	public void Reset_DamageAndUnlimited()
	{
		this.m_ChangePanel_DamageAndUnlimited = GlobalDefines.PANEL_ACTION_CLASS.All;
	}

	public int GetLimitAttackUpColor(int in_attribute, int in_subAttribute)
	{
		// Sums the timed bonuses for the main attribute and, when in_subAttribute is positive, the
		// sub attribute. Both are converted from server values through ConvertAttribute before
		// indexing.
		int bonus = 0;
		PlayerUnitData.UnitAttribute mainAttribute = ConvertServerToClient.ConvertAttribute(in_attribute);
		bonus += this.m_LimitAttackColor[(byte)mainAttribute].value;
		if (0 < in_subAttribute)
		{
			PlayerUnitData.UnitAttribute subAttribute = ConvertServerToClient.ConvertAttribute(in_subAttribute);
			bonus += this.m_LimitAttackColor[(byte)subAttribute].value;
		}
		return bonus;
	}

	public bool OneSoulGetTwoLifeFullheal()
	{
		// Adds num soul per panel. With two or more panels the heal sum is set to full max life,
		// replacing heal gathered from other entries in the same exec rather than adding to it.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		this.m_SoulPoint += this.m_ExecTable.num * this.m_PanelUseNum;
		if (this.m_PanelUseNum >= 2)
		{
			this.m_HealPoint = Party.GetMaxLife();
		}
		return true;
	}

	private bool PanelChangeRandom_Start()
	{
		// Queues a random conversion to the style's class with strength num; nothing changes until
		// PanelChangeRandom runs.
		this.m_PanelChangeRandom = this.GetPanelStyle(this.m_ExecTable);
		this.m_PanelChangeRandom_Num = this.m_ExecTable.num;
		return true;
	}

	private void PanelChangeRandom()
	{
		// Repeats the conversion once per panel of the latest exec, using m_PanelUseNum as it
		// stands when called, then clears the queue.
		if (this.m_PanelChangeRandom == GlobalDefines.PANEL_ACTION_CLASS.All)
		{
			return;
		}
		int panelChangeRandom_Num = this.m_PanelChangeRandom_Num;
		for (int i = 0; i < this.m_PanelUseNum; i++)
		{
			Singleton<SelectPanelManager>.Instance.ChangeClassPanel(this.m_PanelChangeRandom, panelChangeRandom_Num);
		}
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_PANEL_CHANGE, string.Empty, false);
		this.m_PanelChangeRandom = GlobalDefines.PANEL_ACTION_CLASS.All;
	}
	private bool PanelChangeUpper_Start()
	{
		// Queues a row conversion to the style's class, which PanelChangeUpper applies through
		// ChangeClassPanel_Row with true.
		this.m_PanelChangeUpper = this.GetPanelStyle(this.m_ExecTable);
		return true;
	}

	private void PanelChangeUpper()
	{
		if (this.m_PanelChangeUpper == GlobalDefines.PANEL_ACTION_CLASS.All)
		{
			return;
		}
		Singleton<SelectPanelManager>.Instance.ChangeClassPanel_Row(this.m_PanelChangeUpper, true);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_PANEL_CHANGE, string.Empty, false);
		this.m_PanelChangeUpper = GlobalDefines.PANEL_ACTION_CLASS.All;
	}
	private bool PanelChangeLower_Start()
	{
		// Same as the upper change, applied with false by PanelChangeLower.
		this.m_PanelChangeLower = this.GetPanelStyle(this.m_ExecTable);
		return true;
	}

	private void PanelChangeLower()
	{
		if (this.m_PanelChangeLower == GlobalDefines.PANEL_ACTION_CLASS.All)
		{
			return;
		}
		Singleton<SelectPanelManager>.Instance.ChangeClassPanel_Row(this.m_PanelChangeLower, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_PANEL_CHANGE, string.Empty, false);
		this.m_PanelChangeLower = GlobalDefines.PANEL_ACTION_CLASS.All;
	}

	public void ProgressBeforeCutin_PanelChange()
	{
		// Applies the three queues in the order random, upper, lower; an empty queue does nothing.
		this.PanelChangeRandom();
		this.PanelChangeUpper();
		this.PanelChangeLower();
	}

	public bool LimitLifeGuard()
	{
		// Starts the guard with num turns, stores the name for its messages and sets Buff to 1 so
		// a restore can tell it is active.
		this.m_LimitLifeGuardTurn = this.m_ExecTable.num;
		this.m_LimitLifeGuardName = this.m_ExecTable.name;
		this.m_ExecTable.SaveTable.Buff = 1;
		this.m_LimitLifeGuardFlag = true;
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_S, this.m_LimitLifeGuardName, false);
		return true;
	}

	public void LimitLifeGuard_Update()
	{
		// Counts down on battle turns, and the guard ends once the count drops below zero, so num
		// 2 lasts three updates. Ending clears Buff on every LIMIT_LIFE_GUARD entry.
		if (this.m_LimitLifeGuardFlag)
		{
			this.m_LimitLifeGuardTurn--;
			if (this.m_LimitLifeGuardTurn < 0)
			{
				this.m_LimitLifeGuardTurn = 0;
				this.SetSaveTableBuff(PanelSkillManager.SkillType.LIMIT_LIFE_GUARD, 0);
				this.m_LimitLifeGuardFlag = false;
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, this.m_LimitLifeGuardName, false);
			}
		}
	}
	public void LimitLifeGuard_End()
	{
		// Ends an active guard at once and shows its end message.
		if (this.m_LimitLifeGuardFlag)
		{
			this.m_LimitLifeGuardTurn = 0;
			this.SetSaveTableBuff(PanelSkillManager.SkillType.LIMIT_LIFE_GUARD, 0);
			this.m_LimitLifeGuardFlag = false;
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, this.m_LimitLifeGuardName, false);
		}
	}

	public void LimitLifeGuard_Restore(PanelSkillManager.PanelSkillTable SkillTable)
	{
		// Reactivates the guard after a restore when all of these hold: an enemy was active, the
		// entry fired in that battle, Buff is 1, and num minus Turn is zero or more.
		if (SaveDataManager.m_GameRestore.m_EnemyActive != 0  && SkillTable.SaveTable.UsePanelBattle > 0)
		{
			int remainingTurns = SkillTable.num - SkillTable.SaveTable.Turn;
			if (remainingTurns >= 0 && SkillTable.SaveTable.Buff == 1)
			{
				this.m_LimitLifeGuardTurn = remainingTurns;
				this.m_LimitLifeGuardFlag = true;
				this.m_LimitLifeGuardName = SkillTable.name;
			}
		}
	}

	public bool SPPanelUseAttackUp()
	{
		// Keeps the largest value of num times total panels and shows no message here;
		// ShowSPPanelUseAttackUpUI shows it at attack time.
		int attackUp = this.m_ExecTable.num * this.m_AllPanelUseNum;
		if (attackUp > this.m_SPPanelUseAttackUp)
		{
			this.m_SPPanelUseAttackUp = attackUp;
		}
		return true;
	}

	public void ShowSPPanelUseAttackUpUI()
	{
		// Shows the name of the first SPPANEL_USE_ATTACK_UP entry when a bonus is pending.
		if (this.m_SPPanelUseAttackUp > 0)
		{
			PanelSkillManager.PanelSkillTable skillTable = this.GetSkillTable(PanelSkillManager.SkillType.SPPANEL_USE_ATTACK_UP);
			if (skillTable != null)
			{
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC, skillTable.name, false);
			}
		}
	}

	public bool SPPanelUseLifeRecoverFix()
	{
		// Heals num per panel, counted over all panels rather than only SP ones.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC, this.m_ExecTable.name, false);
		this.m_HealPoint += this.m_ExecTable.num * this.m_AllPanelUseNum;
		return true;
	}

	public bool SPPanelUseEnemyDamage()
	{
		// Adds num damage, plus num_01 more with two or more panels; neither amount is scaled by
		// the panel count.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
		this.m_DamageFlag = true;
		this.m_EnemyDamage += this.m_ExecTable.num;
		if (this.m_PanelUseNum >= 2)
		{
			this.m_EnemyDamage += this.m_ExecTable.num_01;
		}
		return true;
	}

	public bool LimitEnemyDamage()
	{
		// Arms the entry with num_01 charges stored in Buff, which LimitEnemyDamage_Exec spends
		// one hit at a time.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_S, this.m_ExecTable.name, false);
		this.m_ExecTable.SaveTable.Buff = this.m_ExecTable.num_01;
		return true;
	}

	public void LimitEnemyDamage_Exec()
	{
		// Deals one hit from each armed LIMIT_ENEMY_DAMAGE entry to a living target and uses one
		// charge of each.
		Enemy targetEnemy = Singleton<BattleManager>.Instance.targetEnemy;
		if (targetEnemy == null)
		{
			return;
		}
		if (targetEnemy.Life <= 0)
		{
			return;
		}
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == 37)
				{
					if (this.m_SkillTable[i].SaveTable.Buff > 0)
					{
						int damage = this.m_SkillTable[i].num;
						int weakAttr = 0;
						PlayerUnitData.UnitAttribute subAttribute = PlayerUnitData.UnitAttribute.NONE;
						PlayerUnitData.UnitAttribute mainAttribute = ConvertServerToClient.ConvertAttribute(this.m_SkillTable[i].attribute);
						// The weakness check uses the main attribute first and falls back to
						// style, which holds a second attribute here. hitAttribute keeps
						// whichever attribute matched, for the effect colour.
						bool isWeak = ActiveSkillManager.CheckAttributeWeak(mainAttribute, ref weakAttr);
						PlayerUnitData.UnitAttribute hitAttribute = mainAttribute;
						if (!isWeak)
						{
							if (this.m_SkillTable[i].style != 0)
							{
								subAttribute = ConvertServerToClient.ConvertAttribute(this.m_SkillTable[i].style);
								isWeak = ActiveSkillManager.CheckAttributeWeak(subAttribute, ref weakAttr);
								if (isWeak)
								{
									hitAttribute = subAttribute;
								}
							}
						}
						if (isWeak)
						{
							// A weak hit is scaled by BattleSkillWeeknessScale and truncated.
							float scaledDamage = (float)damage * GlobalDefines.BattleSkillWeeknessScale;
							damage = (int)scaledDamage;
						}
						// Damage is capped at life minus one, so these hits never kill: life 50
						// and damage 80 deal 49.
						if (targetEnemy.Life <= damage)
						{
							damage = targetEnemy.Life - 1;
						}
						Singleton<BattleManager>.Instance.DecrementIgnoreComboCount();
						Vector3 position = Singleton<BattleManager>.Instance.AddDamageToEnemyBySkill(damage, weakAttr, true);
						position.x -= 0.2f;
						Effect effect = Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.HIT, position, 0f, false);
						ParticleSystem[] componentsInChildren = effect.GetComponentsInChildren<ParticleSystem>();
						foreach (ParticleSystem particleSystem in componentsInChildren)
						{
							// Tints every particle with the colour of the attribute that hit.
							particleSystem.startColor = GlobalDefines.EffectAttributeColor[(byte)hitAttribute];
						}
						Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDAttackSlash, null);
						// When the last charge is used, the end message appears.
						this.m_SkillTable[i].SaveTable.Buff--;
						if (this.m_SkillTable[i].SaveTable.Buff <= 0)
						{
							Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, this.m_SkillTable[i].name, false);
						}
					}
				}
			}
		}
	}

	public void LimitEnemyDamage_Init()
	{
		// Disarms each LIMIT_ENEMY_DAMAGE entry that still has charges and shows its end message.
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == 37)
				{
					if (this.m_SkillTable[i].SaveTable.Buff > 0)
					{
						this.m_SkillTable[i].SaveTable.Buff = 0;
						Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_E, this.m_SkillTable[i].name, false);
					}
				}
			}
		}
	}

	public void ProgressTurn(bool battleTurn)
	{
		// ターン終了
		if (battleTurn)
		{
			// Enhance and super attack count down only on battle turns and end once their turn
			// drops below zero. A Num of 0 means inactive, and that buff is skipped.
			if (this.m_LimitEnhanceNum != 0)
			{
				this.m_LimitEnhanceTurn--;
				if (this.m_LimitEnhanceTurn < 0)
				{
					this.m_LimitEnhanceNum = 0;
					this.m_LimitEnhanceTurn = 0;
					Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ENHANCE_E, string.Empty, false);
					Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
				}
			}
			if (this.m_LimitSuperAttackNum != 0)
			{
				this.m_LimitSuperAttackTurn--;
				if (this.m_LimitSuperAttackTurn < 0)
				{
					this.m_LimitSuperAttackNum = 0;
					this.m_LimitSuperAttackTurn = 0;
					Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_SUPERATTACK_E, string.Empty, false);
				}
			}
			LimitAttackUpColor_Update();
			LimitLifeGuard_Update();
			LimitClassEnhance_UpdateTurn();
		}
		// Life recover fix counts down on every call, battle turn or not.
		if (this.m_LimitLifeRecoverFixNum != 0)
		{
			this.m_LimitLifeRecoverFixTurn--;
			if (this.m_LimitLifeRecoverFixTurn < 0)
			{
				this.m_LimitLifeRecoverFixNum = 0;
				this.m_LimitLifeRecoverFixTurn = 0;
				Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_LIFERECOVER_FIX_E, string.Empty, false);
			}
		}
		// 共通
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				// Turn advances on every entry with each call, which gives the restore methods the
				// number of turns since the entry last fired.
				this.m_SkillTable[i].SaveTable.Turn++;
			}
		}
	}

	public void ProgressBeforeCutin()
	{
		// A queued DAMAGE_AND_UNLIMITED conversion cancels the three PANEL_CHANGE queues, so only
		// its own conversion happens at this cutin.
		if (this.m_ChangePanel_DamageAndUnlimited != GlobalDefines.PANEL_ACTION_CLASS.All)
		{
			this.m_PanelChangeRandom_Num = 0;
			this.m_PanelChangeRandom = GlobalDefines.PANEL_ACTION_CLASS.All;
			this.m_PanelChangeLower = GlobalDefines.PANEL_ACTION_CLASS.All;
			this.m_PanelChangeUpper = GlobalDefines.PANEL_ACTION_CLASS.All;
		}
		this.ProgressBeforeCutin_DamageAndUnlimited();
		this.ProgressBeforeCutin_PanelChange();
	}

	public void ProgressFieldPhaseLast()
	{
		// Applies pending PANEL_CHANGE conversions at the end of the field phase and leaves the
		// DAMAGE_AND_UNLIMITED queue for ProgressBeforeCutin.
		this.ProgressBeforeCutin_PanelChange();
	}

	public void ProgressPanelAttack()
	{
		this.ShowSPPanelUseAttackUpUI();
	}

	public void ProgressPlayerAttackEnd()
	{
		this.m_SPPanelUseAttackUp = 0;
	}

	public void InitTurnSkill()
	{
		// Ends the timed effects at once, with end messages: enhance, super attack, attribute
		// bonuses, life guard, the SP attack bonus, enemy damage charges and class bonuses. Life
		// recover fix is not touched.
		if (this.m_LimitEnhanceNum != 0)
		{
			this.m_LimitEnhanceNum = 0;
			this.m_LimitEnhanceTurn = 0;
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_ENHANCE_E, string.Empty, false);
		}
		if (this.m_LimitSuperAttackNum != 0)
		{
			this.m_LimitSuperAttackNum = 0;
			this.m_LimitSuperAttackTurn = 0;
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_LIMIT_SUPERATTACK_E, string.Empty, false);
		}
		this.LimitAttackUpColor_End(true);
		this.LimitLifeGuard_End();
		this.m_SPPanelUseAttackUp = 0;
		this.LimitEnemyDamage_Init();
		this.LimitClassEnhance_End(true);
	}

	public void ProgressBattleEnds()
	{
		// Zeroes the battle-only panel counts, which the Restore methods require to be positive,
		// and stops the unlimited weapon.
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				this.m_SkillTable[i].SaveTable.UsePanelBattle = 0;
			}
		}
		this.UnlimitedWeapon_End();
	}

	public bool PartyHoldPanelSkill(PanelSkillManager.SkillType skill)
	{
		// Returns true as soon as any entry has the given type.
		for (int i = 0; i < m_SkillTable.Length; i++)
		{
			if (m_SkillTable[i] != null && m_SkillTable[i].type == (int)skill)
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckEvasionEnemyType(EnemyData.ENEMY_TYPE type)
	{
		// Returns false for the listed non-combat enemy types and true for every other type.
		switch (type)
		{
		case EnemyData.ENEMY_TYPE.TREASURE:
		case EnemyData.ENEMY_TYPE.STAIRS:
		case EnemyData.ENEMY_TYPE.MOVING_PANEL:
		case EnemyData.ENEMY_TYPE.EVENT_EXP_N:
		case EnemyData.ENEMY_TYPE.EVENT_EXP_SP:
		case EnemyData.ENEMY_TYPE.FOOTPRINT_EXP_BALL:
			return false;
		default:
			return true;
		}
	}
	private bool PartyAttackMagnification()
	{
		// Keeps the entry for GetAttackMagnification until ExecOnPartyTurnEnd clears the flag.
		this.m_IsExecPartyAttackMag = true;
		this.m_PartyAttackMagnifiction = this.m_ExecTable;
		return true;
	}
	public int GetAttackMagnification(bool isAllAttack = false)
	{
		// Returns 100 unless the skill fired this party turn with a named entry and a positive
		// num, in which case it returns num. The category parameter is updated before the num
		// check, and the skill name is passed only when isAllAttack is false.
		if (!this.m_IsExecPartyAttackMag)
		{
			return 100;
		}
		if (m_PartyAttackMagnifiction == null)
		{
			return 100;
		}
		if (this.m_PartyAttackMagnifiction.name == "")
		{
			return 100;
		}
		if (!isAllAttack)
		{
			Party.m_Skill_MagCategory_B_1.UpdateParam(this.m_PartyAttackMagnifiction.num, this.m_PartyAttackMagnifiction.name, true);
		}
		else
		{
			Party.m_Skill_MagCategory_B_1.UpdateParam(this.m_PartyAttackMagnifiction.num, string.Empty, true);
		}
		if (this.m_PartyAttackMagnifiction.num <= 0)
		{
			return 100;
		}
		return this.m_PartyAttackMagnifiction.num;
	}

	private bool LimitPartyChangeAttribute_Exec()
	{
		Party.ChangeAttribute(this.m_ExecTable.num + 1, this.m_ExecTable.attribute, 0);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.ATTRIBUTE_CHANGE_S, string.Empty, false);
		return true;
	}

	private bool LimitClassEnhance_Exec()
	{
		// Follows the same pattern as LimitAttackUpColor_Start, but for classes. The slot comes
		// from ConvertStyleToClass, the value is num and the turn is num_01 + 1; the slot is
		// overwritten and Buff stores the class index.
		if (this.m_ExecTable == null)
		{
			return false;
		}

		// 保存データにも記録しておく
		PlayerUnitData.Class klass = ConvertServerToClient.ConvertStyleToClass(this.m_ExecTable.style);
		PanelSkillManager.TurnValue turnValue = default(PanelSkillManager.TurnValue);
		turnValue.value = this.m_ExecTable.num;
		turnValue.turn = this.m_ExecTable.num_01 + 1;
		this.m_ExecTable.SaveTable.Buff = (byte)klass;
		this.m_LimitClassEnhance[(byte)klass] = turnValue;

		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC, this.m_ExecTable.name, true);
		Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
		return true;
	}

	// ターン終了
	private void LimitClassEnhance_UpdateTurn()
	{
		if (this.m_LimitClassEnhance == null)
		{
			return;
		}
		// Counts each active slot down. When a slot reaches zero, its value is cleared and the
		// first LIMIT_CLASS_ENHANCE entry with that class shows its end message.
		for (int i = 0; i < this.m_LimitClassEnhance.Length; i++)
		{
			if (this.m_LimitClassEnhance[i].turn == 0)
			{
				continue;
			}
			this.m_LimitClassEnhance[i].turn--;
			if (this.m_LimitClassEnhance[i].turn <= 0)
			{
				this.m_LimitClassEnhance[i].turn = 0;
				this.m_LimitClassEnhance[i].value = 0;
				Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;

				for (int k = 0; k < this.m_SkillTable.Length; k++)
				{
					if (this.m_SkillTable[k] != null && this.m_SkillTable[k].type == 40 && (byte)ConvertServerToClient.ConvertStyleToClass(this.m_SkillTable[k].style) == i)
					{
						Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC_E, this.m_SkillTable[k].name, true);
						break;
					}
				}
			}
		}
	}

	private void LimitClassEnhance_Restore(PanelSkillManager.PanelSkillTable panelSkill)
	{
		// Remaining turns are num_01 + 1 minus Turn, matching the turn set by
		// LimitClassEnhance_Exec, so num_01 2 and Turn 1 leave 2. The value adds to the slot and
		// the turn is replaced.
		if (SaveDataManager.m_GameRestore.m_EnemyActive == 0)
		{
			return;
		}
		if (panelSkill.SaveTable.UsePanelBattle == 0)
		{
			return;
		}

		int remainingTurns = panelSkill.num_01 + 1 - panelSkill.SaveTable.Turn;
		if (0 < remainingTurns)
		{
			int classIndex = panelSkill.SaveTable.Buff;
			this.m_LimitClassEnhance[classIndex].value += panelSkill.num;
			this.m_LimitClassEnhance[classIndex].turn = Mathf.Max(0, remainingTurns);
		}
	}
	private void LimitClassEnhance_End(bool showUI = true)
	{
		// Clears each active slot. With showUI set, the matching entry's end message appears for
		// each cleared slot.
		if (this.m_LimitClassEnhance == null)
		{
			return;
		}
		for (int i = 0; i < this.m_LimitClassEnhance.Length; i++)
		{
			if (this.m_LimitClassEnhance[i].turn == 0)
			{
				continue;
			}
			this.m_LimitClassEnhance[i].turn = 0;
			this.m_LimitClassEnhance[i].value = 0;
			if (showUI)
			{
				for (int k = 0; k < this.m_SkillTable.Length; k++)
				{
					if (this.m_SkillTable[k] != null && this.m_SkillTable[k].type == 40 && (byte)ConvertServerToClient.ConvertStyleToClass(this.m_SkillTable[k].style) == i)
					{
						Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_SKILLNAME_EXEC_E, this.m_SkillTable[k].name, true);
						break;
					}
				}
			}
		}
	}
	public int GetLimitClassEnhance(int unitStyle)
	{
		// Returns the bonus for a unit's style, and a class outside the array gives 0.
		if (m_LimitClassEnhance == null)
		{
			return 0;
		}
		if (this.m_LimitClassEnhance.Length <= 0)
		{
			return 0;
		}
		int result = 0;
		PlayerUnitData.Class klass = ConvertServerToClient.ConvertStyleToClass(unitStyle);
		if ((byte)klass >= 0)
		{
			if (this.m_LimitClassEnhance.Length > (byte)klass)
			{
				result = this.m_LimitClassEnhance[(byte)klass].value;
			}
		}
		return result;
	}

	private bool EnemyTurnDelay()
	{
		// Delays the enemy turn by num with no panel requirement and reuses the gravity message.
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
		Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_GRAVITY, string.Empty, false);
		Singleton<BattleManager>.Instance.DelayEnemyTurn(this.m_ExecTable.num, false, true);
		return true;
	}

	private bool EnemyLifeCut()
	{
		// Needs two or more panels and adds num percent of the target's current life, so life 3000
		// and num 10 add 300. Without a target it still raises the damage flag and returns true.
		if (this.m_PanelUseNum >= 2)
		{
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_EXEC, string.Empty, false);
			Singleton<BattleManager>.Instance.SkillPanel.Open(SkillPanel.UI_TEXT.SP_DAMAGE, string.Empty, false);
			this.m_DamageFlag = true;
			if (Singleton<BattleManager>.Instance.targetEnemy != null)
			{
				this.m_EnemyDamage += (int)((float)Singleton<BattleManager>.Instance.targetEnemy.Life * ((float)this.m_ExecTable.num * 0.01f));
			}
			return true;
		}
		return false;
	}

	public void RestorePanelSkill()
	{
		// Runs only with an active game restore. Each entry takes the save data of the first
		// unconsumed saved record of the same type. That record's type is then set to 0, so
		// entries sharing a type pair off one to one. Every entry then goes through
		// RestoreExecSkill, matched or not.
		if (SaveDataManager.CheckGameRestoreActive())
		{
			if (SaveDataManager.m_GameRestore != null)
			{
				if (this.m_SkillTable != null)
				{
					for (int i = 0; i < m_SkillTable.Length; i++)
					{
						if (m_SkillTable[i] == null) continue;
						for (int j = 0; j < SaveDataManager.m_GameRestore.m_PanelSkillTable.Length; j++)
						{
							if (SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Type == 0) continue;
							if (m_SkillTable[i].type == SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Type)
							{
								m_SkillTable[i].SaveTable = SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Data;
								SaveDataManager.m_GameRestore.m_PanelSkillTable[j].m_Type = 0;
								break;
							}
						}
						this.RestoreExecSkill(m_SkillTable[i]);
					}
				}
			}
		}
	}

	private void RestoreExecSkill(PanelSkillManager.PanelSkillTable SkillTable)
	{
		// Rebuilds in-memory state from save data. DEFENCE_PREPARATIONS needs nothing because its
		// Buff came back with SaveTable, and ATTACK_UP adds num times the quest-wide panel count.
		// The limit types revive only if an enemy was active and the entry fired in that battle.
		PanelSkillManager.SkillType type = (PanelSkillManager.SkillType)SkillTable.type;
		switch (type)
		{
		case PanelSkillManager.SkillType.DEFENCE_PREPARATIONS:
			break;
		case PanelSkillManager.SkillType.LIMIT_ATTACKUP_COLOR:
			LimitAttackUpColor_Restore(SkillTable);
			break;
		default:
			switch (type)
			{
			case PanelSkillManager.SkillType.ATTACK_UP:
			{
				this.m_AttackUp += SkillTable.num * SkillTable.SaveTable.UsePanel;
				break;
			}
			case PanelSkillManager.SkillType.LIMIT_ENHANCE:
			{
				if (SaveDataManager.m_GameRestore.m_EnemyActive != 0)
				{
					if (SkillTable.SaveTable.UsePanelBattle > 0)
					{
						// num_01 3 and Turn 1 leave 2 turns of enhance.
						int remainingTurns = SkillTable.num_01 - SkillTable.SaveTable.Turn;
						if (remainingTurns >= 0)
						{
							this.m_LimitEnhanceNum = SkillTable.num;
							this.m_LimitEnhanceTurn = remainingTurns;
						}
					}
				}
				break;
			}
			case PanelSkillManager.SkillType.LIMIT_LIFE_GUARD:
			{
				this.LimitLifeGuard_Restore(SkillTable);
				break;
			}
			case PanelSkillManager.SkillType.LIMIT_CLASS_ENHANCE:
				LimitClassEnhance_Restore(SkillTable);
				break;
			}
			break;
		}
	}

	private void SetSaveTableBuff(PanelSkillManager.SkillType skillType, int value)
	{
		// Writes the value into every entry of the type, while the getters below stop at the first
		// match.
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == (int)skillType)
				{
					this.m_SkillTable[i].SaveTable.Buff = value;
				}
			}
		}
	}
	private int GetSaveTableBuff(PanelSkillManager.SkillType skillType)
	{
		// Returns the Buff of the first entry of the type, or 0 when there is none.
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == (int)skillType)
				{
					return this.m_SkillTable[i].SaveTable.Buff;
				}
			}
		}
		return 0;
	}
	private PanelSkillManager.PanelSkillTable GetSkillTable(PanelSkillManager.SkillType skillType)
	{
		// Returns the first entry of the type, or null.
		for (int i = 0; i < this.m_SkillTable.Length; i++)
		{
			if (this.m_SkillTable[i] != null)
			{
				if (this.m_SkillTable[i].type == (int)skillType)
				{
					return this.m_SkillTable[i];
				}
			}
		}
		return null;
	}


	/// <summary>
	/// Number of skill holders counted by CountPanelSkillUnitNum.
	/// </summary>
	private int m_PanelSkillUnitNum;
	/// <summary>
	/// Quest SP panel rate read in InitParam; zero or less disables SP panels.
	/// </summary>
	private int m_QuestSpPanelRate;

	/// <summary>
	/// Set by PARTY_ATTACK_MAGNIFICATION with the entry kept beside it. GetAttackMagnification
	/// reads both, and the flag is cleared at party turn end.
	/// </summary>
	private bool m_IsExecPartyAttackMag;
	private PanelSkillManager.PanelSkillTable m_PartyAttackMagnifiction;


}
