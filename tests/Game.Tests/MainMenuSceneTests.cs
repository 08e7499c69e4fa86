using System;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// The main menu as the start builds it, played with a user's taps: a player past the tutorial
/// (as `--scene MAIN_MENU` brings one) logs in, takes the day's bonus and the news, and uses the
/// map, the tabs and their screens.
/// </summary>
public class MainMenuSceneTests : SceneTest
{
	static MainMenu Menu { get { return MainMenu.Instance; } }

	/// <summary>A new run of the program: no login yet, the world map first, whatever an earlier test left.</summary>
	public MainMenuSceneTests()
	{
		ClientData.m_PlayerLogin = null;
		ClientData.m_useLastMapWorld = true;
	}

	static void Shows(M mode) { Until(() => Menu.m_MenuMode == mode && Menu.IsMenuChangeEnable()); }

	/// <summary>Taps the button again each frame, as a user does while the screen takes no tap yet, until done.</summary>
	static void TapUntil(string button, Func<bool> done) { Until(() => { if (Touchable(GameObject.Find(button))) Tap(button); return done(); }); }

	/// <summary>Enters the menu and takes the login's bonus and news, up to the world map.</summary>
	static void ToMap()
	{
		Enter("MAIN_MENU");
		LogIn();
	}

	static void LogIn()
	{
		Until(Singleton<ResidentManager>.Instance.m_UILoginBonusDialog.IsOpen);
		Tap("Button_OK");
		TapButton1(Asked());	// the login streak's bonus
		Tap("CloseButton");	// the news
		Shows(M.WORLD_MAP);
	}

	[Fact]
	public void TheLoginShowsTheMonthsBonusRowsAndTheStreakDay()
	{
		Enter("MAIN_MENU");
		UILoginBonusDialog bonus = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		Func<LoginBonusIcon[]> days = () => Array.FindAll(bonus.GetComponentsInChildren<LoginBonusIcon>(true), d => d.name != "DayIcon");
		Until(() => days().Length > 0);
		Frames(10);
		Assert.Equal(10, days().Length);
		Assert.Equal("1", SceneKit.Get<UILabel>(bonus, "m_LabelLoginDays").text);
		Assert.Equal("1", bonus.m_ContinuityDays.text);
		Assert.Equal(string.Format(GameText.Get("LOGINBONUS_1_1"), 100), SceneKit.Get<UILabel>(bonus, "m_LabelPresent").text);
		Tap("Button_OK");
		Assert.Equal("Day 1 in a row: your units' life +10%.", Asked().Messages[0].text);
		Assert.Equal(1, ClientData.m_ComPlayerData.sequence_login_days);
	}

	[Fact]
	public void ADayChangeOnTheMapLogsInAgain()
	{
		ToMap();
		// The login was just before midnight, and the player keeps the map open past it.
		TimeSpan since = ClientData.GetNowTime_from_Login() - ClientData.GetLoginTime();
		ClientData.m_PlayerLogin.sv_local_now_date = (DateTime.Today - since).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
		System.Threading.Thread.Sleep(1100);	// the app's clock (real time since the login) passes midnight
		Until(() => Menu.m_MenuMode == M.LOGIN);
		Shows(M.WORLD_MAP);
		Assert.Equal(DateTime.Now.Date, ClientData.GetLoginTime().Date);
		Assert.False(ClientData.TimeStampLogin);
	}

	[Fact]
	public void EachTabOpensItsScreenAndBackReturns()
	{
		ToMap();
		Action back = () => Tap("BackButton");
		foreach ((string tab, M top, string button, M screen, Action leave) in new (string, M, string, M, Action)[]
		{
			("Tab_Unit", M.UNIT_MENU, "UnitView", M.UNIT_VIEW, back),
			// The stamina shop finds the stamina full and says so; its OK goes back.
			("Tab_Shop", M.SHOP_MENU, "ClickStamina", M.SHOP_AP, () => TapButton1(Asked())),
			("Tab_Friend", M.FRIEND_MENU, "ClickFriendSearch", M.FRIEND_SEARCH, back),
			("Tab_Gacha", M.GACHA_MENU, null, M.GACHA_MENU, null),
			("Tab_Etc", M.ETC_MENU, null, M.ETC_MENU, null),
		})
		{
			Tap(tab);
			Shows(top);
			Assert.False(Menu.m_BackButton.activeSelf);
			Assert.Equal(GameText.Get("MS_" + top), Menu.m_UnderMessage.Message.text);
			if (button == null) continue;
			Tap(button);
			Until(() => Menu.m_MenuMode == screen && (Menu.IsMenuChangeEnable() || Asked(false) != null));
			leave();
			Shows(top);
		}
		Tap("Tab_Area");
		Shows(M.WORLD_MAP);
	}

	[Fact]
	public void EscapeAsksToReturnToTheTitle()
	{
		ToMap();
		Escape();
		Dialog ask = Asked();
		Assert.Equal(GameText.Get("DLG_RETURN_TITLE"), ask.Messages[0].text);
		TapButton(ask, 2);
		Frames(100);
		Assert.Equal("MAIN_MENU", Application.loadedLevelName);
		Assert.True(Menu.IsMenuChangeEnable());

		Escape();
		TapButton1(Asked());
		// The title sends a player past the tutorial on to the menu, with no welcome.
		Until(() => UnityEngine.Object.FindObjectOfType<Installer>() is Installer title && (int)typeof(UIBase).GetField("m_Mode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(title) == TitleMenu.MODE_MAIN_MENU);
		Until(() => Application.loadedLevelName == "MAIN_MENU" && Menu != null && Menu.m_MenuMode == M.LOGIN);
	}

	[Fact]
	public void ASecondStartOnTheSameDataFolderGoesFromTheTitleToTheMenuWithTheSavedPlayer()
	{
		ToMap();
		uint player = ClientData.m_ComPlayerData.user_id;
		Restart();
		Enter("TITLE");
		Until(() => Application.loadedLevelName == "MAIN_MENU" && Menu.m_MenuMode == M.LOGIN && ClientData.m_ComPlayerData.user_id != 0);
		Assert.Equal(player, ClientData.m_ComPlayerData.user_id);
	}

	[Fact]
	public void ASavedPlayerTheServerDoesNotKnowIsToldSo()
	{
		ToMap();
		Until(ComManager.IsEnd);
		System.IO.File.Delete(System.IO.Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_PATH"), "GameServerState.json"));
		Restart();
		Enter("TITLE");
		Until(() => Application.loadedLevelName == "MAIN_MENU" && Asked(false) != null);
		Assert.Equal(GameText.Get("ER_NG_USER"), Asked().Messages[0].text);
		Frames(100);
	}

	[Fact]
	public void AnAreasQuestListOrdersAQuestAndTheBattleLoads()
	{
		ToMap();
		Tap("Field_1");
		Shows(M.FIELD_MAP);
		// A locked area only tells why.
		TapUntil("Area_2", () => Asked(false) != null);
		Assert.Equal(ClientData.GetQuestAreaMaster(2).lock_dialog_msg, Asked().Messages[0].text);
		TapButton1(Asked());
		TapUntil("Area_1", () => Menu.m_MenuMode == M.SELECT_QUEST);
		Shows(M.SELECT_QUEST);
		Assert.Equal("Asagi's trial", GameObject.Find("Quest_80003").GetComponentInChildren<UILabel>().text);
		Tap("Quest_80003");
		Until(() => Application.loadedLevelName == "MAIN_GAME");
		Assert.Equal(80003, ClientData.m_SelectedQuest.id);
		Assert.Equal(CommunicationRTD.PROC_CODE.OK, ComManager.m_LastError);
	}

	[Fact]
	public void AMapEventIconOpensItsDialogAndAPlacedRewardComesAsAPresent()
	{
		ToMap();
		Tap("Field_1");
		Shows(M.FIELD_MAP);
		UIMapEventDialog dialog = UnityEngine.Object.FindObjectOfType<UIMapEventDialog>();
		Func<string, Collider> icon = name => GameObject.Find(name).GetComponent<Collider>();
		Until(() => icon("MapEvent_1").enabled);
		Tap("MapEvent_1");
		Until(() => dialog.GetState() == UIMapEventDialog.eState.Stay);
		Assert.Equal("A chest lies on the road.", SceneKit.Get<UILabel>(dialog, "m_Text1").text);
		Tap("OnButton_Cancel");
		Shows(M.FIELD_MAP);

		Until(() => icon("MapEvent_2").enabled);
		Tap("MapEvent_2");
		Until(() => dialog.GetState() == UIMapEventDialog.eState.Stay);
		Tap("OnButton_OK");
		Until(() => ClientData.m_Presents != null && ClientData.m_Presents.Count == 1 && Menu.IsMenuChangeEnable());
		Assert.Equal(1, ClientData.m_Presents[0].present_type);
		Assert.Equal(2u, ClientData.m_Presents[0].present_param_0);
	}

	/// <summary>From the map to the quest list of the field's quest event (MapEvent_1).</summary>
	static void ToEventQuests()
	{
		Tap("Field_1");
		Shows(M.FIELD_MAP);
		EventQuests();
	}

	/// <summary>From the field to its quest event's list; gives the tries left its dialog tells.</summary>
	static string EventQuests()
	{
		Tap("MapEvent_1");
		UIMapEventDialog dialog = UnityEngine.Object.FindObjectOfType<UIMapEventDialog>();
		Until(() => dialog.GetState() == UIMapEventDialog.eState.Stay);
		string tries = SceneKit.Get<UILabel>(dialog, "m_Text3").text;
		Tap("OnButton_OK");
		Shows(M.SELECT_QUEST);
		return tries;
	}

	[Fact]
	public void AMapEventsQuestListShowsItsQuestsAndAnOrderSpendsATry()
	{
		ToMap();
		ToEventQuests();
		Assert.Equal("The chest's keeper", GameObject.Find("Quest_3001").GetComponentInChildren<UILabel>().text);
		// Back on the field, the event's icon takes a tap again.
		Tap("BackButton");
		Shows(M.FIELD_MAP);
		Assert.Equal(string.Format(GameText.Get("ME_QUEST_COUNT"), 3), EventQuests());
		Tap("Quest_3001");
		Until(() => Application.loadedLevelName == "MAIN_GAME");
		Assert.Equal(1, Server.MapEventCount(ClientData.m_ComPlayerData.user_id, 1));
		// The enemies its map places are of its table: each placed one is on the field.
		Until(() => UnityEngine.Object.FindObjectOfType<SelectPanelManager>() is SelectPanelManager board && board.RestoreFinish);
		Assert.NotEmpty(ClientData.m_LastGetEnemyInfo);
		Assert.All(ClientData.m_LastGetEnemyInfo, i => Assert.NotNull(Singleton<EnemyManager>.Instance.GetEnemy(i.x, i.y)));
		// Back in the menu, on the field last shown, its event counts the try spent.
		Enter("MAIN_MENU");
		Shows(M.FIELD_MAP);
		Assert.Equal(string.Format(GameText.Get("ME_QUEST_COUNT"), 2), EventQuests());
	}

	[Fact]
	public void AQuestOrderedWithTooLittleStaminaLeadsToTheStaminaShopAndBack()
	{
		ToMap();
		for (int i = 0; i < 3; i++)
		{
			Singleton<ComManager>.Instance.OrderQuest(1001, 0, 0);
			Until(ComManager.IsEnd);
		}
		ToEventQuests();
		Tap("Quest_3001");
		Until(() => Menu.m_MenuMode == M.SHOP_AP);
		Assert.Equal(GameText.Get("DLG_AP_RECOVER"), Asked().Messages[0].text);
		TapButton1(Asked());
		Until(() => ClientData.m_ComPlayerData.action_point == 30);
		TapButton1(Asked());
		Shows(M.SELECT_QUEST);
		Tap("Quest_3001");
		Until(() => Application.loadedLevelName == "MAIN_GAME");
		Assert.Equal(25, ClientData.m_ComPlayerData.action_point);
	}

	[Fact]
	public void UnitListPagesThroughTwoPages()
	{
		Enter("MAIN_MENU");
		Server.GiveUnits(ClientData.m_ComPlayerData.user_id, GlobalDefines.MainUnitNumber[0], GlobalDefines.UnitList_UsePagingCount);
		LogIn();
		Tap("Tab_Unit");
		Shows(M.UNIT_MENU);
		Tap("UnitView");
		Shows(M.UNIT_VIEW);
		MMUnitList list = UnityEngine.Object.FindObjectOfType<MMUnitList>();
		Assert.Equal("1/2", list.m_PageLabel.text);
		Tap(list.m_NextPageButton);
		Assert.Equal("2/2", list.m_PageLabel.text);
		Assert.Single(list.m_PagingGrid.GetComponentsInChildren<UnitPanel>());
		Tap(list.m_NextPageButton);
		Assert.Equal("1/2", list.m_PageLabel.text);
	}
}
