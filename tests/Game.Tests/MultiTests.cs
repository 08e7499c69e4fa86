using System;
using System.Reflection;
using System.Threading;
using NetworkLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Multiplay on the offline Photon stand-in: the intro menu, events, sync, medals, stamps.</summary>
public class MultiTests : EngineTest
{

	static Dialog Shown() { return System.Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.dmode != Dialog.Mode.Deactive); }

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	static bool Until(Func<bool> done, int max = 3000)
	{
		for (int i = 0; i < max && !done(); i++) { Engine.Step(); Thread.Sleep(2); }
		return done();
	}

	static void Set(object o, string field, object v)
	{
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v);
	}

	static T Get<T>(object o, string field)
	{
		return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	static MultiEventManager Events() { return new GameObject("events").AddComponent<MultiEventManager>(); }

	/// <summary>The multiplay quest's own manager, which the battle scene holds.</summary>
	static MultiplayQuestManager Quest()
	{
		MultiplayQuestManager quest = Singleton<MultiplayQuestManager>.Instance;
		return quest != null ? quest : new GameObject("MultiplayQuestManager").AddComponent<MultiplayQuestManager>();
	}

	[Fact]
	public void AnEnemyDamageCommandIsPackedSentToAllAndHandledAsTheSameCommandButTheQuestsSyncReachesNoOneOffline()
	{
		MultiEventManager events = Events();
		MultiplayQuestManager quest = Quest();
		MultiEvCmdSyncEnemyDamage got = null;
		events.SetCallback((NetEventID.Type)MultiEvCmd.SYNC_ENEMY_DAMAGE, c => got = c as MultiEvCmdSyncEnemyDamage);
		MultiEvCmdSyncEnemyDamage sent = new MultiEvCmdSyncEnemyDamage();
		sent.Setup(7, 120, 30, MultiDefines.DamageType.PartyAttack, 4);
		Assert.True(events.RequestEvent(SendTarget.All, sent));
		Assert.NotSame(sent, got);
		Assert.Equal(new[] { 7, 120, 30, 4 }, new[] { got.GetInstanceId(), got.GetDamage(), got.GetCurrentLife(), got.GetComboCount() });
		Assert.Equal(MultiDefines.DamageType.PartyAttack, got.GetDamageType());

		// The quest's own damage sync goes to the others only: offline nobody, not this player either.
		got = null;
		quest.RequestEvent_SyncEnemyDamage(7, 50, 10, MultiDefines.DamageType.PartyAttack);
		Assert.Null(got);
		Object.DestroyImmediate(events.gameObject);
		quest.RequestEvent_SyncEnemyDamage(7, 50, 10, MultiDefines.DamageType.PartyAttack);
	}

	[Fact]
	public void EveryEventTypeIsRebuiltAsItsOwnCommandAndHasACallbackSlot()
	{
		MultiEventManager events = Events();
		int types = 0;
		foreach (Type t in typeof(MultiEventManager).Assembly.GetTypes())
		{
			if (!t.IsSubclassOf(typeof(NetEventCommandBase))) continue;
			NetEventCommandBase sent = (NetEventCommandBase)Activator.CreateInstance(t);
			sent.SetParams(sent.m_EventType, new[] { 3, 4 }, new byte[] { 5 }, new[] { "x" });
			NetEventCommandBase got = null;
			events.SetCallback((NetEventID.Type)sent.m_EventType, c => got = c);
			Assert.True(events.RequestEvent(SendTarget.All, sent));
			Assert.IsType(t, got);
			Assert.Equal(sent.m_IntData, got.m_IntData);
			Assert.Equal(sent.m_StrData, got.m_StrData);
			types++;
		}
		Assert.Equal(Enum.GetValues(typeof(MultiEvCmd)).Length, types);
	}

	static MultiPlayerData Player(int actorId)
	{
		MultiPlayerData p = new MultiPlayerData();
		p.Setup_WaitingToJoin(actorId);
		p.ChangeGameState(MultiDefines.PlayerGameState.Normal);
		Quest().joinedPlayers.Add(p);
		return p;
	}

	static void MultiPlay(bool on)
	{
		Singleton<ResidentManager>.Instance.gameMode = on ? GlobalDefines.GameMode.MULTI_PLAY : GlobalDefines.GameMode.SINGLE_PLAY;
	}

	[Fact]
	public void TheRestTimeAfterAClearShowsItsCutInAndSkipButtonAndEndsWhenItRunsOutOrIsSkipped()
	{
		MultiPlay(true);
		Make<BattleManager>("BattleManager");
		Player(-1);
		Player(2);
		Set(new GameObject("QuestUIManager").AddComponent<QuestUIManager>(), "m_ClearQuest", new GameObject("clear").AddComponent<UIGameClear>());
		MultiRestTimeManager rest = new GameObject("rest").AddComponent<MultiRestTimeManager>();
		UIMultiSystemCutIn cutIn = Child<UIMultiSystemCutIn>(rest.gameObject, "cutin");
		cutIn.gameObject.SetActive(false);
		GameObject skip = new GameObject("skip");
		skip.SetActive(false);
		Set(rest, "m_SystemCutInObj", cutIn);
		Set(rest, "m_SkipBtnObj", skip);
		rest.Play();
		float start = Time.time, shown = 0f;
		while (rest.isPlaying && Time.time - start < 30f)
		{
			Engine.Step();
			rest.LocalUpdate(Time.deltaTime);
			if (shown == 0f && cutIn.gameObject.activeSelf && skip.activeSelf) shown = Time.time - start;
		}
		Assert.InRange(shown, 1.9f, 2.2f);
		Assert.InRange(Time.time - start, 21.9f, 22.2f);
		Assert.False(cutIn.gameObject.activeSelf);

		// Skipped, or left alone by the other player, it ends at the next update.
		rest.Play();
		rest.SkipRestTime();
		rest.LocalUpdate(Time.deltaTime);
		Assert.False(rest.isPlaying);
		rest.Play();
		Singleton<MultiplayQuestManager>.Instance.joinedPlayers.RemoveAt(1);
		rest.LocalUpdate(Time.deltaTime);
		rest.LocalUpdate(Time.deltaTime);
		Assert.False(rest.isPlaying);

		// Alone, or in single play, there is no rest time: the tips tell why.
		rest.Play();
		Assert.False(rest.isPlaying);
		Assert.Equal(GameText.Get("BATTLE_TIPS_MULTI_REST"), Shown().Messages[0].text);
	}

	static object Nested(Type owner, string name, params object[] fieldValues)
	{
		Type t = owner.GetNestedType(name, BindingFlags.NonPublic);
		object o = Activator.CreateInstance(t, true);
		for (int i = 0; i < fieldValues.Length; i += 2) Set(o, (string)fieldValues[i], fieldValues[i + 1]);
		return o;
	}

	static UISprite[] Sprites(GameObject go, int n)
	{
		UISprite[] s = new UISprite[n];
		for (int i = 0; i < n; i++) s[i] = Child<UISprite>(go, "s" + i);
		return s;
	}

	/// <summary>The medal strip of a multiplay quest: ten medal slots and the cut-in that announces one.</summary>
	static UIContribution MakeContribution(out UILabel cutInText)
	{
		GameObject go = new GameObject("contribution");
		go.SetActive(false);
		UIContribution ui = go.AddComponent<UIContribution>();
		Type medal = typeof(UIContribution).GetNestedType("Medal", BindingFlags.NonPublic);
		Array medals = Array.CreateInstance(medal, 10);
		for (int i = 0; i < 10; i++)
		{
			GameObject m = new GameObject("medal" + i);
			medals.SetValue(Nested(typeof(UIContribution), "Medal", "m_MedalSprite", m.AddComponent<UISprite>(),
				"m_GetEffect", m.AddComponent<ParticleSystem>(), "m_GetAnim", m.AddComponent<Animation>()), i);
		}
		cutInText = Child<UILabel>(go, "text");
		Set(ui, "m_Medals", medals);
		Set(ui, "m_RootMedals", new GameObject("medals"));
		Set(ui, "m_RootMedalCutin", new GameObject("cutin"));
		Set(ui, "m_MedalCutin", Nested(typeof(UIContribution), "MedalCutin", "m_CutinMedals_5", Sprites(go, 5),
			"m_CutinMedals_10", Sprites(go, 10), "m_CutinText", cutInText, "m_CutinConNum", Child<UILabel>(go, "num"),
			"m_CutinAnimation", go.AddComponent<Animation>()));
		go.SetActive(true);
		return ui;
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
		quest.medals = new uint[medals.Length + 2];
		for (int i = 0; i < medals.Length; i++) quest.medals[i] = medals[i].id;
		quest.medals[medals.Length + 1] = 99;
		MultiContributionManager.CreateInstance(quest);
	}

	[Fact]
	public void MedalsEarnedInAMultiplayQuestAreAnnouncedOneByOneAndFillTheStrip()
	{
		MultiPlay(true);
		UILabel text;
		UIContribution ui = MakeContribution(out text);
		UIContribution.Init();
		// two kills earn 2 medals, which in turn earn the "hold 2 medals" one; the 10 hit combo is not made
		Contribution(Medal(1, 21, 2, 2), Medal(2, 4, 2, 1), Medal(3, 12, 10, 3));
		MultiContributionManager.ExecKillEnemy(5);
		MultiContributionManager.ExecKillEnemy(6);
		MultiContributionManager.ExecAttackCombo(9);
		MultiContributionManager.EnablePerformance();
		string firstText = null;
		for (int i = 0; i < 600; i++)
		{
			Engine.Step();
			MultiContributionManager.Update();
			if (firstText == null && !string.IsNullOrEmpty(text.text)) firstText = text.text;
		}
		Assert.Equal("medal 1", firstText);
		Assert.Equal("medal 2", text.text);
		Assert.Equal(3, MultiContributionManager.GetMedal());
		Array medals = Get<Array>(ui, "m_Medals");
		for (int i = 0; i < 10; i++) Assert.Equal(i < 3, Get<UISprite>(medals.GetValue(i), "m_MedalSprite").enabled);
		Assert.True(MultiContributionManager.CheckAchievement(2));
		Assert.False(MultiContributionManager.CheckAchievement(3));
		MultiContributionManager.DestroyInstance();
	}

	[Fact]
	public void MedalConditionsCountKillsPerEnemyAndJudgeTheClearBySoulsSpentContinuesAndTime()
	{
		MasterDataRTD.MultiContributionMaster twoOfEnemy5 = Medal(1, 20, 5, 1);
		twoOfEnemy5.param_1 = 2;
		MasterDataRTD.GlobalParamsMaster limit = new MasterDataRTD.GlobalParamsMaster();
		limit.id = 5001;
		limit.val = 10;
		MasterDataRTD.GlobalParamsMaster[] kept = ClientData.m_GlobalParamsMaster;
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
		ClientData.m_GlobalParamsMaster = kept;
		MultiContributionManager.DestroyInstance();
		Assert.Equal(new[] { true, true, false, false, true, false }, got);
	}

	/// <summary>The quest's stamp chat: a chat window whose stamps are copies of one base stamp button.</summary>
	static QuestChatManager MakeChat(out UIQuestChat chat)
	{
		GameObject go = new GameObject("QuestChatManager");
		go.SetActive(false);
		QuestChatManager manager = go.AddComponent<QuestChatManager>();
		chat = Child<UIQuestChat>(go, "chat");
		UIGrid window = Child<UIGrid>(chat.gameObject, "window");
		UIChatStamp stamp = Child<UIChatStamp>(window.gameObject, "stamp");
		Set(stamp, "m_Sprite", stamp.gameObject.AddComponent<UISprite>());
		stamp.gameObject.AddComponent<UIButtonMessage>().functionName = "SendStamp";
		Set(chat, "m_Window", window.gameObject);
		Set(chat, "m_StampGrid", window);
		Set(chat, "m_StampBase", stamp);
		Set(manager, "m_ChatUI", chat);
		go.SetActive(true);
		return manager;
	}

	[Fact]
	public void OfflineAStampSentInMultiplayIsCountedAndShownOnTheSendersOwnPlate()
	{
		MultiPlay(true);
		Events();
		Player(NetworkUtil.GetActorID());
		Scenes.Register();
		GameObject go = new GameObject("members");
		go.SetActive(false);
		Set(go.AddComponent<UIMultiplayRoomMemberStatus>(), "m_MessageLabel", go.AddComponent<UILabel>());
		go.SetActive(true);
		UIMultiplayRoomMemberStatus.SetPerformance(true);
		Frames(30);
		UIRoomMemberPanel mine = Array.Find(go.GetComponentsInChildren<UIRoomMemberPanel>(), p => p.gameObject.activeSelf);
		Assert.NotNull(mine);

		UIQuestChat chat;
		QuestChatManager manager = MakeChat(out chat);
		Frames(2);
		chat.OnButtonChat();
		Assert.False(chat.IsClose());
		UIChatStamp[] stamps = chat.GetComponentsInChildren<UIChatStamp>();
		Assert.Equal(manager.GetChatItemMax(), stamps.Length);
		stamps[2].SendMessage("OnClick");
		Assert.Equal(1, manager.chatStats[stamps[2].stampId]);
		Frames(30);
		Assert.True(chat.IsClose());
		Assert.True(Get<GameObject>(mine, "m_Balloon").activeSelf);
		Assert.Equal(stamps[2].sprite.spriteName, Get<UISprite>(mine, "m_StampSprite").spriteName);
	}

	[Fact]
	public void ARoomListsItsPlayersWithTheirUserIdsAndGivesEachThreeDebugLines()
	{
		NetPlayerInfo[] players = new NetPlayerInfo[2];
		for (int i = 0; i < 2; i++)
		{
			PhotonDummy.PhotonPlayer p = new PhotonDummy.PhotonPlayer();
			p.name = "player" + i;
			p.customProperties = new System.Collections.Hashtable { { MultiplayGameManager.PLAYER_PROP_USER_ID, (100 + i).ToString() } };
			players[i] = new NetPlayerInfo();
			players[i].Setup(p);
		}
		MultiRoomInfo room = new MultiRoomInfo();
		room.UpdatePlayerList(players);
		Assert.Equal(2, room.GetPlayerNum());
		string[] lines = room.Dbg_GetPlayerList();
		Assert.Equal(6, lines.Length);
		for (int i = 0; i < 2; i++)
		{
			Assert.Equal(100u + (uint)i, room.GetPlayer(i).userId);
			Assert.Equal(room.GetPlayer(i).GetUserName(), "player" + i);
			Assert.Equal(room.GetPlayer(i).Dbg_GetInfo(), new[] { lines[i * 3], lines[i * 3 + 1], lines[i * 3 + 2] });
		}
	}
}
