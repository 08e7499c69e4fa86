using System.Collections.Generic;
using System.Reflection;
using MasterDataRTD;
using UnityEngine;
using Xunit;
using P = GlobalDefines.PANEL_ACTION_CLASS;

/// <summary>Battles on master data made here: a party from ClientData, an enemy on EnemyManager, panels sent through BattlePanelManager.</summary>
public class BattleTests : EngineTest
{
	const int BATTLE_START = 1, LIFE_REDUCE = 2;
	BattlePanelManager m_Panels;

	public BattleTests()
	{
		Scene();
	}

	// What the quest scene holds for a battle: a camera, the start's prefabs (counters), the panels, the battle, its enemy and skills.
	void Scene()
	{
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		Scenes.Register();
		ClientData.m_SelectedQuest = null;
		ClientData.m_ActiveSkillMaster = new ActiveSkillMaster[0];
		m_Panels = Make<BattlePanelManager>("panels");
		Make<BattleManager>("battle");
		Make<LevelPanelManager>("level");
		Make<EnemyManager>("enemies");
		Make<ActiveSkillManager>("active skills");
		Make<LimitSkillManager>("limit skills");
		Make<UIStatusManager>("status");
		Make<PanelSkillManager>("panel skills");
		Make<WayModelManager>("ways");
		Make<LevelCellManager>("cells");
		Make<TreasureManager>("treasures");
		Make<UIManager>("ui").UICamera = Make<Camera>("ui camera");
	}

	static void Set(object o, string field, object value)
	{
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	static UnitData Unit(int style, int attr, int atk, PartySkillMaster ps = null, LimitSkillMaster ls = null)
	{
		UnitMaster um = new UnitMaster { id = style, name = "u", flag_no = style, style = style, attribute = attr, sct_text = "All out!" };
		return new UnitData { unit_id = style, level = 1, master = um, hp = 1000, attack = atk, heal = 100, partySkill = ps, limitSkill = ls };
	}

	static void MakeParty(params UnitData[] units)
	{
		ClientData.m_UnitParty.Clear();
		CharacterData[] members = new CharacterData[units.Length];
		for (int i = 0; i < units.Length; i++)
		{
			ClientData.m_UnitParty.Add(new ClientData.UnitParty { kind = ClientData.UnitParty.E_KIND.PLAYER, unit = units[i] });
			members[i] = new CharacterData();
			members[i].Init(units[i]);
		}
		ClientData.m_BattleParty = members;
		Make<GameManager>("quest");
		Engine.Step();
	}

	static EnemyUnitMaster Foe(int life, int atk, int turn, int attr = 1, uint logic = 0)
	{
		return new EnemyUnitMaster { id = 10 + turn, name = "foe", model = "foe", life = life, attack = atk, turn = turn, attribute = attr, type = 1, ui = 1, logic_group_id = logic };
	}

	static void Logics(params LogicData[] entries)
	{
		Singleton<LevelPanelManager>.Instance.levelDataMaster = new LevelDataMaster { logic_group_data = new[] { new LogicGroupData { logic_group_id = 7, logic_data = entries } } };
	}

	static LogicData When(int trigger, int param, params int[] actions)
	{
		ActionData[] a = new ActionData[actions.Length / 2];
		for (int i = 0; i < a.Length; i++) a[i] = new ActionData { action_type = actions[2 * i], action_param_0 = (uint)actions[2 * i + 1] };
		return new LogicData { trigger_type = trigger, trigger_param = param, action_data = a };
	}

	static Enemy Spawn(EnemyUnitMaster m, SaveGameRestore restore = null)
	{
		ClientData.m_EnemyUnitMaster = new[] { m };
		ClientData.m_Enemies = null;
		Enemy enemy = Make<Enemy>("enemy");
		enemy.Init(m.id, false, null);
		if (restore != null) enemy.SetupStatusAll(restore, true);
		Singleton<EnemyManager>.Instance.SetCurrentBattleEnemy(enemy);
		Frames(20);
		Assert.True(Singleton<BattleManager>.Instance.IsWaitPartyInput());
		return enemy;
	}

	void Send(params P[] chain)
	{
		m_Panels.SendClassPanels(chain, chain.Length);
		Frames(120);
	}

	[Fact]
	public void APanelTurnPaysSoulDealsClassDamageHealsAndTheEnemyStrikesWhenItsCountRunsOut()
	{
		MakeParty(Unit(1, 2, 200), Unit(2, 1, 300));
		int max = Party.GetMaxLife();
		Enemy enemy = Spawn(Foe(5000, 600, 1, 3));
		Send(P.Sword, P.Sword, P.Lance);
		// Fire knight on a water enemy: 200 x 2 panels x 1.1 (one link) x 2 (weak); the lancer 300.
		Assert.Equal(5000 - 880 - 300, enemy.Life);
		Assert.Equal(Party.SOUL_START - 1, Party.Soul);
		Assert.Equal(max - 600, Party.Life);
		Assert.Equal(1, enemy.currentActionCnt);
		Send(P.Heal, P.Heal);
		// Heal power (100 + 100) x 2 panels x 1.1, then the enemy strikes again; one class costs no soul.
		Assert.Equal(max - 600 + 440 - 600, Party.Life);
		Assert.Equal(Party.SOUL_START - 1, Party.Soul);
		Send(P.Heal);
		Assert.Equal(max - 760 + 200 - 600, Party.Life);
		Assert.True(Singleton<BattleManager>.Instance.IsWaitPartyInput());
	}

	[Fact]
	public void TheEnemySwitchesToReflectBelowHalfLifeAndSendsTheDamageBackAfterThePartysTurn()
	{
		MakeParty(Unit(1, 1, 300));
		Logics(When(BATTLE_START, 0, (int)Enemy.AttackPattern.DELAY, 1), When(LIFE_REDUCE, 50, (int)Enemy.AttackPattern.REFLECT, 50));
		int max = Party.GetMaxLife();
		Enemy enemy = Spawn(Foe(1000, 100, 2, 1, 7));
		Assert.Equal(3, enemy.currentActionCnt);
		Send(P.Sword);
		Assert.Equal(2, enemy.currentActionCnt);
		Send(P.Sword);
		// Below half the delay goes with its logic, so the enemy strikes at once.
		Assert.True(enemy.attackLogicManager.IsFindAttackPattern(Enemy.AttackPattern.REFLECT));
		Assert.False(enemy.attackLogicManager.IsFindAttackPattern(Enemy.AttackPattern.DELAY));
		Assert.Equal(max - 100, Party.Life);
		Assert.Equal(2, enemy.currentActionCnt);
		Send(P.Sword);
		Assert.Equal(100, enemy.Life);
		Assert.Equal(max - 100 - 150, Party.Life);
		Assert.Equal(1, enemy.currentActionCnt);
	}

	[Fact]
	public void LifeThresholdsFireOnceWhenCrossedAndOneHitOverSeveralTakesTheLastEntry()
	{
		MakeParty(Unit(1, 1, 300));
		Logics(When(LIFE_REDUCE, 80, (int)Enemy.AttackPattern.QUICK, 1), When(LIFE_REDUCE, 60, (int)Enemy.AttackPattern.DOWN_SOUL, 1), When(LIFE_REDUCE, 50, (int)Enemy.AttackPattern.INVISIBLE, 0));
		Enemy enemy = Spawn(Foe(1000, 0, 9, 1, 7));
		enemy.AddDamage(100);
		Assert.Equal(-1, enemy.logicTrigger.logicDataIndex);
		enemy.AddDamage(150);
		Assert.Equal(0, enemy.logicTrigger.logicDataIndex);
		enemy.attackLogicManager.ClearAtkLogics();
		enemy.AddDamage(10);
		Assert.Null(enemy.attackLogicManager.GetAttackPatterns());
		enemy.AddDamage(300);
		Assert.Equal(2, enemy.logicTrigger.logicDataIndex);
		Assert.Equal(new[] { Enemy.AttackPattern.INVISIBLE }, enemy.attackLogicManager.GetAttackPatterns());
	}

	[Fact]
	public void AComboGuardStopsTheFirstHitsAndAShortChainAgainstAMoreGuard()
	{
		MakeParty(Unit(1, 1, 200), Unit(1, 1, 200));
		Logics(When(BATTLE_START, 0, (int)Enemy.AttackPattern.GUARD_COMBO_LESS, 1));
		Enemy enemy = Spawn(Foe(5000, 0, 9, 1, 7));
		Send(P.Sword);
		// The first of the two knights' hits is guarded.
		Assert.Equal(5000 - 200, enemy.Life);
		Logics(When(BATTLE_START, 0, (int)Enemy.AttackPattern.GUARD_COMBO_MORE, 3));
		enemy = Spawn(Foe(5000, 0, 8, 1, 7));
		Send(P.Sword, P.Sword);
		Assert.Equal(5000, enemy.Life);
		Send(P.Sword, P.Sword, P.Sword);
		// A chain of three gets through: each knight 200 x 3 panels x 1.2 (two links).
		Assert.Equal(5000 - 2 * (200 * 3 * 12 / 10), enemy.Life);
	}

	[Fact]
	public void ALimitSkillFromItsDialogSpendsGaugeAndSoulAndBuffsTheNextAttack()
	{
		ClientData.m_ActiveSkillMaster = new[] { new ActiveSkillMaster { id = 101, name = "Rage", type = (int)ActiveSkillManager.ActiveSkillTypes.ATTACK_UP, num = 50, num_01 = 1, soul = 3 } };
		MakeParty(Unit(1, 1, 200, null, new LimitSkillMaster { id = 5, skill_id_00 = 101, gauge_00 = 30 }));
		Enemy enemy = Spawn(Foe(10000, 0, 9));
		CharacterData knight = Party.GetCharacterData(0);
		Assert.False(Singleton<LimitSkillManager>.Instance.CheckUseAnySkill(0));
		Send(P.Sword, P.Sword, P.Sword);
		Assert.Equal(30, knight.limitPoint);
		Assert.True(Singleton<LimitSkillManager>.Instance.CheckUseAnySkill(0));
		GameObject go = new GameObject("limit dialog", typeof(Animation));
		go.SetActive(false);
		UILimitSkillDialog dlg = go.AddComponent<UILimitSkillDialog>();
		dlg.m_DataSet = new[] { new UILimitSkillDialog.DataSet(), new UILimitSkillDialog.DataSet(), new UILimitSkillDialog.DataSet() };
		dlg.m_CostGauge = dlg.m_CostSoul = dlg.m_SkillDesc = dlg.m_SkillName = Make<UILabel>("label");
		go.SetActive(true);
		dlg.Open(0);
		Frames(2);
		dlg.ExecSkill();
		Frames(60);
		Assert.True(dlg.IsClose());
		Assert.Equal(0, knight.limitPoint);
		Assert.Equal(Party.SOUL_START - 3, Party.Soul);
		Assert.True(Singleton<BattleManager>.Instance.IsWaitPartyInput());
		Send(P.Sword);
		Send(P.Sword);
		// 200 x 3 x 1.2 before the skill, 200 x 1.5 for the one turn it lasts, then 200; the gauge refills to 20 of 30.
		Assert.Equal(10000 - 720 - 300 - 200, enemy.Life);
		go.SetActive(true);
		dlg.Open(0);
		Frames(2);
		dlg.ExecSkill();
		Frames(2);
		Assert.True(Dialog.IsOpenDialog());
		Assert.Equal(Party.SOUL_START - 3, Party.Soul);
	}

	[Fact]
	public void ASerialKillerPartySkillRaisesAttackPerDefeatUntilThePartyIsHit()
	{
		MakeParty(Unit(1, 1, 200, new PartySkillMaster { id = 3, name = "Hunt", type = (int)PassiveSkillManager.PassiveSkillType.SERIAL_KILLER, num = 10, num_01 = 3 }));
		Enemy first = Spawn(Foe(100, 0, 9));
		Send(P.Sword);
		Assert.False(first.IsAlive());
		Enemy second = Spawn(Foe(1000, 50, 1));
		// One defeat in the series: +10%; the enemy's strike ends the series.
		Send(P.Sword);
		Assert.Equal(1000 - 220, second.Life);
		Send(P.Sword);
		Assert.Equal(1000 - 220 - 200, second.Life);
	}

	static CutInAnimation Banner(Transform parent)
	{
		CutInAnimation b = new GameObject("banner", typeof(Animation)).AddComponent<CutInAnimation>();
		b.transform.parent = parent;
		b.CutInBG = new List<UISprite>();
		for (int i = 0; i < 2; i++) b.CutInBG.Add(new GameObject("bg", typeof(Animation)).AddComponent<UISprite>());
		b.CutInLabel = new GameObject("text").AddComponent<UILabel>();
		return b;
	}

	[Fact]
	public void UnderACriticalSkillTheAttackersCutInPlaysBeforeTheirCriticalHits()
	{
		ClientData.m_ActiveSkillMaster = new[] { new ActiveSkillMaster { id = 102, name = "Focus", type = (int)ActiveSkillManager.ActiveSkillTypes.CRITICAL, num_01 = 1 } };
		GameObject root = new GameObject("cutin");
		root.SetActive(false);
		CutInDirector director = root.AddComponent<CutInDirector>();
		director.m_CutIn_Leader = Banner(root.transform);
		director.m_CutIn_Other = new[] { Banner(root.transform), Banner(root.transform), Banner(root.transform), Banner(root.transform) };
		director.m_CutIn_Vertical = new CutInAnimation_Vertical[0];
		root.SetActive(true);
		MakeParty(Unit(2, 1, 300), Unit(1, 1, 200));
		Enemy enemy = Spawn(Foe(5000, 0, 9));
		Singleton<ActiveSkillManager>.Instance.ExecSkill(1, ClientData.m_ActiveSkillMaster[0]);
		m_Panels.SendClassPanels(new[] { P.Sword }, 1);
		Frames(10);
		CutInAnimation banner = director.m_CutIn_Other[0];
		Assert.True(banner.gameObject.activeSelf);
		Assert.Equal("All out!", banner.CutInLabel.text);
		Assert.False(director.m_CutIn_Other[1].gameObject.activeSelf);
		Assert.Equal(5000, enemy.Life);
		Frames(120);
		// The knight's critical hit: 200 x 1.5.
		Assert.Equal(5000 - 300, enemy.Life);
		Assert.False(banner.gameObject.activeSelf);
		Assert.Equal(CutInDirector.E_CUTIN_STATE.NONE, director.m_eCutInState);
	}

	[Fact]
	public void ABattleSavedAfterTheEnemyHealedComesBackWithoutHealingTwice()
	{
		MakeParty(Unit(1, 1, 300, null, new LimitSkillMaster { id = 5 }), Unit(3, 1, 100));
		Logics(When(LIFE_REDUCE, 50, (int)Enemy.AttackPattern.LIFE_HEAL, 40));
		Enemy enemy = Spawn(Foe(1000, 0, 9, 1, 7));
		Send(P.Sword);
		Send(P.Sword);
		// Below half the heal logic starts and heals 40% of 1000 once, after the party's turn.
		Assert.Equal(1000 - 600 + 400, enemy.Life);
		SaveGameRestore save = new SaveGameRestore();
		save.m_EnemyLifeMax = enemy.MaxLife;
		save.m_EnemyLifeNow = enemy.Life;
		save.m_EnemyTurn = enemy.currentActionCnt;
		save.m_EnemyAtkLogicGroupIndex = enemy.logicTrigger.logicDataIndex;
		save.m_EnemyHealLogicGroupIndex = enemy.logicTrigger.HealLogicDataIndex;
		save.m_EnemyAtkLogics = enemy.attackLogicManager.GetContinuousAttakPatternsRestore();
		save.m_EnemyAtkLogicParams = enemy.attackLogicManager.GetAttackLogicRestoreParams();
		save.m_LogicsAtkEnhances = enemy.attackLogicManager.GetAttackEnhancesOnRestore();
		save.m_MemberRestoreData[0] = new UnitRestoreData();
		save.m_MemberRestoreData[0].Save(Party.GetCharacterData(0));
		SaveGameRestore restore = LitJson.JsonMapper.ToObject<SaveGameRestore>(LitJson.JsonMapper.ToJson(save));

		Engine.Reset();
		new GameObject("SceneManager").AddComponent<ApplicationRTD.SceneManager>().LoadResident();
		Scene();
		MakeParty(Unit(1, 1, 300, null, new LimitSkillMaster { id = 5 }), Unit(3, 1, 100));
		Logics(When(LIFE_REDUCE, 50, (int)Enemy.AttackPattern.LIFE_HEAL, 40));
		restore.m_MemberRestoreData[0].Restore(Party.GetCharacterData(0));
		enemy = Spawn(Foe(1000, 0, 9, 1, 7), restore);
		Assert.Equal(800, enemy.Life);
		Assert.Equal(save.m_EnemyTurn, enemy.currentActionCnt);
		Send(P.Archer);
		Send(P.Sword);
		// Down below half again: the heal entry that already fired does not fire again.
		Assert.Equal(800 - 100 - 300, enemy.Life);
		Assert.Equal(20 + 10, Party.GetCharacterData(0).limitPoint);
	}

	[Fact]
	public void BuffsKeepTheStrongerOneEndByTurnOrBattleAndMaxLifeFollowsItsSkill()
	{
		MakeParty(Unit(1, 1, 200));
		int max = Party.GetMaxLife();
		SkillEffectManager fx = Singleton<ActiveSkillManager>.Instance.skillEffect;
		ActiveSkillManager.ActiveSkillTypes up = ActiveSkillManager.ActiveSkillTypes.ATTACK_UP;
		fx.InvokeActiveSkill(up, 0, SkillEffectParam.ParamType.AttackUp, 50, SkillEffectParam.ActiveTerm.Turn, 1, SkillEffectManager.OverwriteType.GreaterEqual);
		fx.InvokeActiveSkill(up, 0, SkillEffectParam.ParamType.AttackUp, 30, SkillEffectParam.ActiveTerm.Turn, 3, SkillEffectManager.OverwriteType.GreaterEqual);
		Assert.Equal(50, fx.GetParamTotal(SkillEffectParam.ParamType.AttackUp));
		fx.InvokeActiveSkill(ActiveSkillManager.ActiveSkillTypes.MAX_LIFE_UP, 0, SkillEffectParam.ParamType.MaxLife_OW, 200, SkillEffectParam.ActiveTerm.Battle);
		fx.InvokeActiveSkill(ActiveSkillManager.ActiveSkillTypes.MAX_LIFE_UP, 0, SkillEffectParam.ParamType.MaxLife_OW, 300, SkillEffectParam.ActiveTerm.Battle);
		Assert.Equal(max + 300, Party.GetMaxLife());
		fx.UpdateOnProgressTurn();
		Assert.Equal(0, fx.GetParamTotal(SkillEffectParam.ParamType.AttackUp));
		fx.OnEndBattle();
		Assert.Equal(max, Party.GetMaxLife());
	}

	[Fact]
	public void PanelsSentWhileTimeStandsStillPileUpIntoOneAttackWhenItRunsAgain()
	{
		ActiveSkillMaster stop = new ActiveSkillMaster { id = 103, name = "Stop", type = (int)ActiveSkillManager.ActiveSkillTypes.TIME_STOP, num = 2 };
		ClientData.m_ActiveSkillMaster = new[] { stop };
		MakeParty(Unit(1, 1, 200));
		int life = Party.Life;
		Enemy enemy = Spawn(Foe(5000, 100, 1));
		Singleton<ActiveSkillManager>.Instance.ExecSkill(0, stop);
		Singleton<BattleManager>.Instance.ChangeSeqToUseActiveSkill(true);
		Assert.False(Singleton<ActiveSkillManager>.Instance.CheckSkill(0, stop, true, true, true));
		m_Panels.SendClassPanelsAdd(new[] { P.Sword, P.Sword }, 2);
		Frames(30);
		m_Panels.SendClassPanelsAdd(new[] { P.Sword }, 1);
		Frames(30);
		Assert.Equal(5000, enemy.Life);
		Frames(150);
		// All three panels as one attack (one link in the first chain), then the enemy's one turn.
		Assert.Equal(5000 - 200 * 3 * 11 / 10, enemy.Life);
		Assert.Equal(life - 100, Party.Life);
		Assert.False(Singleton<BattleManager>.Instance.TimeStopFlg);
	}
}
