using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine (no objects, clock at zero) with the resident objects that
/// the title scene makes for the whole run (ApplicationRTD.SceneManager.LoadResident), and no quest
/// left halfway, as a new run's client (ForgetPlayer); it taps a scene's buttons as a user does (Tap).
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		ForgetPlayer();
		Engine.Reset();
		SaveDataManager.SaveFuncGameRestoreClear();
		new GameObject("SceneManager").AddComponent<ApplicationRTD.SceneManager>().LoadResident();
	}

	/// <summary>A new run's client: no player, no quest ordered or just won (what an earlier test left).</summary>
	protected static void ForgetPlayer()
	{
		ClientData.m_ComPlayerData = new CommunicationRTD.ComPlayerData();
		ClientData.m_PlayerLogin = null;
		ClientData.m_PartyInfo = null;
		ClientData.m_SelectedQuest = null;
		ClientData.m_BattleWin = false;
		MainMenu.m_FirstDownload = false;
	}

	/// <summary>Frames a wait may take, not counting those while a web request is on its way.</summary>
	const int FrameCap = 50000;

	/// <summary>
	/// Counts one frame of a wait; false once the wait has taken FrameCap frames. A frame while a
	/// web request is on its way is not counted and lets the server's threads run a moment.
	/// </summary>
	protected static bool Within(ref int frames)
	{
		if (!Engine.WebRequestsRunning) return ++frames < FrameCap;
		System.Threading.Thread.Sleep(1);
		return true;
	}

	/// <summary>Runs engine frames until done; false past the frame cap.</summary>
	protected static bool RunUntil(System.Func<bool> done)
	{
		for (int frames = 0; !done(); Engine.Step()) if (!Within(ref frames)) return false;
		return true;
	}

	/// <summary>Whether a point a camera projected (WorldToScreenPoint) is in front of it and inside the screen.</summary>
	protected static bool OnScreen(Vector3 at)
	{
		return at.z > 0f && at.x >= 0f && at.x <= Screen.width && at.y >= 0f && at.y <= Screen.height;
	}

	protected static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// A user's tap on the scene's button object of that name, as NGUI sends it: OnClick to the
	/// active object, once a finger can reach it (its collider enabled). Fails when no such button
	/// comes, nothing on it receives the tap or its message names a method its target lacks.
	/// </summary>
	protected static void Tap(string name)
	{
		GameObject button = null;
		Until(() => Touchable(button = GameObject.Find(name)));
		Tap(button);
	}

	protected static void Tap(GameObject button)
	{
		Until(() => Touchable(button));
		Assert.True(Array.Exists(button.GetComponentsInChildren<MonoBehaviour>(), c => c.gameObject == button && Receives(c)), "nothing receives a tap on " + button.name);
		foreach (UIButtonMessage message in Array.FindAll(button.GetComponentsInChildren<UIButtonMessage>(), m => m.gameObject == button && m.enabled))
		{
			GameObject to = message.target != null ? message.target : button;
			Assert.True(string.IsNullOrEmpty(message.functionName) || Array.Exists(to.GetComponentsInChildren<MonoBehaviour>(true), c => c.gameObject == to && Has(c.GetType(), message.functionName)), "nothing on " + to.name + " receives " + message.functionName + " from a tap on " + button.name);
		}
		button.SendMessage("OnClick");
	}

	/// <summary>A tap on an open dialog's first button.</summary>
	protected static void TapButton1(Dialog dialog) { TapButton(dialog, 1); }

	/// <summary>A tap on an open dialog's button (1 to 4).</summary>
	protected static void TapButton(Dialog dialog, int button) { Tap(dialog.transform.Find("Window/Button" + button).gameObject); }

	protected static bool Touchable(GameObject button)
	{
		Collider touched = button != null && button.activeInHierarchy ? button.GetComponent<Collider>() : null;
		return touched != null && touched.enabled;
	}

	static bool Receives(MonoBehaviour c)
	{
		for (Type t = c.GetType(); c.enabled && t != typeof(MonoBehaviour); t = t.BaseType)
			if (t.GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null) return true;
		return false;
	}

	/// <summary>Whether the type has a method of the name a message can call (none or one argument).</summary>
	static bool Has(Type type, string method)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			if (Array.Exists(t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly), m => m.Name == method && m.GetParameters().Length <= 1)) return true;
		return false;
	}

	protected static void Frames(int n) { for (int i = 0; i < n; i++) Scenes.Step(); }

	/// <summary>Runs frames until the condition holds; fails past the frame cap (Within).</summary>
	protected static void Until(Func<bool> done)
	{
		for (int frames = 0; !done(); Scenes.Step()) Assert.True(Within(ref frames), "waited in vain");
	}
}
