using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The battle scene (MAIN_GAME) as the start builds it, with a quest ordered (the first tutorial quest unless chosen), played with a user's taps.</summary>
public class BattleSceneTests : SceneTest
{
	const int WalkFrames = 60;
	SelectPanelManager m_Board;
	bool m_Continue;	// a fallen party continues

	public override void Dispose()
	{
		WayIn.Quest = GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID[0];
		WayIn.SignedUp = null;
		base.Dispose();
	}

	static bool InBattle { get { return AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateBattle; } }

	void EnterQuest(int quest = 80000)
	{
		WayIn.Quest = quest;
		Enter("MAIN_GAME");
		m_Board = Object.FindObjectOfType<SelectPanelManager>();
		Until(() => m_Board.RestoreFinish && m_Board.CanSelect());
	}

	/// <summary>A tap on a panel (down and up on it): on the field it moves the party, in a battle it sends a chain of one.</summary>
	static void Tap(SelectPanel panel)
	{
		Touch(panel, "OnButtonDown");
		Touch(panel, "OnButtonUpDragging");
	}

	/// <summary>Taps the first panel whenever the board takes one (and continues a fallen party), until done; fails past the frame cap.</summary>
	void PlayUntil(System.Func<bool> done)
	{
		for (int frames = 0; !done(); )
		{
			Assert.True(Within(ref frames), "waited in vain: soul " + Party.Soul + ", life " + Party.Life + " seq " + typeof(BattleManager).GetField("m_Sequence", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<BattleManager>.Instance) + " clear " + typeof(SelectPanelManager).GetField("selectedPanelClearIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_Board) + " can " + m_Board.CanSelect() + " enemy " + Singleton<EnemyManager>.Instance.GetEncountEnemy()?.Life);
			if (m_Continue && ContinueDialog() != null) TapButton1(ContinueDialog());
			// A tap whenever the board takes one: the field takes none while the party walks.
			if (m_Board.CanSelect() && !Dialog.IsOpenDialog() && (!InBattle || Singleton<BattleManager>.Instance.IsWaitPartyInput()))
				Tap(m_Board.m_RightEndPanels[0]);
			Frames(1);
		}
	}

	[Fact]
	public void AQuestIsPlayedThroughItsBattlesAndBossToItsResultInTheMenu()
	{
		EnterQuest(1001);
		// Quest 1001's level data uses the enemy table of enemies 1-3: the server's order places them
		// on the map's enemy cells.
		Enemy[] enemies = Object.FindObjectsOfType<Enemy>();
		Assert.All(enemies, e => Assert.InRange(e.EnemyID, 1, 3));
		Assert.All(ClientData.m_LastGetEnemyInfo, i => Assert.Contains(enemies, e => e.CellIndexX == i.x && e.CellIndexY == i.y));
		m_Continue = true;
		long money = ClientData.m_ComPlayerData.game_money;
		// A move that ends on an enemy starts the battle; chains beat it and the field comes back.
		PlayUntil(() => InBattle);
		Enemy met = Singleton<EnemyManager>.Instance.GetEncountEnemy();
		int soul = Party.Soul;
		Assert.False(m_Board.IsFieldMode());
		PlayUntil(() => !InBattle);
		Assert.True(m_Board.IsFieldMode());
		// The beaten enemy's soul goes to the party's (chains of one panel cost none) and to the battle's winnings.
		Assert.Equal(soul + met.m_EnemyData.Soul, Party.Soul);
		Assert.Equal((uint)met.m_EnemyData.Soul, ClientData.m_GotSoul);
		Until(() => m_Board.CanSelect());
		// Past the boss line the boss appears; beaten, the clear goes to the server and the menu shows the result.
		PlayUntil(() => Singleton<EnemyManager>.Instance.GetEncountEnemy() != null && Singleton<EnemyManager>.Instance.GetEncountEnemy().IsBoss);
		PlayUntil(() => Application.loadedLevelName == "MAIN_MENU");
		Until(() => MainMenu.Instance != null && MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_RESULT);
		Assert.True(ClientData.m_BattleWin);
		Assert.False(SaveDataManager.CheckGameRestoreActive());	// nothing left to resume
		Assert.Equal(1001, ClientData.m_QuestResult[0].m_QuestID);
		Assert.True(ClientData.m_QuestResult[0].m_GetMoney > 0);
		Assert.Equal(money + ClientData.m_QuestResult[0].m_GetMoney, ClientData.m_ComPlayerData.game_money);
	}

	[Fact]
	public void AQuestsChallengesMetAreSentWithItsClearAndShownClearedInItsInformation()
	{
		// Quest 1001's challenges: no continue, no skill; a long-time player's party of four plays it with panels only.
		LongTimePlayer(GlobalDefines.MainUnitNumber[0], 3);
		EnterQuest(1001);
		PlayUntil(() => Application.loadedLevelName == "MAIN_MENU");
		Assert.Equal(new[] { 1, 2 }, ClientData.m_QuestResult[0].m_ChallengeID);
		// The program started again: the quest ordered again shows them cleared, from the server's records.
		ClientData.m_PlayerLogin = null;
		Enter("MAIN_GAME");
		Until(() => Singleton<BattleMenuManager>.Instance != null && Object.FindObjectOfType<SelectPanelManager>().CanSelect());
		Tap("MenuButton");
		Tap("InformationButton");
		UIQuestInformation info = Object.FindObjectOfType<UIQuestInformation>();
		Assert.Equal("Clear without a skill", info.ChallengeText[1].text);
		Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(info.ChallengeClear, c => c.activeSelf));
		Tap("CloseButton");
		Assert.True(Singleton<BattleMenuManager>.Instance.IsCloseAll() && Object.FindObjectOfType<SelectPanelManager>().CanSelect());
	}

	[Fact]
	public void ALitUnitIconTappedOpensItsSkillWhoseUsePaysTheSoulAndHitsTheEnemy()
	{
		EnterQuest(1001);
		PlayUntil(() => InBattle && Singleton<BattleManager>.Instance.IsWaitPartyInput() && Party.Soul >= 3);
		// The leader's Flame Strike (200 damage for 3 soul) lights its icon while the party may act.
		UICharacterIcon icon = UIIconManager.Instance.charaIcon[0];
		Frames(1);
		Assert.True(icon.EffectSprite.alpha > 0f);
		Tap(icon.m_ButtonCollider.gameObject);
		UISkillDialog dialog = Singleton<ActiveSkillManager>.Instance.Dialog;
		Assert.False(dialog.IsClose());
		Enemy enemy = Singleton<EnemyManager>.Instance.GetEncountEnemy();
		int soul = Party.Soul, life = enemy.Life;
		// While it is open a panel's touch plays no turn; its close button gives the board back.
		Tap(m_Board.m_RightEndPanels[0]);
		Assert.True(Singleton<BattleManager>.Instance.IsWaitPartyInput() && enemy.Life == life);
		Tap("SkillCloseButton");
		Assert.True(dialog.IsClose() && m_Board.CanSelect());
		Tap(icon.m_ButtonCollider.gameObject);
		Tap("SkillUseButton");
		Assert.Equal(soul - 3, Party.Soul);
		Assert.Equal(System.Math.Max(0, life - 200), enemy.Life);
		Assert.Equal(1, Party.GetCharacterData(0).GetActiveSkillCount());
		Until(() => dialog.IsClose() && (Singleton<BattleManager>.Instance.IsWaitPartyInput() || !InBattle));
	}

	[Fact]
	public void AUnitWithOnlyALimitSkillOpensItFromItsIconOnceItsGaugeFills()
	{
		// A long-time player's Valkyrie (no active skill; a limit skill of 500 damage at a gauge of 100, 200 or 300, ten attacks a level) in the party's second place;
		// quest 1005's golem guards against chains shorter than three, so the party's taps fill the gauge without beating it.
		LongTimePlayer(6, 1);
		EnterQuest(1005);
		m_Continue = true;
		LimitSkillManager limit = Singleton<LimitSkillManager>.Instance;
		PlayUntil(() => InBattle && Singleton<BattleManager>.Instance.IsWaitPartyInput() && limit.CheckUseAnySkill(1));
		GameObject icon = UIIconManager.Instance.charaIcon[1].m_ButtonCollider.gameObject;
		Tap(icon);
		Assert.False(limit.Dialog.IsClose());
		Enemy enemy = Singleton<EnemyManager>.Instance.GetEncountEnemy();
		int life = enemy.Life, gauge = Party.GetCharacterData(1).limitPoint;
		// While it is open a panel's touch plays no turn; its close button shuts it and gives the board back.
		Tap(m_Board.m_RightEndPanels[0]);
		Assert.True(Singleton<BattleManager>.Instance.IsWaitPartyInput() && enemy.Life == life);
		Tap("LimitSkillCloseButton");
		Until(() => limit.Dialog.IsClose());
		Assert.True(m_Board.CanSelect());
		Tap(icon);
		Until(() => !limit.Dialog.GetComponent<Animation>().isPlaying);	// its opening played, it takes a tap
		// The page buttons show each level's frame, lit as far as the gauge reaches (a level per 100 points).
		UILimitSkillDialog.DataSet[] levels = limit.Dialog.m_DataSet;
		for (int page = 2; page <= 3; page++)
		{
			Tap("LimitSkillPage" + page);
			Assert.All(levels, l => Assert.Equal(l == levels[page - 1], l.m_Frame.activeSelf));
			Assert.Equal(gauge >= page * 100, levels[page - 1].m_ButtonColored.activeSelf);
		}
		// The first level's, lit, fires it.
		Tap("LimitSkillPage1");
		Assert.True(levels[0].m_Frame.activeSelf && !levels[1].m_Frame.activeSelf);
		Tap("ButtonColored0");
		Until(() => limit.Dialog.IsClose() && (Singleton<BattleManager>.Instance.IsWaitPartyInput() || !InBattle));
		Assert.Equal(System.Math.Max(0, life - 500), enemy.Life);
		Assert.Equal(gauge - 100, Party.GetCharacterData(1).limitPoint);
		// The skill played out with the golem alive, the board takes the party's next chain: its attack plays.
		Assert.True(enemy.IsAlive() && m_Board.CanSelect());
		ChainAll();
		Assert.False(Singleton<BattleManager>.Instance.IsWaitPartyInput());
		// The second level's gauge, part full when the dialog first opened, shows full once the gauge reaches it.
		PlayUntil(() => InBattle && Singleton<BattleManager>.Instance.IsWaitPartyInput() && Party.GetCharacterData(1).limitPoint >= 200);
		Tap(icon);
		Until(() => !limit.Dialog.GetComponent<Animation>().isPlaying);
		Assert.True(levels[1].m_GaugeBar.enabled && !levels[1].m_GaugeTop.activeSelf);
		Assert.Equal(levels[0].m_GaugeBar.transform.localScale, levels[1].m_GaugeBar.transform.localScale);
	}

	/// <summary>What a resumed quest must show again: the party's cell, soul and life, the panels and the enemies on the map.</summary>
	string Snapshot()
	{
		string state = LevelCellManager.Instance.CurrentX + "," + LevelCellManager.Instance.CurrentY + " soul " + Party.Soul + " life " + Party.Life + " panels";
		foreach (SelectPanel p in m_Board.GetPanels) state += " " + p.PanelData.CharacterClass + "/" + p.PanelData.WayIndex;
		state += " enemies";
		foreach (Enemy e in Singleton<EnemyManager>.Instance.enemyList) if (e.IsAlive()) state += " " + e.EnemyID + "@" + e.CellIndexX + "," + e.CellIndexY + ":" + e.Level + " " + e.Life + "/" + e.MaxLife;
		return state;
	}

	[Fact]
	public void AQuestLeftAfterTwoMovesIsResumedAsItWas()
	{
		EnterQuest(1001);
		// Two moves: the second ends on an enemy.
		for (int move = 0; move < 2; move++)
		{
			Tap(m_Board.m_RightEndPanels[0]);
			Frames(WalkFrames);
			Until(() => m_Board.CanSelect() || InBattle);
		}
		Assert.True(InBattle);
		// In the battle a move ended in, the party's turn is saved too: the enemy's life after a chain.
		PlayUntil(() => InBattle && Singleton<BattleManager>.Instance.IsWaitPartyInput() && Singleton<EnemyManager>.Instance.GetEncountEnemy().Life < Singleton<EnemyManager>.Instance.GetEncountEnemy().MaxLife);
		string left = Snapshot();
		Assert.True(ClientData.m_Battling);
		// The program started again on the same data folder: the quest scene comes back as saved.
		Scenes.Enter("MAIN_GAME");
		Scenes.Step();
		m_Board = Object.FindObjectOfType<SelectPanelManager>();
		Until(() => m_Board.RestoreFinish && m_Board.CanSelect() && Singleton<BattleManager>.Instance.IsWaitPartyInput());
		Assert.Equal(left, Snapshot());
	}

	/// <summary>A long-time player: the stand-in server gives the signed-up player units of the kind (they fill the party's next slots).</summary>
	void LongTimePlayer(int unit, int count) { WayIn.SignedUp = id => Server.GiveUnits(id, unit, count); }

	[Fact]
	public void TheLastQuestsFarewellPlaysEveryPhaseToItsEnd()
	{
		LongTimePlayer(GlobalDefines.MainUnitNumber[0], 3);
		EnterQuest(9900);
		Assert.Equal(4, Party.GetUnitNum());
		UISprite mask = SceneKit.Get<UISprite>(Singleton<GameManager>.Instance, "m_ScreenMask");
		Assert.False(mask.enabled);
		// The first move is the farewell's first phase: the screen flashes white and fades from it.
		Tap(m_Board.m_RightEndPanels[0]);
		Assert.True(mask.enabled);
		Assert.Equal(new Color(1f, 1f, 1f, mask.color.a), mask.color);
		Assert.InRange(mask.color.a, 0.9f, 1f);
		// Each move a phase; every second one a member's cut-in and its icon deleted, from the fourth down to the leader.
		PlayUntil(() => LastQuestManager_V990.Instance.m_FinishLastQuest);
		Assert.All(UIIconManager.Instance.charaIcon, i => Assert.Equal(i.PartyNumber < 4, i.m_IconDeleteEffect.gameObject.activeSelf));
		Assert.True(Party.GetLeaderUnit().m_DeleteEffect_03.isPlaying);
	}

	/// <summary>The first panel from the right a finger can reach (a tutorial locks some for its first turns) whose road ends on an enemy, else the first it can reach.</summary>
	SelectPanel Unlocked()
	{
		SelectPanel first = null;
		foreach (SelectPanel end in m_Board.m_RightEndPanels)
			for (SelectPanel p = end; p != null; p = p.LeftPanel)
				if (p.PanelData.LockCancelTurn <= m_Board.turnCount)
				{
					if (EndsOnEnemy(p.PanelData)) return p;
					first = first ?? p;
				}
		return first;
	}

	/// <summary>Whether the panel's road, walked from the party's cell as the field lays it, ends on a living enemy.</summary>
	static bool EndsOnEnemy(Panel panel)
	{
		LevelCellManager cells = LevelCellManager.Instance;
		int x = cells.CurrentX, y = cells.CurrentY;
		for (int i = 0; i < panel.Way.StepNum; i++)
		{
			int dx, dy;
			PanelWay.GetStepOffset(panel.Way.GetNextWay(i), out dx, out dy);
			int nx = x + dx, ny = y + dy;
			if (ny < 0 || ny >= cells.SizeY) break;
			cells.AlignLevelCell(ref nx, ref ny);
			x = nx;
			y = ny;
		}
		Enemy enemy = Singleton<EnemyManager>.Instance.GetEnemy(x, y);
		return enemy != null && enemy.IsAlive();
	}

	/// <summary>A drag through every panel: the top row from its right end, then the bottom row back.</summary>
	void ChainAll()
	{
		System.Collections.Generic.List<SelectPanel> path = new System.Collections.Generic.List<SelectPanel>();
		for (SelectPanel p = m_Board.m_RightEndPanels[0]; p != null; p = p.LeftPanel) if (!p.PanelData.Lock) path.Add(p);
		System.Collections.Generic.List<SelectPanel> bottom = new System.Collections.Generic.List<SelectPanel>();
		for (SelectPanel p = m_Board.m_RightEndPanels[1]; p != null; p = p.LeftPanel) if (!p.PanelData.Lock) bottom.Insert(0, p);
		path.AddRange(bottom);
		Touch(path[0], "OnButtonDown");
		foreach (SelectPanel p in path) Touch(p, "OnButtonHoldDragging");
		Touch(path[path.Count - 1], "OnButtonUpDragging");
	}

	/// <summary>
	/// Plays a tutorial quest until the scene changes: each message answered by its OK, on the field
	/// (once it has stayed ready for a frame, as a message may open then) the panel a finger points at
	/// tapped, else one not locked, in the battle the unit icon a finger points at tapped and its skill used
	/// (the finger goes to the dialog, then away), else a chain of every panel unless turn takes the party's turn.
	/// Gives the skills used.
	/// </summary>
	int FollowArrows(System.Func<bool> turn)
	{
		int skills = 0;
		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		TutoArrowBattle finger = SceneKit.Get<TutoArrowBattle>(tutorial, "m_Finger");
		for (int frames = 0; Application.loadedLevelName == "MAIN_GAME"; )
		{
			Assert.True(Within(ref frames), "waited in vain at " + tutorial.getPhase + ", soul " + Party.Soul);
			if (!TutorialManager.m_TutoDialog.IsClosed()) Tap(TutorialManager.m_TutoDialog.GetComponentInChildren<UIButtonMessage>().gameObject);
			else if (m_Board.CanSelect() && !InBattle)
			{
				Frames(1);
				if (Application.loadedLevelName != "MAIN_GAME" || !m_Board.CanSelect() || !TutorialManager.m_TutoDialog.IsClosed()) continue;
				Tap((finger.gameObject.activeSelf ? SceneKit.Get<Transform>(finger, "m_Target").GetComponent<SelectPanel>() : null) ?? Unlocked());
				Frames(WalkFrames);
			}
			else if (InBattle && finger.gameObject.activeSelf && Singleton<BattleManager>.Instance.IsWaitPartyInput() && SceneKit.Get<Transform>(finger, "m_Target").GetComponent<UICharacterIcon>() is UICharacterIcon icon)
			{
				Enemy enemy = Singleton<EnemyManager>.Instance.GetEncountEnemy();
				int life = enemy.Life;
				// The lesson keeps the board off till the skill is used; another lit icon opens nothing.
				Assert.False(m_Board.CanSelect());
				UICharacterIcon leader = UIIconManager.Instance.charaIcon[0];
				if (icon != leader)
				{
					Tap(leader.m_ButtonCollider.gameObject);
					Assert.True(Singleton<ActiveSkillManager>.Instance.Dialog.IsClose());
					Assert.Same(icon.transform, SceneKit.Get<Transform>(finger, "m_Target"));
				}
				Tap(icon.m_ButtonCollider.gameObject);
				Assert.Same(Singleton<ActiveSkillManager>.Instance.Dialog.transform, SceneKit.Get<Transform>(finger, "m_Target"));
				Tap("SkillUseButton");
				Assert.False(finger.gameObject.activeSelf);
				Assert.True(enemy.Life < life);
				skills++;
			}
			else if (m_Board.CanSelect() && Singleton<BattleManager>.Instance.IsWaitPartyInput() && !turn()) ChainAll();
			Frames(1);
		}
		return skills;
	}

	[Fact]
	public void TheFirstTutorialQuestsArrowsClearItAndTheTalkAfterLeadsToTheSecondClearedToo()
	{
		EnterQuest();
		TutorialManager tutorial = Singleton<TutorialManager>.Instance;
		TutoArrowBattle finger = SceneKit.Get<TutoArrowBattle>(tutorial, "m_Finger");
		// The first message's finger points at the panel to tap.
		Until(() => finger.gameObject.activeSelf);
		SelectPanel pointed = SceneKit.Get<Transform>(finger, "m_Target").GetComponent<SelectPanel>();
		Assert.Same(m_Board.m_RightEndPanels[1], pointed);
		bool partChained = false;
		int chains = 0;
		FollowArrows(() =>
		{
			if (partChained) { chains++; return false; }
			// A chain short of every panel is refused and the party goes on.
			Until(() => { Touch(m_Board.m_RightEndPanels[0], "OnButtonDown"); return CursorManager.Instance.DraggingObject != null; });
			Touch(m_Board.m_RightEndPanels[0], "OnButtonUpDragging");
			partChained = true;
			Frames(1);
			Assert.True(Singleton<BattleManager>.Instance.IsWaitPartyInput());
			Assert.Equal(Singleton<EnemyManager>.Instance.GetEncountEnemy().MaxLife, Singleton<EnemyManager>.Instance.GetEncountEnemy().Life);
			return true;
		});
		// The boss outlasted a chain, so the tutorial, with no step left, gave the party its next turn;
		// beaten, the clear is on the server and the title takes the tutorial on.
		Assert.True(chains > 1);
		Assert.Equal(TutorialManager.TutorialEvent.NEW_TUTO_1_STEP_11, tutorial.getPhase);
		Assert.True(ClientData.m_BattleWin);
		Assert.Equal("TITLE", Application.loadedLevelName);
		Assert.NotEqual(0, ClientData.m_ComPlayerData.quest_clear_flags[0] & 1);
		// The title goes on at the quest's result (Installer mode 100), then to the menu.
		Installer installer = null;
		Until(() => (installer = Object.FindObjectOfType<Installer>()) != null && (int)typeof(UIBase).GetField("m_Mode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(installer) == 100);
		Dialog result = Asked();
		Assert.Equal(GameText.Get("INST_BATTLE_RESULT"), result.Messages[0].text);
		TapButton1(result);
		Until(() => Application.loadedLevelName == "MAIN_MENU");
		Assert.NotEqual(0, ClientData.m_ComPlayerData.tutorial_flags & (1 << 12));
		// The result's OK leads to the login (its bonus and dialogs answered), whose tutorial talks and leads to the next quest's list.
		Until(() => MainMenu.Instance != null && MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_RESULT && Singleton<ResidentManager>.Instance.isEffectEnd);
		Tap("LoginMenu");
		Until(Singleton<ResidentManager>.Instance.m_UILoginBonusDialog.IsOpen);
		Tap("Button_OK");
		Until(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.SELECT_QUEST || Answer());
		Assert.True(Singleton<UITalkManager>.Instance.IsRead(ClientData.GetTalkDialogHeaderMaster(20000).flag_no));
		Assert.Equal(GlobalDefines.E_TUTO_NEW_500.QUEST_02_ORDER, MainMenu.curTutoFlow_New);
		// The second tutorial quest ordered from that list: its messages answered and its battles chained, its boss,
		// met after the lessons of its later battles, is beaten at the tutorial's last step and the clear is on the server.
		Tap("Quest_80001");
		Until(() => Application.loadedLevelName == "MAIN_GAME" && (m_Board = Object.FindObjectOfType<SelectPanelManager>()) != null && m_Board.RestoreFinish);
		tutorial = Singleton<TutorialManager>.Instance;
		FollowArrows(() => false);
		Assert.Equal(TutorialManager.TutorialEvent.NEW_TUTO_2_STEP_20, tutorial.getPhase);
		Assert.NotEqual(0, ClientData.m_ComPlayerData.quest_clear_flags[0] & 2);
	}

	[Fact]
	public void EveryTrainingGroundQuestOrderedFromItsListIsClearedAndTheFirstForestOpens()
	{
		EnterMenu();
		Tap("Field_1");
		Until(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.FIELD_MAP && MainMenu.Instance.IsMenuChangeEnable());
		// The first forest stays locked till the training ground is cleared.
		Tap("Area_2");
		Dialog locked = Asked();
		Assert.Equal(System.Array.Find(ClientData.m_QuestAreaMaster, a => a.id == 2).lock_dialog_msg, locked.Messages[0].text);
		TapButton1(locked);
		Until(() => locked.dmode == Dialog.Mode.Deactive);
		Frames(1);	// the field map sees it closed
		// A cleared 80002 ordered again plays as an ordinary quest: no tutorial, its skills as in 80003.
		foreach (int quest in new[] { 80000, 80001, 80002, 80003, 80004, 80005, 80006, 80007, 80008, 80002 })
		{
			bool cleared = ClientData.GetClearQuest(quest), lessons = quest == 80002 && !cleared;
			Tap("Area_1");
			Tap("Quest_" + quest);
			Until(() => Application.loadedLevelName == "MAIN_GAME" && (m_Board = Object.FindObjectOfType<SelectPanelManager>()) != null && m_Board.RestoreFinish);
			if (lessons)
			{
				// The quest's helper (its master's h_id), as the Installer makes it, at the fourth place, whose icon the skill lesson's finger points at.
				Assert.Equal(ClientData.m_SelectedQuest.h_id, Party.GetCharacterData(3).m_UnitMaster.id);
				Assert.True(Party.GetCharacterData(3).m_UnitData.isHelper);
			}
			// Each lesson's message answered, its fingers followed and its battles chained, to the boss at the tutorial's last step.
			TutorialManager tutorial = Singleton<TutorialManager>.Instance;
			TutoArrowBattle finger = SceneKit.Get<TutoArrowBattle>(tutorial, "m_Finger");
			UISkillDialog dialog = Singleton<ActiveSkillManager>.Instance.Dialog;
			bool tapped = false;
			int skills = FollowArrows(() =>
			{
				// The leader's icon lit (Flame Strike, 3 soul), the first time: past its lessons 80002 keeps skills off,
				// elsewhere the icon opens the skill each time it is tapped, with no finger.
				if (tapped || Party.Soul < 3) return false;
				tapped = true;
				for (int i = 0; i < (lessons ? 1 : 2); i++)
				{
					Tap(UIIconManager.Instance.charaIcon[0].m_ButtonCollider.gameObject);
					Assert.Equal(lessons, dialog.IsClose());
					Assert.False(finger.gameObject.activeSelf);
					if (!lessons) Tap("SkillCloseButton");
				}
				return true;
			});
			// 80002's two skill lessons are played with the helper's skill, as their fingers point.
			Assert.Equal(lessons ? 2 : 0, skills);
			Assert.True(tapped);
			if (lessons) Assert.Equal(TutorialManager.TutorialEvent.NEW_TUTO_3_STEP_20, tutorial.getPhase);
			if (cleared) Assert.Equal(TutorialManager.TutorialEvent.INIT, tutorial.getPhase);
			if (quest == 80005) Assert.Equal(TutorialManager.TutorialEvent.NEW_TUTO_4_STEP_13, tutorial.getPhase);
			Assert.True(ClientData.GetQuestClearFlag(ClientData.m_SelectedQuest.flag_no));
			// The result's OK leads back to the field.
			Until(() => MainMenu.Instance != null && MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.QUEST_RESULT && Singleton<ResidentManager>.Instance.isEffectEnd);
			Tap("LoginMenu");
			Until(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.FIELD_MAP && MainMenu.Instance.IsMenuChangeEnable() || Answer());
		}
		// Every quest of the training ground cleared, the first forest's are ordered.
		Tap("Area_2");
		Tap("Quest_1001");
		Until(() => Application.loadedLevelName == "MAIN_GAME");
		Assert.Equal(1001, ClientData.m_SelectedQuest.id);
	}

	[Fact]
	public void StoppedAfterTheFirstTutorialQuestASecondStartGoesOnWithTheTutorialInTheMenu()
	{
		EnterQuest();
		FollowArrows(() => false);
		// Stopped at the title (its result's progress sent); started again, the title signs the saved
		// player in and goes on to the menu, whose login carries the tutorial on with its next talk.
		Restart();
		Enter("TITLE");
		Until(() => Application.loadedLevelName == "MAIN_MENU" && Singleton<ResidentManager>.Instance.m_UILoginBonusDialog.IsOpen());
		Tap("Button_OK");
		Until(() => !Singleton<UITalkManager>.Instance.IsEnd() || Answer());
		Assert.Equal(GlobalDefines.E_TUTO_NEW_500.QUEST_02_ORDER, MainMenu.curTutoFlow_New);
		// No second starter on the server.
		ComManager.Instance.StartCoroutine(ComManager.Instance.GetUnits());
		Until(ComManager.IsEnd);
		Assert.Single(ClientData.m_PlayerUnits);
	}

	/// <summary>Answers the dialog waiting for the player, if any, with its first button; false (waits on).</summary>
	static bool Answer()
	{
		Dialog open = System.Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None);
		if (open != null) TapButton1(open);
		return false;
	}

	/// <summary>The continue screen's dialog, once it is open and waits for an answer.</summary>
	static Dialog ContinueDialog()
	{
		return System.Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.Messages[0].text == GameText.Get("DLG_CONTINUE"));
	}

	static Dialog Waiting(string text)
	{
		Dialog found = null;
		Until(() => (found = System.Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None && d.Messages[0].text == GameText.Get(text))) != null);
		return found;
	}

	[Fact]
	public void AFallenPartyContinuesForAQuartzEachTillNoneLeadsToTheShopOrGivesUpToTheMenu()
	{
		EnterQuest(1002);
		int quartz = ClientData.m_ComPlayerData.total_paid_point;
		// The ogre's blow takes the party's life: the game over and its continue screen.
		PlayUntil(() => ContinueDialog() != null);
		Assert.Equal(0, Party.Life);
		TapButton1(ContinueDialog());
		Until(() => Party.Life == Party.GetMaxLife() && Singleton<BattleManager>.Instance.IsWaitPartyInput());
		Assert.True(InBattle);
		Assert.True(m_Board.CanSelect());
		// A continue costs a quartz and is counted, for the quest's challenges and in its save.
		Assert.Equal(quartz - GameStatus.CONTINUE_QUARTZ, ClientData.m_ComPlayerData.total_paid_point);
		Assert.True(Singleton<BattleManager>.Instance.m_BattleChallengeData.m_Data.Continue);
		// Continued till the quartz is spent, a continue tells the player and its Buy opens the shop.
		m_Continue = true;
		PlayUntil(() => ClientData.m_ComPlayerData.total_paid_point < GameStatus.CONTINUE_QUARTZ && ContinueDialog() != null);
		Assert.Equal(quartz, PlayerData.ContinueCount);
		Assert.Equal(quartz, SaveDataManager.m_GameRestore.m_ContinueCt);
		TapButton1(ContinueDialog());
		TapButton1(Waiting("DLG_CONTINUE_NO_QUARTZ"));
		Assert.Equal(GameStatus.ContinueResult.None, Singleton<GameStatus>.Instance.continueResult);
		// The shop asks the age first; a minor not allowed to pay is back on the continue screen.
		TapButton(Waiting("DLG_AGECOMF_MESSAGE"), 2);
		TapButton(Waiting("DLG_MINORITY_PAYMENT"), 2);
		// Giving up leaves the quest for the menu.
		Until(() => ContinueDialog() != null);
		TapButton(ContinueDialog(), 2);
		Until(() => Application.loadedLevelName == "MAIN_MENU");
		Assert.False(ClientData.m_BattleWin);
		Assert.False(SaveDataManager.CheckGameRestoreActive());
	}

}
