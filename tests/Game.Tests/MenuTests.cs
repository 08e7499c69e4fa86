using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// The menu screens driven as the program runs them, through the start's MAIN_MENU scene against
/// the stand-in server. A test also fails when the game logged an exception.
/// </summary>
public class MenuTests : SceneTest
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static object Get(object target, string field) { return target.GetType().GetField(field, All).GetValue(target); }
	static void Set(object target, string field, object value) { target.GetType().GetField(field, All).SetValue(target, value); }
	static int Mode(UIBase ui) { return (int)typeof(UIBase).GetField("m_Mode", All).GetValue(ui); }

	/// <summary>Runs frames until the menu shows this screen and takes a change again.</summary>
	static void Shows(MainMenu menu, M mode)
	{
		Until(() => menu.m_MenuMode == mode && menu.IsMenuChangeEnable());
	}

	static T Screen<T>(MainMenu menu) where T : UIMenuCtrl { return (T)Array.Find(menu.m_MenuCtrls, c => c is T); }

	/// <summary>A tap on the scene's button of this name under the parent.</summary>
	static void Press(Component parent, string button)
	{
		Tap(parent.transform.Find(button).gameObject);
		Engine.Step();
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
		TapButton(dlg, button);
		Until(() => dlg == null || dlg.dmode == Dialog.Mode.Deactive);
		return text;
	}

	[Fact]
	public void TheEtcMenusHelpShowsEachTopicsText()
	{
		MainMenu menu = EnterMenu();
		Tap("Tab_Etc");
		Shows(menu, M.ETC_MENU);
		Press(Screen<MMEtcMenu>(menu), "Button_help");
		Shows(menu, M.ETC_HELP_MENU);
		Tap("HelpButton");
		Assert.Equal(GameText.Get("MH_HELP_MENU"), Answer(OpenDialog()));

		Press(Screen<MMHelpMenu>(menu), "05_other");
		Shows(menu, M.ETC_HELP_OTHER);
		string[] topics = { "01_user_rank", "02_stamina", "03_friend", "04_friend_point", "05_friend_invite", "06_friend_post", "07_friend_serch", "08_delete", "09_dataTrans" };
		string[] keys = { "USER_RANK", "STAMINA", "FRIEND", "FRIEND_POINT", "FRIEND_INVITE", "FRIEND_POST", "FRIEND_SERCH", "DELETE", "DATA_TRANS" };
		for (int i = 0; i < topics.Length; i++)
		{
			Press(Screen<MMHelpOther>(menu), topics[i]);
			Assert.Equal(GameText.Get("HELP_MSG_" + keys[i]), Answer(OpenDialog()));
		}
	}

	/// <summary>The accessory slots bought with a quartz from the shop tab: its confirmation taken, the server's answer shown, back to the shops.</summary>
	[Fact]
	public void TheAccessorySlotShopBuysSlotsForAQuartz()
	{
		MainMenu menu = EnterMenu();
		Tap("Tab_Shop");
		Shows(menu, M.SHOP_MENU);
		Tap("ClickAccessorySlotPlus");
		Answer(OpenDialog());
		Assert.Equal(string.Format(GameText.Get("DLG_AC_SUCCESS"), 55), Answer(OpenDialog()));
		Assert.Equal(4, ClientData.m_ComPlayerData.total_paid_point);
		Assert.Equal(55, ClientData.m_ComPlayerData.max_accessory);
		Shows(menu, M.SHOP_MENU);
	}

	[Fact]
	public void FriendSearchFindsAPlayerByIdAndSendsTheRequest()
	{
		// Another player on the server.
		ComManager.CreateAPIToken();
		ComManager.CreateUUID("other", GlobalDefines.MainUnitNumber[0]);
		Until(ComManager.IsEnd);
		uint other = ClientData.m_ComPlayerData.user_id;
		MainMenu menu = EnterMenu();
		MMFriendSearch search = Screen<MMFriendSearch>(menu);
		Tap("Tab_Friend");
		Shows(menu, M.FRIEND_MENU);
		Tap("ClickFriendSearch");
		Shows(menu, M.FRIEND_SEARCH);

		// The ID typed into the search screen's input, its OK tapped.
		Dialog input = (Dialog)Get(search, "m_InputDialog");
		UILabel id = (UILabel)Get(search, "m_LabelFindID");
		id.text = other.ToString();
		TapButton1(input);
		Dialog result = (Dialog)Get(search, "m_ResultDialog");
		Until(() => result.dmode == Dialog.Mode.Stay);
		Assert.Equal(other, search.m_FriendData.user_id);
		Assert.True(search.m_FriendPanel.gameObject.activeInHierarchy);
		TapButton1(result);
		Assert.Equal(GameText.Get("DLG_FF_DONE"), Answer(OpenDialog()));

		// An unknown ID after that finds no one.
		id.text = "99999999";
		TapButton1(input);
		Assert.Equal(GameText.Get("DLG_FF_NOF"), Answer(OpenDialog()));
		Assert.False(search.m_FriendPanel.gameObject.activeInHierarchy);

		// Escape goes back, then asks to return to the title.
		Shows(menu, M.FRIEND_SEARCH);
		Escape();
		Shows(menu, M.FRIEND_MENU);
		Escape();
		Assert.Equal(GameText.Get("DLG_RETURN_TITLE"), OpenDialog().Messages[0].text);
	}

	static bool ShopWaits(MMShopQuartz shop)
	{
		return shop.menuActive && Mode(shop) == 5700;
	}

	[Fact]
	public void AgeCeilingAndPaidQuartzCapRefuseAPurchase()
	{
		MainMenu menu = EnterMenu();
		MMShopQuartz shop = Screen<MMShopQuartz>(menu);
		// No quartz: the stamina shop offers to buy some, after the buyer's age.
		ClientData.m_ComPlayerData.total_paid_point = 0;
		ClientData.m_ComPlayerData.action_point = 0;
		Tap("Tab_Shop");
		Shows(menu, M.SHOP_MENU);
		Tap("ClickStamina");
		Answer(OpenDialog());
		Answer(OpenDialog(), 1);
		Assert.Equal(GameText.Get("DLG_MINORITY_PAYMENT"), Answer(OpenDialog()));
		Until(() => ShopWaits(shop));
		Assert.Equal(ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_16UNDER, MMShopQuartz.m_BuyerAge);

		// 4000 spent this month: 1000 more reaches the ceiling of 5000, 2400 more passes it.
		ClientData.m_ComPlayerData.payment_total = 4000;
		shop.UpdatePurchaseFlag();
		Assert.Equal(new[] { true, true, false }, shop.m_List.ConvertAll(q => q.m_Purchase));
		Press(shop.m_List[2].m_Transform, "03");
		Assert.Equal(GameText.Get("DLG_PURCHASE_CEILING_OVER"), Answer(OpenDialog()));
		MMShopQuartz.m_BuyerAge = ShopQuartz.E_BUYER_AGE.E_BUYER_AGE_20ABOVE;
		shop.UpdatePurchaseFlag();
		Assert.True(shop.m_List.TrueForAll(q => q.m_Purchase));

		// Paid quartz may not pass 99999 with the product's quartz.
		ClientData.m_ShopProductMaster = new[] { new MasterDataRTD.ShopProductMaster { product_id = "quartz_10", point = 10, free_point = 1 } };
		ClientData.m_ComPlayerData.total_paid_point = 99990;
		Until(() => ShopWaits(shop));
		Press(shop.m_List[1].m_Transform, "02");
		Assert.Equal(GameText.Get("DLG_LIMIT_STONE"), Answer(OpenDialog()));
		Until(() => ShopWaits(shop));
	}

	[Fact]
	public void TheReviewBonusComesAsAPresentAndTheSearchTakesTapsAgain()
	{
		MainMenu menu = EnterMenu();
		MMFriendSearch search = Screen<MMFriendSearch>(menu);
		Tap("Tab_Friend");
		Shows(menu, M.FRIEND_MENU);
		Tap("ClickFriendSearch");
		Shows(menu, M.FRIEND_SEARCH);
		Press(search, "ReviewButton");
		Assert.Equal(GameText.Get("REVIEW_AFTER"), Answer(OpenDialog()));
		Until(() => Mode(search) == 2);
		Assert.True(ClientData.m_PlayerLogin.review_bonus);
		// A second tap opens the page only.
		Press(search, "ReviewButton");
		Frames(3);
		Assert.Equal(2, Mode(search));
		search.StartCoroutine(ComManager.Instance.GetPresents());
		Until(() => ComManager.IsEnd() && ClientData.m_Presents != null);
		Assert.Single(ClientData.m_Presents);
		Assert.Equal(2, Log.Split("Application.OpenURL").Length - 1);
	}
}
