/*
 * Exercises the battle scene's multiplayer code after entering MAIN_GAME in single or multi mode.
 * Two helpers build what a joined room would. Player adds a player already in Normal state to
 * MultiplayQuestManager.joinedPlayers. Contribution installs medal masters and creates the
 * contribution manager for a quest that lists them. Tests drive the managers directly, stepping
 * frames and calling LocalUpdate or Update themselves, and check objects fetched by field name
 * through SceneKit.Get. Tests that create the contribution manager destroy it at the end.
 */
using System;
using NetworkLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The multiplay parts of the battle scene (MAIN_GAME) as the start builds it, on the offline Photon
/// stand-in: events, rest time, medals, stamps. A multiplay quest has no way in offline, so the
/// tests that need one set the game mode and its players as a joined room would.
/// </summary>
public class MultiTests : SceneTest
{
	/// <summary>
	/// The first dialog whose mode is not Deactive, or null if every dialog is inactive.
	/// </summary>
	static Dialog Shown() { return Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.dmode != Dialog.Mode.Deactive); }

	/// <summary>The battle scene entered the start's way, in multiplay when asked.</summary>
	static void EnterQuest(bool multi)
	{
		// The mode is set before Enter, so it is in place when the scene is built.
		Singleton<ResidentManager>.Instance.gameMode = multi ? GlobalDefines.GameMode.MULTI_PLAY : GlobalDefines.GameMode.SINGLE_PLAY;
		Enter("MAIN_GAME");
		Frames(2);
	}

	[Fact]
	public void AnEnemyDamageCommandIsPackedSentToAllAndHandledAsTheSameCommandButTheQuestsSyncReachesNoOneOffline()
	{
		EnterQuest(false);
		MultiEventManager events = MultiEventManager.GetInstance();
		MultiplayQuestManager quest = Singleton<MultiplayQuestManager>.Instance;
		MultiEvCmdSyncEnemyDamage got = null;
		// The callback keeps the command as received, or null if it has another type.
		events.SetCallback((NetEventID.Type)MultiEvCmd.SYNC_ENEMY_DAMAGE, c => got = c as MultiEvCmdSyncEnemyDamage);
		MultiEvCmdSyncEnemyDamage sent = new MultiEvCmdSyncEnemyDamage();
		sent.Setup(7, 120, 30, MultiDefines.DamageType.PartyAttack, 4);
		// All includes this player, so the request comes back through the callback before the next
		// line.
		Assert.True(events.RequestEvent(SendTarget.All, sent));
		// A different object with the same values shows the command was packed and unpacked rather
		// than passed along.
		Assert.NotSame(sent, got);
		// Setup's arguments give instance id 7, damage 120, current life 30, the damage type and
		// combo 4.
		Assert.Equal(new[] { 7, 120, 30, 4 }, new[] { got.GetInstanceId(), got.GetDamage(), got.GetCurrentLife(), got.GetComboCount() });
		Assert.Equal(MultiDefines.DamageType.PartyAttack, got.GetDamageType());

		// The quest's own damage sync goes to the others only: offline nobody, not this player either.
		got = null;
		quest.RequestEvent_SyncEnemyDamage(7, 50, 10, MultiDefines.DamageType.PartyAttack);
		Assert.Null(got);
		Object.DestroyImmediate(events.gameObject);
		// Called again after the event manager's object is destroyed, the sync must not throw; no
		// assertion follows it.
		quest.RequestEvent_SyncEnemyDamage(7, 50, 10, MultiDefines.DamageType.PartyAttack);
	}

	static MultiPlayerData Player(int actorId)
	{
		MultiPlayerData p = new MultiPlayerData();
		// The state change puts the waiting player straight into Normal, as if already joined.
		p.Setup_WaitingToJoin(actorId);
		p.ChangeGameState(MultiDefines.PlayerGameState.Normal);
		Singleton<MultiplayQuestManager>.Instance.joinedPlayers.Add(p);
		return p;
	}

	[Fact]
	public void TheRestTimeAfterAClearShowsItsCutInAndSkipButtonAndEndsWhenItRunsOutOrIsSkipped()
	{
		EnterQuest(true);
		// Two players let rest time run; the last part of the test shows that one is not enough.
		Player(-1);
		Player(2);
		MultiRestTimeManager rest = Singleton<MultiRestTimeManager>.Instance;
		UIMultiSystemCutIn cutIn = SceneKit.Get<UIMultiSystemCutIn>(rest, "m_SystemCutInObj");
		GameObject skip = SceneKit.Get<GameObject>(rest, "m_SkipBtnObj");
		rest.Play();
		float start = Time.time, shown = 0f;
		// LocalUpdate is driven by hand each frame; the 30 s bound only stops the loop if it never
		// ends.
		while (rest.isPlaying && Time.time - start < 30f)
		{
			Frames(1);
			rest.LocalUpdate(Time.deltaTime);
			// Records the first moment both the cut-in and the skip button are active.
			if (shown == 0f && cutIn.gameObject.activeSelf && skip.activeSelf) shown = Time.time - start;
		}
		// The cut-in shows about 2 s in and the whole rest lasts about 22 s; the ranges allow for
		// frame length.
		Assert.InRange(shown, 1.9f, 2.2f);
		Assert.InRange(Time.time - start, 21.9f, 22.2f);
		Assert.False(cutIn.gameObject.activeSelf);

		// Skipped, or left alone by the other player, it ends at the next update.
		rest.Play();
		Tap(skip);
		// One update after the skip tap is enough to end it.
		rest.LocalUpdate(Time.deltaTime);
		Assert.False(rest.isPlaying);
		rest.Play();
		// Removing the second player leaves this one alone; the test gives the rest two updates
		// before checking that it ended.
		Singleton<MultiplayQuestManager>.Instance.joinedPlayers.RemoveAt(1);
		rest.LocalUpdate(Time.deltaTime);
		rest.LocalUpdate(Time.deltaTime);
		Assert.False(rest.isPlaying);

		// Alone, or in single play, there is no rest time: the tips tell why.
		rest.Play();
		// With one player left, Play does not start at all.
		Assert.False(rest.isPlaying);
		Assert.Equal(GameText.Get("BATTLE_TIPS_MULTI_REST"), Shown().Messages[0].text);
	}

	static MasterDataRTD.MultiContributionMaster Medal(uint id, int type, uint param, int point)
	{
		MasterDataRTD.MultiContributionMaster m = new MasterDataRTD.MultiContributionMaster();
		m.id = id; m.type = type; m.param_0 = param; m.point = point; m.cutin_text = "medal " + id;
		return m;
	}

	static void Contribution(params MasterDataRTD.MultiContributionMaster[] medals)
	{
		ClientData.m_MultiContributionMaster = medals;
		MasterDataRTD.MultiQuestMaster quest = new MasterDataRTD.MultiQuestMaster();
		// Two slots more than the medals: the next one stays 0 and the last holds 99, an id no
		// Medal here creates.
		quest.medals = new uint[medals.Length + 2];
		for (int i = 0; i < medals.Length; i++) quest.medals[i] = medals[i].id;
		quest.medals[medals.Length + 1] = 99;
		MultiContributionManager.CreateInstance(quest);
	}

	[Fact]
	public void MedalsEarnedInAMultiplayQuestAreAnnouncedOneByOneAndFillTheStrip()
	{
		EnterQuest(true);
		UIContribution ui = Singleton<UIContribution>.Instance;
		UILabel text = SceneKit.Get<UILabel>(SceneKit.Get<object>(ui, "m_MedalCutin"), "m_CutinText");
		UIContribution.Init();
		// two kills earn 2 medals, which in turn earn the "hold 2 medals" one; the 10 hit combo is not made
		Contribution(Medal(1, 21, 2, 2), Medal(2, 4, 2, 1), Medal(3, 12, 10, 3));
		MultiContributionManager.ExecKillEnemy(5);
		MultiContributionManager.ExecKillEnemy(6);
		MultiContributionManager.ExecAttackCombo(9);
		// After EnablePerformance, 600 frames of Update give both cut-ins time to run, and the
		// first non-empty text is kept to check their order.
		MultiContributionManager.EnablePerformance();
		string firstText = null;
		for (int i = 0; i < 600; i++)
		{
			Frames(1);
			MultiContributionManager.Update();
			if (firstText == null && !string.IsNullOrEmpty(text.text)) firstText = text.text;
		}
		Assert.Equal("medal 1", firstText);
		Assert.Equal("medal 2", text.text);
		// Medal 1's 2 points plus medal 2's 1 make 3, which lights the first 3 of the 10 strip
		// sprites.
		Assert.Equal(3, MultiContributionManager.GetMedal());
		Array medals = SceneKit.Get<Array>(ui, "m_Medals");
		for (int i = 0; i < 10; i++) Assert.Equal(i < 3, SceneKit.Get<UISprite>(medals.GetValue(i), "m_MedalSprite").enabled);
		Assert.True(MultiContributionManager.CheckAchievement(2));
		Assert.False(MultiContributionManager.CheckAchievement(3));
		MultiContributionManager.DestroyInstance();
	}

	[Fact]
	public void MedalConditionsCountKillsPerEnemyAndJudgeTheClearBySoulsSpentContinuesAndTime()
	{
		MasterDataRTD.MultiContributionMaster twoOfEnemy5 = Medal(1, 20, 5, 1);
		// Medal 1 needs two kills of enemy 5, counted per enemy, so the kill of enemy 6 does not
		// help.
		twoOfEnemy5.param_1 = 2;
		MasterDataRTD.GlobalParamsMaster limit = new MasterDataRTD.GlobalParamsMaster();
		limit.id = 5001;
		limit.val = 10;
		MasterDataRTD.GlobalParamsMaster[] kept = ClientData.m_GlobalParamsMaster;
		// The global params are replaced by one record with value 10, the limit the clear below is
		// measured against.
		ClientData.m_GlobalParamsMaster = new[] { limit };
		Contribution(twoOfEnemy5, Medal(2, 32, 5, 1), Medal(3, 32, 2, 1), Medal(4, 30, 0, 1), Medal(5, 31, 7, 1), Medal(6, 31, 5, 1));
		MultiContributionManager.ExecKillEnemy(5);
		MultiContributionManager.ExecKillEnemy(6);
		Assert.False(MultiContributionManager.CheckAchievement(1));
		MultiContributionManager.ExecKillEnemy(5);
		Assert.True(MultiContributionManager.CheckAchievement(1));
		// cleared with 4 of the 10 minutes left (6 played), one continue, 3 souls spent
		MultiContributionManager.ExecQuestClear(240, 1, 3);
		bool[] got = new bool[6];
		for (int i = 0; i < 6; i++) got[i] = MultiContributionManager.CheckAchievement((uint)i + 1);
		// Global params are restored and the manager destroyed before asserting, so a failure
		// leaves neither behind.
		ClientData.m_GlobalParamsMaster = kept;
		MultiContributionManager.DestroyInstance();
		// With 3 souls spent, medal 2 (type 32, 5) passes and medal 3 (32, 2) fails. The one
		// continue fails medal 4 (type 30, 0). With 6 minutes played, medal 5 (type 31, 7) passes
		// and medal 6 (31, 5) fails.
		Assert.Equal(new[] { true, true, false, false, true, false }, got);
	}

	[Fact]
	public void OfflineAStampSentInMultiplayIsCountedAndShownOnTheSendersOwnPlate()
	{
		EnterQuest(true);
		// The player's actor id is this client's own, so the one active panel found below is the
		// sender's plate.
		Player(NetworkUtil.GetActorID());
		UIMultiplayRoomMemberStatus.SetPerformance(true);
		Frames(30);
		UIRoomMemberPanel mine = Array.Find(Singleton<UIMultiplayRoomMemberStatus>.Instance.GetComponentsInChildren<UIRoomMemberPanel>(), p => p.gameObject.activeSelf);
		Assert.NotNull(mine);

		QuestChatManager manager = Singleton<QuestChatManager>.Instance;
		UIQuestChat chat = manager.chatUI;
		Tap("ChatButton");
		Assert.False(chat.IsClose());
		UIChatStamp[] stamps = chat.GetComponentsInChildren<UIChatStamp>();
		// The chat shows one stamp per chat item.
		Assert.Equal(manager.GetChatItemMax(), stamps.Length);
		Tap(stamps[2].gameObject);
		// chatStats counts sends by stamp id.
		Assert.Equal(1, manager.chatStats[stamps[2].stampId]);
		Frames(30);
		Assert.True(chat.IsClose());
		Assert.DoesNotContain(stamps, s => s.gameObject.activeInHierarchy);
		// Offline the stamp still reaches the sender's own plate, shown in its balloon with the
		// same sprite.
		Assert.True(SceneKit.Get<GameObject>(mine, "m_Balloon").activeSelf);
		Assert.Equal(stamps[2].sprite.spriteName, SceneKit.Get<UISprite>(mine, "m_StampSprite").spriteName);
	}
}
