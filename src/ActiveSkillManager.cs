using UnityEngine;
using CommunicationRTD;

/// <summary>
/// Active skills in a quest: whether a unit's skill can be used now and what it costs, carrying
/// one out (buffs kept in the skill effect list, heals, soul, damage and delays to the enemy,
/// panel changes, time stop), and the turns that wear the buffs off. Also answers whether the
/// battle's target is weak to an attribute.
/// </summary>
public class ActiveSkillManager : Singleton<ActiveSkillManager>
{
	/// <summary>
	/// Effect types of the active skill master (its type).
	/// </summary>
	public enum ActiveSkillTypes
	{
		NONE				= 0,
		ATTACK_UP			= 1,	// 攻撃力アップ(num%, num_01ターン)
		DEFENCE_UP			= 2,	// 防御力アップ(num%, num_01ターン)
		RECOVERY_UP			= 3,	// 回復力アップ(num%, num_01ターン)
		LIFE_RECOVER		= 4,	// 最大ライフのnum%回復
		SOUL_GET			= 5,	// 魂num獲得
		ENEMY_DAMAGE		= 6,	// 敵にnumダメージ
		ENEMY_DAMAGE_ATTR	= 7,	// 自クラスの力のnum%で属性num_01のダメージ
		ENEMY_DELAY			= 8,	// 敵の行動をnumターン遅らせる
		PANEL_CHANGE		= 9,	// クラスnumのパネルをクラスnum_01に
		PANEL_SHUFFLE		= 10,	// パネルを並べ替える
		ATTRIBUTE_UP		= 11,	// 属性num_01の属性ゲージをnum獲得
		MAX_LIFE_UP			= 12,	// クエスト中の最大ライフnumアップ
		CRITICAL			= 13,	// num_01ターン会心
		DOUBLE_ATTACK		= 14,	// num_01ターン二回攻撃
		TIME_STOP			= 15,	// num秒時間停止
		MULTI_ATTACK		= 16,	// 使用ユニットの攻撃回数をnumに
		ATTRIBUTE_CHANGE	= 17,	// パーティをnum_01ターン属性numに
		SOUL_FREE			= 18,	// numターン魂消費なし
	}

	// 弱点の組(聖と闇、炎と水がそれぞれ弱点同士)
	private static readonly PlayerUnitData.UnitAttribute[] WEAK_PAIR = new PlayerUnitData.UnitAttribute[]
	{
		PlayerUnitData.UnitAttribute.NONE,		// NONE
		PlayerUnitData.UnitAttribute.DARK,		// LIGHT
		PlayerUnitData.UnitAttribute.LIGHT,		// DARK
		PlayerUnitData.UnitAttribute.WATER,		// FIRE
		PlayerUnitData.UnitAttribute.FIRE,		// WATER
	};

	// スキルダイアログ
	public UISkillDialog Dialog;

	// 最後に使ったスキルで払った魂
	public int m_ExecSkillSoul = 0;

	private SkillEffectManager m_SkillEffect = new SkillEffectManager();
	private int m_SoulFreeTurn = 0;

	/// <summary>
	/// The buffs skills have put on the party.
	/// </summary>
	public SkillEffectManager skillEffect
	{
		get { return m_SkillEffect; }
	}

	protected override void OnDestroy()
	{
		if (m_SkillEffect != null)
		{
			m_SkillEffect.Release();
		}
		base.OnDestroy();
	}

	// ----- 判定 -----
	/// <summary>
	/// True when the battle's target is weak to attr (its own attribute's pair, or the weakness a
	/// skill added to it); weakAttr then holds attr for the weakness colour, else 0.
	/// </summary>
	public static bool CheckAttributeWeak(PlayerUnitData.UnitAttribute attr, ref int weakAttr)
	{
		weakAttr = 0;
		if (attr == PlayerUnitData.UnitAttribute.NONE || (int)attr >= WEAK_PAIR.Length)
		{
			return false;
		}
		BattleManager battle = BattleManager.GetInstanceIfExists();
		Enemy enemy = (battle != null) ? battle.targetEnemy : null;
		if (enemy == null || enemy.m_EnemyData == null)
		{
			return false;
		}
		PlayerUnitData.UnitAttribute enemyAttr = ConvertServerToClient.ConvertAttribute(enemy.m_EnemyData.Attribute);
		bool weak = (WEAK_PAIR[(int)attr] == enemyAttr && enemyAttr != PlayerUnitData.UnitAttribute.NONE);
		if (!weak && enemy.addWeakAttribute != 0 && enemy.addWeakAttribute == (int)attr)
		{
			weak = true;
		}
		if (weak)
		{
			weakAttr = (int)attr;
		}
		return weak;
	}

	/// <summary>
	/// Soul a skill costs now: none while a soul-free skill runs, else the master's cost.
	/// </summary>
	public static int GetCorrectedSkillSoul(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		if (asMaster == null)
		{
			return 0;
		}
		if (Party.SoulFreeFlg)
		{
			return 0;
		}
		return Mathf.Max(0, asMaster.soul);
	}

	public static bool IsEnoughSoul(int soul, int cost)
	{
		return soul >= cost;
	}

	/// <summary>
	/// Skills that change the shared board or the shared enemy's turn are not used in multiplay.
	/// </summary>
	public static bool DontUseInMultiplay(MasterDataRTD.ActiveSkillMaster asMaster)
	{
		if (asMaster == null)
		{
			return false;
		}
		switch ((ActiveSkillTypes)asMaster.type)
		{
		case ActiveSkillTypes.ENEMY_DELAY:
		case ActiveSkillTypes.PANEL_CHANGE:
		case ActiveSkillTypes.PANEL_SHUFFLE:
		case ActiveSkillTypes.TIME_STOP:
			return true;
		}
		return false;
	}

	/// <summary>
	/// A skill dialog may open while the battle waits for the party's panels and no skill dialog
	/// is open yet.
	/// </summary>
	public bool CanOpenSkillDialog()
	{
		BattleManager battle = BattleManager.GetInstanceIfExists();
		if (battle == null || !battle.IsWaitPartyInput())
		{
			return false;
		}
		if (Dialog != null && !Dialog.IsClose())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Whether unit partyNo can use a skill now: it is there, not jumping and not sealed, the soul
	/// is enough, and (for its own active skill) its uses are not spent; in multiplay the skill is
	/// allowed there. With checkEnemy a skill aimed at the enemy needs a living target, with
	/// checkLife a heal needs missing life, with checkPanel a board or time skill needs time to
	/// run.
	/// </summary>
	public bool CheckSkill(int partyNo, MasterDataRTD.ActiveSkillMaster asMaster, bool checkEnemy, bool checkLife, bool checkPanel)
	{
		if (asMaster == null || asMaster.id == 0)
		{
			return false;
		}
		CharacterData cData = Party.GetCharacterData(partyNo);
		if (cData == null || cData.IsJumpping() || cData.CheckState(CharacterData.StateBit.SealSkill))
		{
			return false;
		}
		if (!IsEnoughSoul(Party.Soul, GetCorrectedSkillSoul(asMaster)))
		{
			return false;
		}
		if (asMaster == cData.m_AsMaster && asMaster.limit_num > 0 && cData.GetActiveSkillCount() >= asMaster.limit_num)
		{
			return false;
		}
		if (Singleton<ResidentManager>.Instance.isMultiplay && DontUseInMultiplay(asMaster))
		{
			return false;
		}
		BattleManager battle = BattleManager.GetInstanceIfExists();
		ActiveSkillTypes type = (ActiveSkillTypes)asMaster.type;
		if (checkEnemy)
		{
			switch (type)
			{
			case ActiveSkillTypes.ENEMY_DAMAGE:
			case ActiveSkillTypes.ENEMY_DAMAGE_ATTR:
			case ActiveSkillTypes.ENEMY_DELAY:
				if (battle == null || battle.targetEnemy == null || !battle.targetEnemy.IsAlive())
				{
					return false;
				}
				break;
			}
		}
		if (checkLife && type == ActiveSkillTypes.LIFE_RECOVER)
		{
			if (Party.Life >= Party.GetMaxLife())
			{
				return false;
			}
		}
		if (checkPanel)
		{
			switch (type)
			{
			case ActiveSkillTypes.PANEL_CHANGE:
			case ActiveSkillTypes.PANEL_SHUFFLE:
			case ActiveSkillTypes.TIME_STOP:
				if (battle != null && battle.TimeStopFlg)
				{
					return false;
				}
				break;
			}
		}
		return true;
	}

	// ----- 実行 -----
	/// <summary>
	/// Carries out a skill of unit unitNo (an active skill, or the one a limit skill level fires).
	/// The soul has been paid by the caller.
	/// </summary>
	public void ExecSkill(int unitNo, MasterDataRTD.ActiveSkillMaster asMaster)
	{
		if (asMaster == null)
		{
			return;
		}
		CharacterData cData = Party.GetCharacterData(unitNo);
		BattleManager battle = Singleton<BattleManager>.Instance;
		battle.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_NAME_S, asMaster.name, true);
		ActiveSkillTypes type = (ActiveSkillTypes)asMaster.type;
		switch (type)
		{
		case ActiveSkillTypes.ATTACK_UP:
			m_SkillEffect.InvokeActiveSkill(type, asMaster.id, SkillEffectParam.ParamType.AttackUp, asMaster.num, SkillEffectParam.ActiveTerm.Turn, asMaster.num_01, SkillEffectManager.OverwriteType.GreaterEqual);
			break;
		case ActiveSkillTypes.DEFENCE_UP:
			m_SkillEffect.InvokeActiveSkill(type, asMaster.id, SkillEffectParam.ParamType.DefenceUp, asMaster.num, SkillEffectParam.ActiveTerm.Turn, asMaster.num_01, SkillEffectManager.OverwriteType.GreaterEqual);
			break;
		case ActiveSkillTypes.RECOVERY_UP:
			m_SkillEffect.InvokeActiveSkill(type, asMaster.id, SkillEffectParam.ParamType.RecoveryUp, asMaster.num, SkillEffectParam.ActiveTerm.Turn, asMaster.num_01, SkillEffectManager.OverwriteType.GreaterEqual);
			break;
		case ActiveSkillTypes.LIFE_RECOVER:
			Party.HealLifeSkill(Party.GetMaxLife() * asMaster.num / 100, true);
			break;
		case ActiveSkillTypes.SOUL_GET:
			Party.FluctuationSoul(-asMaster.num);
			UICounterFactory.SoulSubCreate(-asMaster.num, false);
			break;
		case ActiveSkillTypes.ENEMY_DAMAGE:
			battle.AddSkillAttack(asMaster.num, PlayerUnitData.UnitAttribute.NONE);
			break;
		case ActiveSkillTypes.ENEMY_DAMAGE_ATTR:
			{
				int attack = (cData != null) ? Party.GetClassAttack(cData.ActClass) : 0;
				battle.AddSkillAttack(attack * asMaster.num / 100, ConvertServerToClient.ConvertAttribute(asMaster.num_01));
			}
			break;
		case ActiveSkillTypes.ENEMY_DELAY:
			battle.DelayEnemyTurn(asMaster.num, false, true);
			break;
		case ActiveSkillTypes.PANEL_CHANGE:
			Singleton<SelectPanelManager>.Instance.ChangeClassPanel(StyleToPanelClass(asMaster.num), StyleToPanelClass(asMaster.num_01), true);
			break;
		case ActiveSkillTypes.PANEL_SHUFFLE:
			Singleton<SelectPanelManager>.Instance.RandomChangePanel(1);
			break;
		case ActiveSkillTypes.ATTRIBUTE_UP:
			Party.FluctuationAttribute(ConvertServerToClient.ConvertAttribute(asMaster.num_01), asMaster.num);
			break;
		case ActiveSkillTypes.MAX_LIFE_UP:
			m_SkillEffect.InvokeActiveSkill(type, asMaster.id, SkillEffectParam.ParamType.MaxLife_OW, asMaster.num, SkillEffectParam.ActiveTerm.Quest, 0, SkillEffectManager.OverwriteType.Force);
			break;
		case ActiveSkillTypes.CRITICAL:
			m_SkillEffect.InvokeActiveSkill(type, asMaster.id, SkillEffectParam.ParamType.CriticalAttack, Mathf.Max(1, asMaster.num), SkillEffectParam.ActiveTerm.Turn, asMaster.num_01, SkillEffectManager.OverwriteType.Force);
			break;
		case ActiveSkillTypes.DOUBLE_ATTACK:
			m_SkillEffect.InvokeActiveSkill(type, asMaster.id, SkillEffectParam.ParamType.DoubleAttack, Mathf.Max(1, asMaster.num), SkillEffectParam.ActiveTerm.Turn, asMaster.num_01, SkillEffectManager.OverwriteType.Force);
			break;
		case ActiveSkillTypes.TIME_STOP:
			battle.ExecSkillTimeStop(asMaster.num, true);
			break;
		case ActiveSkillTypes.MULTI_ATTACK:
			if (cData != null)
			{
				cData.MultiAttackNum = Mathf.Max(1, asMaster.num);
				cData.m_MultiAttackSkillMasterId = asMaster.id;
				cData.m_MultiAttackName = asMaster.name;
			}
			break;
		case ActiveSkillTypes.ATTRIBUTE_CHANGE:
			Party.ChangeAttribute(asMaster.num_01 + 1, asMaster.num, 0);
			battle.SkillPanel.Open(SkillPanel.UI_TEXT.ATTRIBUTE_CHANGE_S, string.Empty, false);
			break;
		case ActiveSkillTypes.SOUL_FREE:
			m_SoulFreeTurn = Mathf.Max(m_SoulFreeTurn, asMaster.num);
			Party.SoulFreeFlg = (m_SoulFreeTurn > 0);
			break;
		}
		if (cData != null && asMaster == cData.m_AsMaster)
		{
			cData.IncrementActiveSkillCount();
		}
		battle.m_BattleChallengeData.m_Data.Skill = true;
		if (0 <= unitNo && unitNo < battle.m_BattleChallengeData.m_Data.ActiveSkillUseCount.Length)
		{
			battle.m_BattleChallengeData.m_Data.ActiveSkillUseCount[unitNo]++;
		}
		Singleton<UIStatusManager>.Instance.CheckPlayerUI = true;
	}

	private static GlobalDefines.PANEL_ACTION_CLASS StyleToPanelClass(int style)
	{
		switch (style)
		{
		case 1: return GlobalDefines.PANEL_ACTION_CLASS.Sword;
		case 2: return GlobalDefines.PANEL_ACTION_CLASS.Lance;
		case 3: return GlobalDefines.PANEL_ACTION_CLASS.Archer;
		case 4: return GlobalDefines.PANEL_ACTION_CLASS.Magic;
		}
		return GlobalDefines.PANEL_ACTION_CLASS.Heal;
	}

	// ----- ターン -----
	/// <summary>
	/// A turn passed (a step on the field, or a battle turn): the skill buffs and a soul-free run
	/// count down; seals and changed attributes count battle turns only.
	/// </summary>
	public void ProgressTurn(bool battleTurn)
	{
		m_SkillEffect.UpdateOnProgressTurn();
		if (battleTurn)
		{
			Party.ProgressTurn();
		}
		if (m_SoulFreeTurn > 0)
		{
			m_SoulFreeTurn--;
			if (m_SoulFreeTurn == 0)
			{
				Party.SoulFreeFlg = false;
			}
		}
	}

	/// <summary>
	/// A battle is over: buffs that last a battle or some turns end.
	/// </summary>
	public void OnEndBattle()
	{
		m_SkillEffect.OnEndBattle();
	}
}
