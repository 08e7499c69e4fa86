using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// The menu screens and the tutorial driven as the program runs them, against the stand-in server:
/// a player signed up there, the scene's objects made here with the serialized fields the screens
/// use, engine frames. A test also fails when the game logged an exception.
/// </summary>
public class MenuTests : EngineTest, IDisposable
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Dictionary<Type, Component> s_Made = new Dictionary<Type, Component>();
	readonly GameServer m_Server;
	readonly StringWriter m_Log = new StringWriter();
	readonly TextWriter m_Out = Console.Out;
	readonly string m_OldServer = Environment.GetEnvironmentVariable("GAME_SERVER");

	public MenuTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "menutests-" + Guid.NewGuid().ToString("N")));
		m_Server = GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", m_Server.Address);
		Console.SetOut(m_Log);
	}

	public void Dispose()
	{
		Console.SetOut(m_Out);
		m_Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", m_OldServer);
		Directory.Delete(Application.persistentDataPath, true);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		Assert.DoesNotContain("Exception: ", m_Log.ToString());
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }
	/// <summary>Runs frames until the condition holds; fails after 30 s.</summary>
	static void Until(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (; !done(); Engine.Step()) Assert.True(clock.Elapsed.TotalSeconds < 30, "waited in vain");
	}

	static object Get(object target, string field) { return target.GetType().GetField(field, All).GetValue(target); }
	static void Set(object target, string field, object value) { target.GetType().GetField(field, All).SetValue(target, value); }
	static int Mode(UIBase ui) { return (int)typeof(UIBase).GetField("m_Mode", All).GetValue(ui); }

	static GameObject Child(Component parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>Gives a scene component's empty serialized fields child objects (one of each game kind, filled in turn) and empty arrays.</summary>
	static void Fill(Component c, int depth = 2)
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(All))
			{
				Type ft = f.FieldType;
				object v = f.GetValue(c);
				if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || (v != null && !(v is UnityEngine.Object o && o == null))) continue;
				if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()))
				{
					f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
				}
				else if (ft.IsClass && ft.IsSerializable && !ft.IsArray && ft != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					object inner = Activator.CreateInstance(ft, true);
					foreach (FieldInfo g in ft.GetFields(All))
					{
						if (typeof(Component).IsAssignableFrom(g.FieldType)) g.SetValue(inner, Child(c, g.Name).AddComponent(g.FieldType));
					}
					f.SetValue(c, inner);
				}
				else if (ft == typeof(GameObject) || ft == typeof(Transform))
				{
					GameObject go = Child(c, f.Name);
					go.AddComponent<Animation>();
					f.SetValue(c, ft == typeof(GameObject) ? (object)go : go.transform);
				}
				else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(UIMenuCtrl).IsAssignableFrom(ft) && ft != typeof(MainMenu))
				{
					bool own = ft.Assembly == typeof(MainMenu).Assembly && ft != typeof(Dialog);
					Component made;
					if (!own || !s_Made.TryGetValue(ft, out made))
					{
						made = Child(c, f.Name).AddComponent(ft);
						if (own) s_Made[ft] = made;
						if (depth > 0 && own && ft != typeof(MMUnitList)) Fill(made, depth - 1);
					}
					f.SetValue(c, made);
				}
			}
		}
	}

	/// <summary>A fresh start of the app on a new device, whatever an earlier test left.</summary>
	static void Fresh()
	{
		Singleton<ApplicationRTD.SceneManager>.Instance.LoadResident();
		ApplicationRTD.SceneManager.isLoaded = true;
		typeof(ComManager).GetField("m_SeqEnd", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
		ClientData.m_useLastMapWorld = true;
		ClientData.mb_RequestLogin = false;
		SaveDataManager.Load();
	}

	/// <summary>A new player on the server who has done the tutorial, signed up on this device.</summary>
	static void SignUp()
	{
		Fresh();
		ComManager.CreateAPIToken();
		ComManager.CreateUUID("tester", GlobalDefines.MainUnitNumber[0]);
		Until(ComManager.IsEnd);
		Assert.Equal(CommunicationRTD.PROC_CODE.OK, ComManager.m_LastError);
		SaveDataManager.m_UserID = ClientData.m_ComPlayerData.user_id.ToString();
		SaveDataManager.m_Tutorial = GlobalDefines.PREFS_TUTO_COMP;
		SaveDataManager.Save();
	}

	/// <summary>The MAIN_MENU scene with the login screen and these screens (hidden until shown).</summary>
	static MainMenu Build(params Type[] screens)
	{
		MainMenu.m_FirstDownload = false;
		MainMenu.InitializeStaticParam();
		s_Made.Clear();
		GameObject root = new GameObject("MainMenu");
		root.SetActive(false);
		MainMenu menu = root.AddComponent<MainMenu>();
		List<UIMenuCtrl> ctrls = new List<UIMenuCtrl> { Child(menu, "Login").AddComponent<MMLogin>() };
		foreach (Type s in screens) ctrls.Add((UIMenuCtrl)Child(menu, s.Name).AddComponent(s));
		menu.m_MenuCtrls = ctrls.ToArray();
		// The party panel, whose touches the frame turns off while it handles a press.
		Child(menu, "UnitParty").AddComponent<MMUnitPartyList>();
		Fill(menu);
		foreach (UIMenuCtrl c in ctrls)
		{
			Fill(c);
			c.gameObject.SetActive(false);
		}
		ResidentManager resident = Singleton<ResidentManager>.Instance;
		resident.m_isOpenInfo = false;
		// The resident makes the login bonus dialog bare: its parts as its prefab holds them.
		Fill(resident.m_UILoginBonusDialog);
		resident.m_UILoginBonusDialog.gameObject.AddComponent<Animation>();
		root.SetActive(true);
		return menu;
	}

	static bool Idle(MainMenu menu)
	{
		return menu.m_MenuMode != M.LOGIN && menu.m_MenuMode != M.DOWNLOAD && menu.IsMenuChangeEnable();
	}

	/// <summary>Runs frames until the menu shows this screen and takes a change again.</summary>
	static void Shows(MainMenu menu, M mode)
	{
		Until(() => Idle(menu) && menu.m_MenuMode == mode);
	}

	static MainMenu Menu(params Type[] screens) { return Login(Build(screens)); }

	/// <summary>Runs the menu through its download and login (a login bonus taken) to the map.</summary>
	static MainMenu Login(MainMenu menu)
	{
		UILoginBonusDialog bonus = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		Until(() => Idle(menu) || bonus.IsOpen());
		if (bonus.IsOpen()) bonus.ClickOK();
		Until(() => Idle(menu));
		return menu;
	}

	/// <summary>A scene object of its own, its fields given.</summary>
	static T Placed<T>() where T : Component
	{
		GameObject root = new GameObject(typeof(T).Name);
		root.SetActive(false);
		T c = root.AddComponent<T>();
		Fill(c);
		root.SetActive(true);
		return c;
	}

	static T Screen<T>(MainMenu menu) where T : UIMenuCtrl { return (T)Array.Find(menu.m_MenuCtrls, c => c is T); }

	/// <summary>A tap on a button of the screen, named as the scene names it.</summary>
	static void Press(UIBase screen, string button)
	{
		screen.PushButton(Child(screen, button));
		Engine.Step();
	}

	static void Tap(string icon)
	{
		Frames(2);
		GameObject.Find(icon).SendMessage("OnClick");
	}

	/// <summary>The dialog waiting for a press.</summary>
	static Dialog OpenDialog()
	{
		Dialog found = null;
		Until(() => (found = Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None && d.GetComponentInChildren<UIButtonMessage>() != null)) != null);
		return found;
	}

	/// <summary>Presses the dialog's button (1 to 3) and waits for it to close; gives its message.</summary>
	static string Answer(Dialog dlg, int button = 1)
	{
		string text = dlg.Messages[0].text;
		if (button == 1) dlg.OnButton1(); else if (button == 2) dlg.OnButton2(); else dlg.OnButton3();
		Until(() => dlg == null || dlg.dmode == Dialog.Mode.Deactive);
		return text;
	}

	[Fact]
	public void LoginShowsTheDaysBonusOnceThenTheMap()
	{
		SignUp();
		MainMenu menu = Build(typeof(MMWorldMap));
		UILoginBonusDialog bonus = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		Until(bonus.IsOpen);
		Frames(100);
		Assert.Equal(M.LOGIN, menu.m_MenuMode);
		bonus.ClickOK();
		Shows(menu, M.WORLD_MAP);
		Assert.Equal(DateTime.Now.Date, SaveDataManager.m_LoginBonusChkTime.Date);

		// A login asked for again (as the map asks for one the next day): no bonus the same day.
		ClientData.mb_RequestLogin = true;
		Until(() => menu.m_MenuMode == M.LOGIN);
		bool shown = false;
		Until(() => { shown |= bonus.IsOpen(); return Idle(menu) && menu.m_MenuMode == M.WORLD_MAP; });
		Assert.False(shown);
	}

	[Fact]
	public void TabsChangeTheScreenOneAtATimeAndBackReturns()
	{
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), typeof(MMEtcMenu), typeof(MMHelpMenu));
		menu.ClickTabbar_Etc();
		// No other change while a screen opens.
		Assert.False(menu.IsMenuChangeEnable());
		menu.ClickTabbar_Area();
		Shows(menu, M.ETC_MENU);
		Assert.False(Screen<MMWorldMap>(menu).gameObject.activeSelf);
		Assert.Equal(GameText.Get("MT_ETC_MENU"), menu.m_TitleLabel.text);

		Press(Screen<MMEtcMenu>(menu), "btn_help");
		Shows(menu, M.ETC_HELP_MENU);
		Assert.True(menu.m_BackButton.activeSelf);
		Assert.True(menu.ClickMenuTitle_Back());
		Shows(menu, M.ETC_MENU);
		Assert.False(Screen<MMHelpMenu>(menu).gameObject.activeSelf);
	}

	[Fact]
	public void HelpShowsTheScreensTextAndOtherTopics()
	{
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), typeof(MMHelpMenu), typeof(MMHelpOther));
		menu.ChangeScreen(M.ETC_HELP_MENU);
		Shows(menu, M.ETC_HELP_MENU);
		menu.ClickMenuTitle_Help();
		Assert.Equal(GameText.Get("MH_HELP_MENU"), Answer(OpenDialog()));

		Press(Screen<MMHelpMenu>(menu), "btn_other");
		Shows(menu, M.ETC_HELP_OTHER);
		Press(Screen<MMHelpOther>(menu), "btn_stamina");
		Assert.Equal(GameText.Get("HELP_MSG_STAMINA"), Answer(OpenDialog()));
	}

	[Fact]
	public void FieldIconLeadsToItsFieldAndAnOpenAreaToQuests()
	{
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), typeof(MMFieldMap));
		Tap("Field_1");
		Shows(menu, M.FIELD_MAP);
		Assert.True(UIFieldMap.IsVisible());
		Assert.False(UIWorldMap.IsVisible());

		Tap("Area_2");
		Assert.Equal(ClientData.GetQuestAreaMaster(2).lock_dialog_msg, Answer(OpenDialog()));
		Assert.Equal(M.FIELD_MAP, menu.m_MenuMode);

		Tap("Area_1");
		Until(() => menu.m_MenuMode == M.SELECT_QUEST);
		Assert.Equal(1u, ClientData.m_QuestAreaID);
	}

	/// <summary>A shop of slots bought with a quartz: its confirmation taken, the server's answer shown, back to the shops.</summary>
	[Theory]
	[InlineData(M.SHOP_FRIEND_PLUS, typeof(MMShopFriend), "DLG_FR_SUCCESS", 25)]
	[InlineData(M.SHOP_ACCESSORY_SLOT_PLUS, typeof(MMShopAccessorySlot), "DLG_AC_SUCCESS", 55)]
	public void SlotShopsBuySlotsForAQuartz(M mode, Type screen, string done, int slots)
	{
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), screen);
		menu.ChangeScreen(mode);
		Answer(OpenDialog());
		Assert.Equal(string.Format(GameText.Get(done), slots), Answer(OpenDialog()));
		Assert.Equal(4, ClientData.m_ComPlayerData.total_paid_point);
		Assert.Equal(slots, mode == M.SHOP_FRIEND_PLUS ? ClientData.m_ComPlayerData.max_friend : ClientData.m_ComPlayerData.max_accessory);
		Shows(menu, M.SHOP_MENU);
	}

	[Fact]
	public void StaminaShopAsksTheServerWhichFindsItFull()
	{
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), typeof(MMShopAP));
		Assert.Equal(GameText.Get("DLG_AP_AP_FULL"), OpenAndAnswer(menu));
		// The client's count fell behind; the server has it full.
		ClientData.m_ComPlayerData.action_point = 0;
		Assert.Equal(GameText.Get("DLG_AP_RECOVER"), OpenAndAnswer(menu));
		Assert.Equal(GameText.Get("DLG_AP_AP_FULL"), Answer(OpenDialog()));
		Assert.Equal(5, ClientData.m_ComPlayerData.total_paid_point);
	}

	static string OpenAndAnswer(MainMenu menu)
	{
		Shows(menu, M.WORLD_MAP);
		menu.ClickStamina();
		return Answer(OpenDialog());
	}

	[Fact]
	public void UnitListPagesOfFiftyWrapAndKeepTheirPage()
	{
		SignUp();
		MainMenu menu = Build(typeof(MMWorldMap), typeof(MMUnitView));
		MMUnitView view = Screen<MMUnitView>(menu);
		view.m_SubMenuCtrl = view.m_UnitList.gameObject.AddComponent<UIMenuCtrl>();
		Login(menu);
		MasterDataRTD.UnitData first = ClientData.m_PlayerUnitsSort[0];
		for (int i = 0; i < 100; i++) ClientData.m_PlayerUnitsSort.Add(first);
		Func<string> page = () => view.m_UnitList.m_PageLabel.text;
		Func<int> shown = () => view.m_UnitList.m_PagingGrid.GetComponentsInChildren<UnitPanel>().Length;

		menu.UnitView();
		Shows(menu, M.UNIT_VIEW);
		Assert.Equal("1/3", page());
		Assert.Equal(50, shown());
		view.m_UnitList.m_BackPageButton.SendMessage("OnClick");
		Assert.Equal("3/3", page());
		Assert.Equal(1, shown());
		view.m_UnitList.m_NextPageButton.SendMessage("OnClick");
		Assert.Equal("1/3", page());
		view.m_UnitList.m_BackPageButton.SendMessage("OnClick");

		// Back on the list later: the same page; with fewer units, the last page there is.
		menu.ClickTabbar_Area();
		Shows(menu, M.WORLD_MAP);
		ClientData.m_PlayerUnitsSort.RemoveRange(60, 41);
		menu.UnitView();
		Shows(menu, M.UNIT_VIEW);
		Assert.Equal("2/2", page());
		Assert.Equal(10, shown());
	}

	[Fact]
	public void FriendSearchFindsAPlayerByIdAndSendsTheRequest()
	{
		SignUp();
		uint other = ClientData.m_ComPlayerData.user_id;
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), typeof(MMFriendSearch));
		MMFriendSearch search = Screen<MMFriendSearch>(menu);
		menu.ClickFriendSearch();
		Shows(menu, M.FRIEND_SEARCH);

		Dialog input = (Dialog)Get(search, "m_InputDialog");
		UILabel id = (UILabel)Get(search, "m_LabelFindID");
		id.text = "99999999";
		input.button = DlgButton.Ok;
		Assert.Equal(GameText.Get("DLG_FF_NOF"), Answer(OpenDialog()));

		id.text = other.ToString();
		input.button = DlgButton.Ok;
		Dialog result = (Dialog)Get(search, "m_ResultDialog");
		Until(() => result.dmode == Dialog.Mode.Stay);
		Assert.Equal(other, search.m_FriendData.user_id);
		result.OnButton1();
		Assert.Equal(GameText.Get("DLG_FF_DONE"), Answer(OpenDialog()));
	}

	/// <summary>The quartz shop with its product row template, as the scene holds it.</summary>
	static MMShopQuartz QuartzShop(MainMenu menu)
	{
		MMShopQuartz shop = Screen<MMShopQuartz>(menu);
		BtnShopProduct row = Child(shop, "ShopItem").AddComponent<BtnShopProduct>();
		Fill(row);
		Child(row, "Button");
		shop.m_OriginalButton = row.transform;
		return shop;
	}

	static bool ShopWaits(MMShopQuartz shop)
	{
		return shop.menuActive && Mode(shop) == 5700;
	}

	[Fact]
	public void QuartzShopListsProductsAndAnUnpaidPurchaseGivesNothing()
	{
		SignUp();
		MainMenu menu = Build(typeof(MMWorldMap), typeof(MMShopQuartz));
		MMShopQuartz shop = QuartzShop(menu);
		Login(menu);
		menu.ClickQuartz();
		Until(() => ShopWaits(shop));
		Assert.Equal(new[] { "1 Quartz", "10 Quartz", "Sale: 30 Quartz" }, shop.m_List.ConvertAll(q => q.m_BtnObj.m_StrName.text));
		Assert.Equal(new[] { 120, 1000, 2400 }, shop.m_List.ConvertAll(q => q.m_PriceTemp));

		Press(shop, "02");
		Assert.False(ShopWaits(shop));
		Until(() => ShopWaits(shop) && !Dialog.IsOpenDialog());
		Assert.False(Singleton<StoreManager>.Instance.paymentSuccess);
		Assert.Equal(5, ClientData.m_ComPlayerData.total_paid_point);
	}

	[Fact]
	public void AgeCeilingAndPaidQuartzCapRefuseAPurchase()
	{
		SignUp();
		MainMenu menu = Build(typeof(MMWorldMap), typeof(MMShopAP), typeof(MMShopQuartz));
		MMShopQuartz shop = QuartzShop(menu);
		Login(menu);
		// No quartz: the stamina shop offers to buy some, after the buyer's age.
		ClientData.m_ComPlayerData.total_paid_point = 0;
		ClientData.m_ComPlayerData.action_point = 0;
		menu.ClickStamina();
		Answer(OpenDialog());
		Answer(OpenDialog(), 1);
		Assert.Equal(GameText.Get("DLG_MINORITY_PAYMENT"), Answer(OpenDialog()));
		Until(() => ShopWaits(shop));
		Assert.Equal(ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER, MMShopQuartz.m_BuyerAge);

		// 4000 spent this month: 1000 more reaches the ceiling of 5000, 2400 more passes it.
		ClientData.m_ComPlayerData.payment_total = 4000;
		shop.UpdatePurchaseFlag();
		Assert.Equal(new[] { true, true, false }, shop.m_List.ConvertAll(q => q.m_Purchase));
		Press(shop, "03");
		Assert.Equal(GameText.Get("DLG_PURCHASE_CEILING_OVER"), Answer(OpenDialog()));
		MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
		shop.UpdatePurchaseFlag();
		Assert.True(shop.m_List.TrueForAll(q => q.m_Purchase));

		// Paid quartz may not pass 99999 with the product's quartz.
		ClientData.m_ShopProductMaster = new[] { new MasterDataRTD.ShopProductMaster { product_id = "quartz_10", point = 10, free_point = 1 } };
		ClientData.m_ComPlayerData.total_paid_point = 99990;
		Until(() => ShopWaits(shop));
		Press(shop, "02");
		Assert.Equal(GameText.Get("DLG_LIMIT_STONE"), Answer(OpenDialog()));
		Until(() => ShopWaits(shop));
	}

	[Fact]
	public void TutorialWelcomesChoosesNamesAndSignsUp()
	{
		Fresh();
		typeof(TitleMenu).GetField("s_Decided", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		GameObject root = new GameObject("TITLE");
		root.SetActive(false);
		Installer installer = root.AddComponent<Installer>();
		// The starter characters to choose from, each a button with its entry animation.
		int n = GlobalDefines.FIRST_UNIT_ANIM.Length;
		GameObject[] charas = new GameObject[n];
		for (int i = 0; i < n; i++) (charas[i] = Child(installer, "chara" + i)).AddComponent<Animation>();
		Set(installer, "m_SelectChara", charas);
		Set(installer, "m_Characters", Array.ConvertAll(charas, c => c.AddComponent<TweenColor>()));
		Set(installer, "m_CharacterBtnScale", Array.ConvertAll(charas, c => c.AddComponent<UIButtonScale>()));
		Set(installer, "m_DefaultCharaTrans", Array.ConvertAll(charas, c => c.transform));
		Fill(installer);
		root.SetActive(true);
		Assert.Equal(GameText.Get("INST_WELCOME_500_NEW"), Answer(OpenDialog()));
		Answer(OpenDialog());
		Assert.Equal(GameText.Get("INST_OTOMO_CHECK_500_NEW"), Answer(OpenDialog()));
		Dialog ask = OpenDialog();
		Assert.Equal(GameText.Get("INST_FIRST_500"), ((UILabel)Get(installer, "m_NameInstLabel")).text);
		Answer(ask);
		Dialog input = OpenDialog();
		((UILabel)Get(installer, "m_NameInputField")).text = "Newbie";
		Answer(input);
		Assert.Equal(string.Format(GameText.Get("INST_NAME_CHECK"), "Newbie"), Answer(OpenDialog()));
		// Signed up: the next step sets up the first quest.
		Until(() => Mode(installer) == 5);
		Assert.Equal("Newbie", ClientData.m_ComPlayerData.user_name);
		Assert.NotEqual(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
	}

	[Fact]
	public void ReviewBonusPresentPanelTellsWhoFromAndUntilWhen()
	{
		SignUp();
		MainMenu menu = Menu(typeof(MMWorldMap), typeof(MMFriendSearch));
		MMFriendSearch search = Screen<MMFriendSearch>(menu);
		menu.ClickFriendSearch();
		Shows(menu, M.FRIEND_SEARCH);
		search.SendMessage("OnClickReview");
		Until(() => Mode(search) == 601);
		search.StartCoroutine(ComManager.Instance.GetPresents());
		Until(() => ComManager.IsEnd() && ClientData.m_Presents.Count == 1);

		PresentPanel panel = Placed<PresentPanel>();
		CommunicationRTD.PresentData present = ClientData.m_Presents[0];
		panel.Setup(present);
		Assert.Equal(GameText.Get("STAFF_NAME"), panel.m_UserName.text);
		DateTime today = DateTime.Now;
		Assert.Equal(today.Year + "/" + today.Month + "/" + today.Day, panel.m_RecvDate.text);
		Assert.Equal(GameText.Get("NONE"), panel.m_LimitDate.text);
		// One that may be opened for seven days, given six and a half days ago: twelve hours left.
		present.open_limit = 1;
		present.date = DateTime.Now.AddDays(-6.5).AddMinutes(1);
		panel.Setup(present);
		Assert.Equal(GameText.Get("CMN_ATO") + 12 + GameText.Get("CMN_HOUR"), panel.m_LimitDate.text);
	}

	[Fact]
	public void ChallengeButtonShowsNextRewardThenBoxThenCompletion()
	{
		SignUp();
		Menu(typeof(MMWorldMap));
		ChallengeMenu challenge = Placed<ChallengeMenu>();
		Func<string> marks = () => string.Join(",", Array.ConvertAll(new[] { "m_SpritePresents", "m_SpriteNext", "m_SpriteComplete" }, f => ((UISprite)Get(challenge, f)).enabled ? f : "-"));
		Action show = () =>
		{
			challenge.Init();
			challenge.m_AreaCategory = 1;
			foreach (MasterDataRTD.QuestMaster q in ClientData.m_QuestMaster) challenge.Init(q);
			challenge.SetUpAreaButton();
		};

		show();
		Assert.Equal(new[] { 1, 0, 0 }, challenge.m_TotalNumber);
		Assert.Equal("-,-,-", marks());
		Assert.False(challenge.m_ButtonStatus.gameObject.activeSelf);
		challenge.m_ChallengeNext.Init(challenge);
		Assert.Equal(string.Format(GameText.Get("CHALLENGE_NEXT"), 1), challenge.m_ChallengeNext.m_RestLabel.text);

		ClientData.m_PlayerLogin.quest_challenge_state = new[] { new CommunicationRTD.QuestChallengeState { quest_id = 1001, challenge_id = 1, state = 1 } };
		show();
		Assert.Equal("m_SpritePresents,-,-", marks());
		Assert.True(challenge.m_ButtonStatus.gameObject.activeSelf);
		challenge.m_ChallengePresent.Init(challenge);
		Assert.Equal(string.Format(GameText.Get("CHALLENGE_REWARD_1"), 5), challenge.m_ChallengePresent.m_RewardLabel.text);

		ClientData.m_PlayerLogin.quest_challenge_reward_state = new[] { new CommunicationRTD.QuestChallengeRewardState { reward_id = 1, state = 1 } };
		show();
		Assert.Equal("-,-,m_SpriteComplete", marks());
	}
}
