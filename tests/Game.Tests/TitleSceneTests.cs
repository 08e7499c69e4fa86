using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A new user's tutorial from the TITLE scene as the start loads it: the taps on its dialogs, a
/// starter picked, a name given.
/// </summary>
public class TitleSceneTests : SceneTest
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// A new app: no masters, player or units yet (set before the resident objects are made).
	readonly bool m_NewApp = NewApp();

	static bool NewApp()
	{
		ClientData.ClearMasterData();
		ClientData.m_ComPlayerData = new CommunicationRTD.ComPlayerData();
		ClientData.m_PlayerUnits = null;
		ClientData.m_PartyInfo = null;
		return true;
	}

	static Installer Inst { get { return UnityEngine.Object.FindObjectOfType<Installer>(); } }
	static int Mode { get { return (int)typeof(UIBase).GetField("m_Mode", All).GetValue(Inst); } }
	static T Field<T>(string name) { return (T)typeof(Installer).GetField(name, All).GetValue(Inst); }

	/// <summary>Waits for a dialog that takes a press and presses its first button; gives its message.</summary>
	static string Ok()
	{
		Dialog open = null;
		Until(() => (open = Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None)) != null);
		string text = open.Messages[0].text;
		open.OnButton1();
		return text;
	}

	/// <summary>The title's first taps: past the welcome, a starter picked, up to its party's review.</summary>
	static void PickStarter(int starter)
	{
		Enter("TITLE");
		Ok();
		Until(() => Mode == 2 && Field<Dialog>("m_SelectDialog").dmode == Dialog.Mode.Stay);
		Inst.SendMessage("TouchChara_" + starter);
		Ok();
		Until(() => Field<Dialog>("m_PartyDialog").dmode == Dialog.Mode.Stay);
	}

	[Fact]
	public void ReviewShowsTheChosenStarterFromTheShippedMasters()
	{
		PickStarter(1);
		UnitPanel panel = Field<UnitPanel[]>("m_UnitPanels")[0];
		Assert.Equal(ClientData.firstPlayerUnit[1].ids[0], panel.unit.master.id);
		Assert.Equal("I" + ClientData.firstPlayerUnit[1].ids[0], panel.icon.spriteName);
	}
}
