using System;
using System.Linq;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// The shops played from the start's MAIN_MENU scene against the stand-in server and the unpaying
/// billing stand-in.
/// </summary>
public class ShopSceneTests : SceneTest
{
	static MainMenu Menu() { return EnterMenu(); }

	static T Screen<T>() where T : UIMenuCtrl
	{
		return MainMenu.Instance == null ? null : (T)Array.Find(MainMenu.Instance.m_MenuCtrls, c => c is T);
	}

	static bool Idle()
	{
		MainMenu menu = MainMenu.Instance;
		return menu != null && menu.m_MenuMode == M.WORLD_MAP && menu.IsMenuChangeEnable();
	}

	static int Mode(UIBase ui) { return SceneKit.Get<int>(ui, "m_Mode"); }

	/// <summary>The quartz shop opened from the menu, waiting for a tap on its product rows.</summary>
	static MMShopQuartz QuartzShop(MainMenu menu)
	{
		menu.ClickQuartz();
		MMShopQuartz shop = Screen<MMShopQuartz>();
		Until(() => Waits(shop));
		return shop;
	}

	static bool Waits(MMShopQuartz shop) { return shop.menuActive && Mode(shop) == 5700 && !Dialog.IsOpenDialog(); }

	/// <summary>A tap on a product row's button.</summary>
	static void Tap(ShopQuartz.Quartz row) { row.m_Transform.GetComponentInChildren<UIButtonMessage>().SendMessage("OnClick"); }

	/// <summary>The dialog that waits for a press.</summary>
	static Dialog Shown()
	{
		Dialog found = null;
		Until(() => (found = Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.GetComponentInChildren<UIButtonMessage>() != null)) != null);
		return found;
	}

	/// <summary>Presses the dialog's first button; gives its message.</summary>
	static string Answer(Dialog dlg)
	{
		dlg.GetComponentInChildren<UIButtonMessage>().SendMessage("OnClick");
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
	public void StoppedPurchasesShowTheirMessage()
	{
		MainMenu menu = Menu();
		// A purchase left the shop's last dialog closed, then the player comes back.
		MMShopQuartz shop = QuartzShop(menu);
		Tap(shop.m_List[0]);
		Frames(1);
		Until(() => Waits(shop));
		menu.ClickTabbar_Area();
		Until(Idle);
		Server.PurchaseStop = true;
		menu.ClickQuartz();
		Assert.Equal("purchases are stopped", Answer(Shown()));
		Until(() => menu.m_MenuMode == M.SHOP_MENU && !shop.gameObject.activeSelf);
	}
}
