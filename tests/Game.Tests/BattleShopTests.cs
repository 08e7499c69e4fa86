using System;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle shop, opened from the continue dialog of a fallen party as the MAIN_GAME scene holds
/// it, against the stand-in server and the unpaying billing stand-in. A test also fails when the
/// game logged an exception.
/// </summary>
public class BattleShopTests : EngineTest, IDisposable
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	readonly GameServer m_Server;
	readonly StringWriter m_Log = new StringWriter();
	readonly TextWriter m_Out = Console.Out;
	readonly string m_OldServer = Environment.GetEnvironmentVariable("GAME_SERVER");

	public BattleShopTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "battleshoptests-" + Guid.NewGuid().ToString("N")));
		m_Server = GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", m_Server.Address);
		Console.SetOut(m_Log);
		// A new player on the server who has done the tutorial, signed up on this device.
		ApplicationRTD.SceneManager.isLoaded = true;
		typeof(ComManager).GetField("m_SeqEnd", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
		SaveDataManager.Load();
		ComManager.CreateAPIToken();
		ComManager.CreateUUID("tester", GlobalDefines.MainUnitNumber[0]);
		Until(ComManager.IsEnd);
		Assert.Equal(CommunicationRTD.PROC_CODE.OK, ComManager.m_LastError);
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

	/// <summary>Runs frames until the condition holds; fails after 30 s.</summary>
	static void Until(Func<bool> done)
	{
		System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		for (; !done(); Engine.Step()) Assert.True(clock.Elapsed.TotalSeconds < 30, "waited in vain");
	}

	static int Mode(BattleShopMenu shop) { return (int)typeof(BattleShopMenu).GetField("m_Mode", All).GetValue(shop); }

	static GameObject Child(Component parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>Gives the object's empty serialized fields (and those of its serializable parts) a child each.</summary>
	static void Fill(object target, Component owner)
	{
		for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(All))
			{
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (ft == typeof(Dialog) || (v != null && !(v is UnityEngine.Object o && o == null))) continue;
				if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft == typeof(GameObject)) f.SetValue(target, Child(owner, f.Name));
				else if (ft == typeof(Renderer)) f.SetValue(target, Child(owner, f.Name).AddComponent<MeshRenderer>());
				else if (typeof(Component).IsAssignableFrom(ft)) f.SetValue(target, Child(owner, f.Name).AddComponent(ft));
				else if (ft.IsClass && ft.IsSerializable && ft != typeof(string)) { object part = Activator.CreateInstance(ft, true); Fill(part, owner); f.SetValue(target, part); }
			}
		}
	}

	/// <summary>The continue screen with its (inactive) battle shop, the shop's parts and its product row template.</summary>
	static BattleShopMenu Scene(out GameStatus status)
	{
		status = Make<GameStatus>("GameStatus");
		GameObject go = Child(status, "BattleShop");
		go.SetActive(false);
		go.AddComponent<BoxCollider>();
		BattleShopMenu shop = go.AddComponent<BattleShopMenu>();
		BtnShopProduct row = Child(shop, "ShopItem").AddComponent<BtnShopProduct>();
		Fill(row, row);
		Child(row, "Button").AddComponent<UIButtonMessage>();
		shop.m_OriginalButton = row.transform;
		Fill(shop, shop);
		shop.menuTitle.AddComponent<Animation>();
		UIScrollBar bar = (UIScrollBar)typeof(BattleShopMenu).GetField("m_ScrollBar", All).GetValue(shop);
		bar.background = Child(bar, "Background").AddComponent<UISprite>();
		bar.foreground = Child(bar, "Foreground").AddComponent<UISprite>();
		typeof(GameStatus).GetField("m_ShopObject", All).SetValue(status, go);
		return shop;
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
		Waiting().OnButton3();
		Dialog ages = Waiting();
		Assert.Equal(GameText.Get("DLG_AGECOMF_MESSAGE"), ages.Messages[0].text);
		if (age == 1) ages.OnButton1(); else if (age == 2) ages.OnButton2(); else ages.OnButton3();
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

		shop.PushButton(Child(shop.m_List[1].m_Transform, "002"));
		Engine.Step();
		Assert.NotEqual(5700, Mode(shop));
		Until(() => ShopWaits(shop));
		Assert.Contains("purchase failed (1): The purchase was not paid: quartz_10", m_Log.ToString());
		Assert.False(Singleton<StoreManager>.Instance.paymentSuccess);
		Assert.Equal(paid, ClientData.m_ComPlayerData.total_paid_point);

		// Back leaves the shop for the continue dialog, still unanswered.
		shop.PushBackButton();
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
		minor.OnButton2();
		Until(() => !shop.gameObject.activeSelf);

		// Allowed. 9000 spent (set after the list, as every server answer brings the server's sum;
		// rechecked as 6200 does): 120 and 1000 more stay within the ceiling of 10000, 2400 passes it.
		Buy(2);
		Waiting().OnButton1();
		Until(() => ShopWaits(shop));
		Assert.Equal(new[] { 120, 1000, 2400 }, shop.m_List.ConvertAll(q => q.m_PriceTemp));
		ClientData.m_ComPlayerData.payment_total = 9000;
		shop.UpdatePurchaseFlag();
		Assert.Equal(new[] { true, true, false }, shop.m_List.ConvertAll(q => q.m_Purchase));
		shop.PushButton(Child(shop.m_List[2].m_Transform, "003"));
		Dialog over = Waiting();
		Assert.Equal(GameText.Get("DLG_PURCHASE_CEILING_OVER"), over.Messages[0].text);
		over.OnButton1();
		Until(() => ShopWaits(shop));
		Assert.DoesNotContain("purchase failed", m_Log.ToString());
	}
}
