using System;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// The shops played from the start's MAIN_MENU scene against the stand-in server and the unpaying
/// billing stand-in.
/// </summary>
public class ShopSceneTests : SceneTest
{
	/// <summary>The main menu past its login on the shop tab's menu.</summary>
	internal static MainMenu Menu()
	{
		MainMenu menu = EnterMenu();
		Tap("Tab_Shop");
		Shows(M.SHOP_MENU);
		return menu;
	}

	static T Screen<T>() where T : UIMenuCtrl
	{
		return MainMenu.Instance == null ? null : (T)Array.Find(MainMenu.Instance.m_MenuCtrls, c => c is T);
	}

	static int Mode(UIBase ui) { return SceneKit.Get<int>(ui, "m_Mode"); }

	/// <summary>The quartz shop opened from the menu, waiting for a tap on its product rows.</summary>
	static MMShopQuartz QuartzShop(MainMenu menu)
	{
		Tap("ClickQuartz");
		MMShopQuartz shop = Screen<MMShopQuartz>();
		Until(() => Waits(shop));
		return shop;
	}

	static bool Waits(MMShopQuartz shop) { return shop.menuActive && Mode(shop) == 5700 && !Dialog.IsOpenDialog(); }

	/// <summary>Runs frames until the menu shows the mode and takes a change again.</summary>
	static void Shows(M mode) { Until(() => MainMenu.Instance.m_MenuMode == mode && MainMenu.Instance.IsMenuChangeEnable()); }

	/// <summary>A tap on a product row's button.</summary>
	static void Tap(ShopQuartz.Quartz row) { Tap(row.m_Transform.GetComponentInChildren<UIButtonMessage>().gameObject); }

	/// <summary>The dialog waiting for a press, or null.</summary>
	static Dialog Waiting()
	{
		return Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None && d.GetComponentInChildren<UIButtonMessage>() != null);
	}

	/// <summary>The dialog that waits for a press.</summary>
	static Dialog Shown()
	{
		Until(() => Waiting() != null);
		return Waiting();
	}

	/// <summary>Presses the dialog's first button; gives its message.</summary>
	static string Answer(Dialog dlg)
	{
		Tap(dlg.GetComponentInChildren<UIButtonMessage>().gameObject);
		return dlg.Messages[0].text;
	}

	[Fact]
	public void QuartzShopListsTheProductsInRows()
	{
		MMShopQuartz shop = QuartzShop(Menu());
		Assert.Equal(new[] { "1 Quartz", "10 Quartz", "Sale: 30 Quartz" }, shop.m_List.ConvertAll(q => q.m_BtnObj.m_StrName.text));
		Assert.Equal(new[] { "ShopItem_01", "ShopItem_02", "ShopItem_03" }, shop.m_List.ConvertAll(q => q.m_Transform.name));
		// The quartz each gives, from the shop product master downloaded with the menu's masters.
		Assert.Equal(new[] { 1, 10, 30 }, new[] { 0, 1, 2 }.Select(ClientData.GetQuartzNum));
		Assert.Equal(new[] { 0, 1, 5 }, new[] { 0, 1, 2 }.Select(ClientData.GetFreeQuartzNum));
	}

	[Fact]
	public void AnUnpaidPurchaseGivesNothingAndTheListStays()
	{
		MMShopQuartz shop = QuartzShop(Menu());
		int quartz = ClientData.m_ComPlayerData.total_paid_point;
		Tap(shop.m_List[1]);
		Frames(1);
		Assert.False(Waits(shop));
		Until(() => Waits(shop));
		Assert.Contains("The purchase was not paid: quartz_10", Log);
		Assert.Equal(quartz, ClientData.m_ComPlayerData.total_paid_point);
		Assert.Equal(3, shop.m_List.Count);
	}

	[Fact]
	public void TheStopMessageShowsWhenTheShopIsReopenedRightAfterAPurchase()
	{
		MainMenu menu = Menu();
		// Right after a purchase, while its "Connecting..." notice closes, the player comes back.
		MMShopQuartz shop = QuartzShop(menu);
		Tap(shop.m_List[0]);
		Until(() => Mode(shop) == 6000);
		Until(() => Mode(shop) == 5700);
		Server.PurchaseStop = true;
		Tap("Tab_Shop");
		Until(() => menu.m_MenuMode == M.SHOP_MENU && menu.IsMenuChangeEnable());
		Tap("ClickQuartz");
		Assert.Equal("purchases are stopped", Answer(Shown()));
		Until(() => menu.m_MenuMode == M.SHOP_MENU && !shop.gameObject.activeSelf);
	}

	[Fact]
	public void APurchaseTheStorePassesGrantsItsQuartz()
	{
		MainMenu menu = Menu();
		MMShopQuartz shop = QuartzShop(menu);
		int quartz = ClientData.m_ComPlayerData.total_paid_point;
		Tap(shop.m_List[1]);
		// The store's answer, raised after billing refused and before the shop reads it.
		Until(() => Mode(shop) == 5800);
		GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = "quartz_10", orderId = "GPA.1", originalJson = "{\"orderId\":\"GPA.1\",\"productId\":\"quartz_10\"}", signature = "sig1" });
		Assert.Equal(string.Format(GameText.Get("DLG_BOUGHT_STONE"), 11), Answer(Shown()));
		Until(() => Waits(shop));
		Assert.Equal(quartz + 11, ClientData.m_ComPlayerData.total_paid_point);
		Assert.Equal(1000, ClientData.m_ComPlayerData.payment_total);
		Assert.Equal((quartz + 11).ToString(), menu.m_PanelHeader.Find("Label_quartz").GetComponent<UILabel>().text.Trim());
	}

	[Fact]
	public void StaminaBoughtAfterAQuestWasOrderedRefillsIt()
	{
		MainMenu menu = Menu();
		Singleton<ComManager>.Instance.OrderQuest(1001, 0, 0);
		Until(ComManager.IsEnd);
		Assert.Equal(20, ClientData.m_ComPlayerData.action_point);
		Tap("ClickStamina");
		Assert.Equal(GameText.Get("DLG_AP_RECOVER"), Answer(Shown()));
		Assert.Equal(GameText.Get("DLG_AP_RECOVERD"), Answer(Shown()));
		Assert.Equal(30, ClientData.m_ComPlayerData.action_point);
		Assert.Equal(4, ClientData.m_ComPlayerData.total_paid_point);
	}

	[Fact]
	public void WithoutQuartzASlotShopAsksToBuySomeAndSpendsNothing()
	{
		MainMenu menu = Menu();
		// The new player's 5 quartz go on friend slots.
		for (int i = 0; i < 5; i++)
		{
			Tap("ClickFriendPlus");
			Answer(Shown());
			Answer(Shown());
			Shows(M.SHOP_MENU);
		}
		int friends = ClientData.m_ComPlayerData.max_friend;
		Assert.Equal(0, ClientData.m_ComPlayerData.total_paid_point);
		Tap("ClickFriendPlus");
		Assert.Equal(GameText.Get("DLG_FR_NO_QUARTZ"), Answer(Shown()));
		Assert.Equal(GameText.Get("DLG_AGECOMF_MESSAGE"), Answer(Shown()));
		Assert.Equal(friends, ClientData.m_ComPlayerData.max_friend);
		Assert.Equal(0, ClientData.m_ComPlayerData.total_paid_point);
	}
}
