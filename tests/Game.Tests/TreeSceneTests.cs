using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The Yorishiro tree scene as the start builds it, come to from the main menu's Etc menu, and
/// touched as a user touches it.
/// </summary>
public class TreeSceneTests : SceneTest
{
	static MainMenu Menu { get { return Object.FindObjectOfType<MainMenu>(); } }
	static SceneYorishiroTree Tree { get { return Object.FindObjectOfType<SceneYorishiroTree>(); } }

	static string State(object o)
	{
		return o.GetType().GetField("m_State", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o).ToString();
	}

	/// <summary>The main menu past its login bonus, the Etc menu, its tree item: the tree scene up and taking touches.</summary>
	static void ToTree()
	{
		Enter("MAIN_MENU");
		UILoginBonusDialog bonus = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		Until(bonus.IsOpen);
		bonus.ClickOK();
		Until(() => Menu.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP);
		// The Etc menu as its buttons open it (the tab bar waits for the world map, which takes no input yet).
		Menu.EtcMenu();
		Until(() => Menu.m_MenuMode == UIMainMenu.MENU_MODE.ETC_MENU && UIMenuCtrl.m_OpenMenuCount == 0);
		GameObject.Find("Button_tree").SendMessage("OnClick");
		Until(() => Tree != null && State(Tree) == "UPDATE");
	}

	static YorishiroTreeUIManager UI { get { return Object.FindObjectOfType<YorishiroTreeUIManager>(); } }

	[Fact]
	public void TheEtcMenusTreeItemLoadsTheTreeWhoseWayBackIsTheMenu()
	{
		ToTree();
		UI.OnTouch_UIButtonToRTD();
		Until(() => Application.loadedLevelName == "MAIN_MENU");
	}
}
