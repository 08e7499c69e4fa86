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
		EnterMenu();
		Tap("Tab_Etc");
		Until(() => Menu.m_MenuMode == UIMainMenu.MENU_MODE.ETC_MENU && UIMenuCtrl.m_OpenMenuCount == 0);
		Tap("Button_tree");
		Until(() => Tree != null && State(Tree) == "UPDATE");
	}

	static YorishiroTreeUIManager UI { get { return Object.FindObjectOfType<YorishiroTreeUIManager>(); } }

	/// <summary>A touch where the camera shows the object.</summary>
	static void Touch(Component c)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(c.transform.position);
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(screen.x, screen.y) });
		Frames(1);
		Input.SetTouches();
	}

	/// <summary>Presses a button (1 to 4) of the open dialog once it waits for one.</summary>
	static void Press(int button)
	{
		Dialog open = Asked();
		TapButton(open, button);
		Until(() => open == null || open.dmode == Dialog.Mode.Deactive);
	}

	public override void Dispose()
	{
		Input.ResetInput();
		base.Dispose();
	}

	[Fact]
	public void TheEtcMenusTreeItemLoadsTheTreeWhoseWayBackIsTheMenu()
	{
		ToTree();
		Tap("ToRTDButton");
		Until(() => Application.loadedLevelName == "MAIN_MENU");
	}

	[Fact]
	public void ATouchOnASpiritOpensItsStatus()
	{
		ToTree();
		Tap("m_AddButton");
		Press(3);
		Press(1);
		Until(() => State(Tree) == "UPDATE" && ComManager.IsEnd() && !Dialog.IsOpenDialog() && !UI.IsUIAction());
		Touch(Object.FindObjectOfType<ChibiAI>());
		Until(() => typeof(YorishiroTreeUIManager).GetField("m_DialogType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UI).ToString() == "STATUS");
		Press(4);
	}
}
