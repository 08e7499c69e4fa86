using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// A test of the program as the start joins it: its own stand-in server and data folder, the start's
/// scene builders registered, a scene entered the start's way (Scenes.Enter) and frames run as the
/// start runs them. The test fails when the game logged an exception.
/// </summary>
public abstract class SceneTest : EngineTest, IDisposable
{
	protected GameServer Server;
	readonly StringWriter m_Log = new StringWriter();
	readonly TextWriter m_Out = Console.Out;
	// Set before EngineTest makes the resident objects, which read what the data folder keeps.
	readonly string m_Data = OwnDataFolder();

	static string OwnDataFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "scenetest-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
		return folder;
	}

	protected SceneTest()
	{
		Server = GameServer.Start(0);
		Environment.SetEnvironmentVariable(ComManager.SETTING_GAME_SERVER, Server.Address);
		SaveDataManager.Load();
		Scenes.Register();
		Console.SetOut(m_Log);
	}

	public virtual void Dispose()
	{
		Console.SetOut(m_Out);
		Engine.Reset();
		Input.ResetInput();
		Resources.ClearRegistered();
		Server.Stop();
		Environment.SetEnvironmentVariable(ComManager.SETTING_GAME_SERVER, null);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
		if (Directory.Exists(m_Data)) Directory.Delete(m_Data, true);
		string log = m_Log.ToString();
		int at = log.IndexOf("Exception: ");
		Assert.True(at < 0, at < 0 ? "" : log.Substring(at, Math.Min(2000, log.Length - at)));
	}

	/// <summary>
	/// The program stopped (once the request on its way is answered) and started again on the same
	/// data folder: a new stand-in server, which reads what the last one kept there, and a client
	/// that holds no player yet.
	/// </summary>
	protected void Restart()
	{
		Until(ComManager.IsEnd);
		Server.Stop();
		Server = GameServer.Start(0);
		Environment.SetEnvironmentVariable(ComManager.SETTING_GAME_SERVER, Server.Address);
		ForgetPlayer();
	}

	/// <summary>What the game logged so far.</summary>
	protected string Log { get { return m_Log.ToString(); } }

	protected static void Enter(string scene)
	{
		Scenes.Enter(scene);
		Scenes.Step();
	}

	/// <summary>
	/// The main menu as a new run of the program enters it the start's way, past its login (the
	/// bonus dialog, the streak bonus, the news) on the world map.
	/// </summary>
	protected static MainMenu EnterMenu()
	{
		ClientData.m_PlayerLogin = null;
		ClientData.m_useLastMapWorld = true;
		MainMenu.m_FirstDownload = false;
		Enter("MAIN_MENU");
		Until(Singleton<ResidentManager>.Instance.m_UILoginBonusDialog.IsOpen);
		Tap("Button_OK");
		TapButton1(Asked());	// the login streak's bonus
		Tap("CloseButton");	// the news
		Until(() => MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP && MainMenu.Instance.IsMenuChangeEnable());
		return MainMenu.Instance;
	}

	/// <summary>
	/// A finger on a battle panel for a frame, through Input at the panel's screen point: put down
	/// (OnButtonDown), held and moved (OnButtonHoldDragging) or lifted (OnButtonUpDragging). A
	/// finger reaches only the screen: a panel still sliding in is waited for.
	/// </summary>
	protected static void Touch(SelectPanel target, string message)
	{
		Vector3 at = Vector3.zero;
		Until(() => OnScreen(at = CursorManager.Instance.ViewCamera.WorldToScreenPoint(target.transform.position)));
		Input.SetMousePosition(at);
		if (message == "OnButtonDown") Input.SetMouseButtonDown(0);
		else if (message == "OnButtonUpDragging") Input.SetMouseButtonUp(0);
		else Input.SetMouseButton(0, true);
		Scenes.Step();
		Assert.True(CursorManager.Instance.IsRayHit && CursorManager.Instance.GetHitPanel() == target, "the touch missed the panel");
	}

	/// <summary>The dialog waiting for an answer (waits for one unless told not to).</summary>
	protected static Dialog Asked(bool wait = true)
	{
		Func<Dialog> find = () => Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.button == DlgButton.None);
		if (wait) Until(() => find() != null);
		return find();
	}

	/// <summary>The device's back key, pressed for a frame.</summary>
	protected static void Escape()
	{
		Input.SetKeyDown(KeyCode.Escape);
		Frames(1);
		Input.SetKeyUp(KeyCode.Escape);
	}
}
