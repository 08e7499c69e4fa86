using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle shop, opened from the continue dialog of a fallen party as the MAIN_GAME scene holds
/// it, against the stand-in server and the unpaying billing stand-in. A test also fails when the
/// game logged an exception.
/// </summary>
public class BattleShopTests : SceneTest
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static int Mode(BattleShopMenu shop) { return (int)typeof(BattleShopMenu).GetField("m_Mode", All).GetValue(shop); }

	/// <summary>The battle scene as the start builds it: its continue screen and (inactive) battle shop.</summary>
	static BattleShopMenu Scene(out GameStatus status)
	{
		Enter("MAIN_GAME");
		status = UnityEngine.Object.FindObjectOfType<GameStatus>();
		return ((GameObject)typeof(GameStatus).GetField("m_ShopObject", All).GetValue(status)).GetComponent<BattleShopMenu>();
	}

	/// <summary>A tap on a product row's button.</summary>
	static void Tap(Transform row)
	{
		Tap(row.GetComponentInChildren<UIButtonMessage>().gameObject);
	}

	static Dialog Waiting()
	{
		Dialog found = null;
		Until(() => (found = Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None && d.Messages[0].text != null)) != null);
		return found;
	}

	static bool ShopWaits(BattleShopMenu shop) { return shop.gameObject.activeSelf && Mode(shop) == 5700 && !Dialog.IsOpenDialog(); }

	/// <summary>Buy on the continue dialog, then the age dialog's button (1: under 16, 2: 16 to 19, 3: 20 or over).</summary>
	static void Buy(int age)
	{
		Assert.Equal(GameText.Get("DLG_CONTINUE"), Waiting().Messages[0].text);
		TapButton(Waiting(), 3);
		Dialog ages = Waiting();
		Assert.Equal(GameText.Get("DLG_AGECOMF_MESSAGE"), ages.Messages[0].text);
		TapButton(ages, age);
	}

	[Fact]
	public void BuyFromTheContinueDialogListsProductsAndAnUnpaidPurchaseGivesNothing()
	{
		GameStatus status;
		BattleShopMenu shop = Scene(out status);
		int paid = ClientData.m_ComPlayerData.total_paid_point;
		status.OpenContinueDialog();
		// 20 or over goes straight on to the list.
		Buy(3);
		Until(() => ShopWaits(shop));
		Assert.Equal(new[] { "1 Quartz", "10 Quartz", "Sale: 30 Quartz" }, shop.m_List.ConvertAll(q => q.m_BtnObj.m_StrName.text));
		Assert.Equal(new[] { "001", "002", "003" }, shop.m_List.ConvertAll(q => q.m_Transform.name));
		Assert.True(shop.m_List.TrueForAll(q => q.m_Purchase));

		Tap(shop.m_List[1].m_Transform);
		Engine.Step();
		Assert.NotEqual(5700, Mode(shop));
		Until(() => ShopWaits(shop));
		Assert.Contains("purchase failed (1): The purchase was not paid: quartz_10", Log);
		Assert.False(Singleton<StoreManager>.Instance.paymentSuccess);
		Assert.Equal(paid, ClientData.m_ComPlayerData.total_paid_point);

		// Back leaves the shop for the continue dialog, still unanswered.
		Tap("BackButton");
		Until(() => !shop.gameObject.activeSelf);
		Assert.Equal(GameText.Get("DLG_CONTINUE"), Waiting().Messages[0].text);
		Assert.Equal(GameStatus.ContinueResult.None, status.continueResult);
	}

	[Fact]
	public void AMinorConfirmsPayingAndCannotPassTheAgeCeiling()
	{
		GameStatus status;
		BattleShopMenu shop = Scene(out status);
		status.OpenContinueDialog();
		// 16 to 19, not allowed to pay: back to the continue dialog.
		Buy(2);
		Dialog minor = Waiting();
		Assert.Equal(GameText.Get("DLG_MINORITY_PAYMENT"), minor.Messages[0].text);
		TapButton(minor, 2);
		Until(() => !shop.gameObject.activeSelf);

		// Allowed. 9000 spent (set after the list, as every server answer brings the server's sum;
		// rechecked as 6200 does): 120 and 1000 more stay within the ceiling of 10000, 2400 passes it.
		Buy(2);
		TapButton1(Waiting());
		Until(() => ShopWaits(shop));
		Assert.Equal(new[] { 120, 1000, 2400 }, shop.m_List.ConvertAll(q => q.m_PriceTemp));
		ClientData.m_ComPlayerData.payment_total = 9000;
		shop.UpdatePurchaseFlag();
		Assert.Equal(new[] { true, true, false }, shop.m_List.ConvertAll(q => q.m_Purchase));
		Tap(shop.m_List[2].m_Transform);
		Dialog over = Waiting();
		Assert.Equal(GameText.Get("DLG_PURCHASE_CEILING_OVER"), over.Messages[0].text);
		TapButton1(over);
		Until(() => ShopWaits(shop));
		Assert.DoesNotContain("purchase failed", Log);
	}
}
