using System.Reflection;
using UnityEngine;
using Xunit;
using P = GlobalDefines.PANEL_ACTION_CLASS;

/// <summary>Battle rules in the start's battle scene (MAIN_GAME): the stand-in's quest 1003 puts its golem (1000 life, water, striking each turn, healing 20% once below half and from then on reflecting 20% of each hit) on the first move.</summary>
public class BattleTests : SceneTest
{
	const int Golem = 1003;
	SelectPanelManager m_Board;

	public override void Dispose()
	{
		WayIn.Quest = GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID[0];
		base.Dispose();
	}

	static BattleManager Battle { get { return Singleton<BattleManager>.Instance; } }
	static Enemy Foe { get { return Singleton<EnemyManager>.Instance.GetEncountEnemy(); } }
	bool Waiting { get { return AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateBattle && Battle.IsWaitPartyInput() && m_Board.CanSelect() && !Dialog.IsOpenDialog(); } }

	/// <summary>The quest entered the start's way, its first move tapped: the battle on the enemy it ends on, waiting for the party.</summary>
	void EnterBattle(int quest, bool again = false)
	{
		WayIn.Quest = quest;
		Scenes.Enter("MAIN_GAME");
		Scenes.Step();
		m_Board = Object.FindObjectOfType<SelectPanelManager>();
		Until(() => m_Board.RestoreFinish && m_Board.CanSelect());
		if (!again) Tap(m_Board.m_RightEndPanels[0]);
		Until(() => Waiting);
	}

	static void Tap(SelectPanel panel)
	{
		Touch(panel, "OnButtonDown");
		Touch(panel, "OnButtonUpDragging");
	}

	int m_EnemyBefore, m_PartyBefore;

	/// <summary>Taps a right end panel (either row), the class wanted when one holds it (else a heal), turn by turn until one of that class was tapped; the enemy's and party's life before that turn are kept.</summary>
	void Turn(P want)
	{
		for (P tapped = P.All; tapped != want;)
		{
			Assert.True(Foe.IsAlive() && Party.Life > 0, "enemy " + Foe.Life + ", party " + Party.Life);
			SelectPanel p = System.Array.Find(m_Board.m_RightEndPanels, e => e.PanelData.CharacterClass == want) ?? System.Array.Find(m_Board.m_RightEndPanels, e => e.PanelData.CharacterClass == P.Heal) ?? m_Board.m_RightEndPanels[0];
			tapped = p.PanelData.CharacterClass;
			m_EnemyBefore = Foe.Life;
			m_PartyBefore = Party.Life;
			Tap(p);
			Frames(1);
			Until(() => Waiting || !Foe.IsAlive() || Party.Life == 0);
		}
	}

	[Fact]
	public void APanelOfTheKnightsClassHitsTheWaterEnemyDoubleAHealPanelHealsAndTheEnemyStrikesEachTurn()
	{
		EnterBattle(Golem);
		CharacterData knight = Party.GetCharacterData(0);
		int soul = Party.Soul;
		Turn(P.Sword);
		// The fire knight's attack on a water enemy is doubled; a chain of one class costs no soul.
		Assert.Equal(m_EnemyBefore - 2 * knight.Attack, Foe.Life);
		Assert.Equal(m_PartyBefore - 10, Party.Life);
		Assert.Equal(soul, Party.Soul);
		Assert.Equal(1, Foe.currentActionCnt);
		Turn(P.Magic);
		// No unit of the class: no hit.
		Assert.Equal(m_EnemyBefore, Foe.Life);
		Turn(P.Heal);
		Assert.Equal(System.Math.Min(Party.GetMaxLife(), m_PartyBefore + knight.Heal) - 10, Party.Life);
	}

	[Fact]
	public void ABattleSavedAfterTheEnemyHealedComesBackWithoutHealingTwice()
	{
		EnterBattle(Golem);
		CharacterData knight = Party.GetCharacterData(0);
		for (int was = int.MaxValue; Foe.Life < was;) { was = Foe.Life; Turn(P.Sword); }
		// Below half the heal logic starts and heals 20% of 1000, after the party's turn.
		Assert.True(m_EnemyBefore - 2 * knight.Attack < 500);
		Assert.Equal(m_EnemyBefore - 2 * knight.Attack + 200, Foe.Life);
		int life = Foe.Life, count = Foe.currentActionCnt, gauge = knight.limitPoint;
		// The program started again on the same data folder: the battle comes back as the game saved it.
		EnterBattle(Golem, true);
		knight = Party.GetCharacterData(0);
		Assert.Equal(life, Foe.Life);
		Assert.Equal(count, Foe.currentActionCnt);
		Assert.Equal(gauge, knight.limitPoint);
		// The reflect that came with the heal comes back too: 20% of the hit, after the party's turn, and the strike.
		Turn(P.Sword);
		Assert.Equal(m_PartyBefore - 2 * knight.Attack / 5 - 10, Party.Life);
		while (Foe.Life >= Foe.MaxLife / 2) Turn(P.Sword);
		// Down below half again: the heal entry that already fired does not fire again.
		Assert.Equal(m_EnemyBefore - 2 * knight.Attack, Foe.Life);
		Assert.True(knight.limitPoint > gauge);
	}

	[Fact]
	public void LifeThresholdsFireOnceWhenCrossedAndOneHitOverSeveralTakesTheLastEntry()
	{
		// Quest 1004's golem: below 80% it acts sooner, below 60% it takes soul, below 50% its counter hides.
		EnterBattle(1004);
		Enemy enemy = Foe;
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
	public void AGuardAgainstShortChainsStopsATapAndLetsAChainOfThreeThrough()
	{
		// Quest 1005's golem guards from the battle's start against chains of fewer than three.
		EnterBattle(1005);
		Turn(P.Sword);
		Assert.Equal(m_EnemyBefore, Foe.Life);
		// A drag over the first three panels of the board's path (the top row from its right end, the bottom row back), once one is the knight's.
		System.Collections.Generic.List<SelectPanel> row;
		while (true)
		{
			row = new System.Collections.Generic.List<SelectPanel>();
			for (SelectPanel p = m_Board.m_RightEndPanels[0]; p != null; p = p.LeftPanel) row.Add(p);
			System.Collections.Generic.List<SelectPanel> bottom = new System.Collections.Generic.List<SelectPanel>();
			for (SelectPanel p = m_Board.m_RightEndPanels[1]; p != null; p = p.LeftPanel) bottom.Insert(0, p);
			row.AddRange(bottom);
			row = row.GetRange(0, 3);
			if (row.Exists(p => p.PanelData.CharacterClass == P.Sword)) break;
			Turn(P.Heal);
		}
		int life = Foe.Life;
		Touch(row[0], "OnButtonDown");
		foreach (SelectPanel p in row) Touch(p, "OnButtonHoldDragging");
		Touch(row[2], "OnButtonUpDragging");
		Frames(1);
		Until(() => Waiting);
		Assert.True(Foe.Life < life);
	}

	[Fact]
	public void BuffsKeepTheStrongerOneEndByTurnOrBattleAndMaxLifeFollowsItsSkill()
	{
		EnterBattle(Golem);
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
}
