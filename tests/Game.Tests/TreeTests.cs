/*
 * Plays the Yorishiro tree scene through touches, dialog buttons and engine steps. Each test runs
 * on its own GameServer, fed from a copy of the shipped GameServerData whose masters an edit
 * callback may rewrite first. StartServer copies the data, starts the server, points GAME_SERVER
 * and GAME_DATA_PATH at it and at a fresh folder, clears the cached YorishiroTreeData and creates
 * a player; BuildScene then loads the scene, and Find reads the scene's private tree models and
 * spirit spots by reflection. Tests wait on the private m_State text through State, on
 * ComManager.IsEnd and on open dialogs, and Dispose undoes the engine, scene, input and
 * environment changes and deletes both folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The Yorishiro tree scene as the start builds it, against the stand-in server: each test
/// gets its own server (on a copy of the shipped data, changed where a test says), its own data
/// folder and a new player.
/// </summary>
public class TreeTests : EngineTest, IDisposable
{
	const string ServerSetting = "GAME_SERVER";
	const string DataSetting = "GAME_DATA_PATH";

	GameServer m_Server;
	string m_ServerData;
	string m_GameData;
	/// <summary>
	/// Captured at construction, before StartServer changes the variables; a null snapshot restores
	/// an unset variable.
	/// </summary>
	string m_OldServer = Environment.GetEnvironmentVariable(ServerSetting);
	string m_OldGameData = Environment.GetEnvironmentVariable(DataSetting);

	SceneYorishiroTree m_Scene;
	YorishiroTreeUIManager m_UI;
	GameObject[] m_TreeModels;
	Transform[] m_Spots;

	public TreeTests()
	{
		// Scenes are registered for each test, and Dispose removes TITLE, MAIN_MENU and
		// YorishiroTree again so that a test's replacement hooks do not leak.
		Scenes.Register();
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (string scene in new[] { "TITLE", "MAIN_MENU", "YorishiroTree" }) Engine.Scenes.Remove(scene);
		// A request cut off by a failed test must not leave the next ones waiting their turn.
		typeof(ComManager).GetField("m_SeqEnd", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		Input.ResetInput();
		// m_Server is null when a test failed before StartServer ran.
		if (m_Server != null) m_Server.Stop();
		Environment.SetEnvironmentVariable(ServerSetting, m_OldServer);
		Environment.SetEnvironmentVariable(DataSetting, m_OldGameData);
		// Load after the path is restored brings the game's save data back from the previous
		// folder.
		SaveDataManager.Load();
		foreach (string dir in new[] { m_ServerData, m_GameData })
		{
			// Either folder may be null or missing when StartServer never ran or stopped part-way.
			if (dir != null && Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}

	/// <summary>A server on a copy of the shipped data (edit changes it first), a fresh data folder, a new player.</summary>
	void StartServer(Action<string> edit = null)
	{
		string shipped = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "GameServerData");
		m_ServerData = NewDir();
		foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
		{
			// Relative paths keep the shipped layout, so the Masters folder handed to edit is
			// where the server reads its masters.
			string to = Path.Combine(m_ServerData, Path.GetRelativePath(shipped, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		if (edit != null) edit(Path.Combine(m_ServerData, "Masters"));
		// The server reads the copy, so edits never reach the shipped files.
		m_Server = GameServer.Start(0, m_ServerData);
		Environment.SetEnvironmentVariable(ServerSetting, m_Server.Address);

		m_GameData = NewDir();
		Environment.SetEnvironmentVariable(DataSetting, m_GameData);
		SaveDataManager.Load();
		// Clearing the private cached instance makes GetInstance build fresh tree data for this
		// player instead of reusing the previous test's.
		typeof(YorishiroTreeData).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

		// The player is created here, and the request must end OK before any scene loads.
		ComManager.CreateUUID("Tree", 1);
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(CommunicationRTD.PROC_CODE.OK, ComManager.m_LastError);
	}

	static string NewDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "treetest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>The tree scene as the start builds and loads it: its spirits' spots, its tree models.</summary>
	void BuildScene()
	{
		// LoadNow builds the scene synchronously, so Find can read its objects straight away.
		Engine.LoadNow("YorishiroTree");
		Find();
	}

	void Find()
	{
		m_Scene = Object.FindObjectOfType<SceneYorishiroTree>();
		// Returns early while the scene is absent, leaving the fields as they were; the
		// second-visit test polls Find until the scene appears.
		if (m_Scene == null) return;
		m_UI = Object.FindObjectOfType<YorishiroTreeUIManager>();
		// TreeManager's private model array: index 0 is shown at level 1 and index 1 after the
		// level-up.
		m_TreeModels = (GameObject[])typeof(TreeManager).GetField("m_TreeModels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<TreeManager>());
		GameObject spots = (GameObject)typeof(SceneYorishiroTree).GetField("m_ChibiPosRoot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Scene);
		// GetComponentsInChildren includes the root's own transform, so it is filtered out and
		// only the spots remain.
		m_Spots = spots.GetComponentsInChildren<Transform>().Where(t => t != spots.transform).ToArray();
	}

	void OpenScene(Action<string> edit = null)
	{
		StartServer(edit);
		BuildScene();
		// The scene counts as open when it is in UPDATE and its UI has no action running, so
		// touches can land.
		Assert.True(RunUntil(() => State(m_Scene) == "UPDATE" && !m_UI.IsUIAction()));
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	static string State(object o)
	{
		// m_State is private; its ToString gives the state name the tests compare, such as UPDATE,
		// GET_FRUIT, RELOGIN, ACTION or WALK.
		return o.GetType().GetField("m_State", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o).ToString();
	}

	/// <summary>Waits for the open dialog, presses its button (1 to 4) and returns its message.</summary>
	static string Press(int button)
	{
		Dialog dlg = null;
		// Takes the first dialog in Stay mode.
		Assert.True(RunUntil(() => (dlg = Array.Find(Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay)) != null));
		string text = dlg.Messages[0].text;
		TapButton(dlg, button);
		// A destroyed Unity object compares equal to null, so the wait ends whether the dialog is
		// destroyed or only deactivated.
		Assert.True(RunUntil(() => dlg == null || dlg.dmode == Dialog.Mode.Deactive));
		return text;
	}

	void WaitUpdate()
	{
		// All three must hold at once: the scene back in UPDATE, no request in flight and no
		// dialog open.
		Assert.True(RunUntil(() => State(m_Scene) == "UPDATE" && ComManager.IsEnd() && !Dialog.IsOpenDialog()));
	}

	static void Touch(Component touched)
	{
		// Projects the component's world position through the main camera, holds a Began touch
		// there for one engine step, then clears the touches so the next step sees none.
		Vector3 screen = Camera.main.WorldToScreenPoint(touched.transform.position);
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(screen.x, screen.y) });
		Engine.Step();
		Input.SetTouches();
	}

	static YorishiroTreeData Data { get { return YorishiroTreeData.GetInstance(); } }

	static ChibiAI[] Chibis() { return Object.FindObjectsOfType<ChibiAI>(); }

	[Fact]
	public void TheSceneDownloadsTheTreeMastersItLacksOnceAndOpensOnTheServersTree()
	{
		OpenScene();
		// One flag per tree master, true when that master had to be fetched; a fresh player
		// fetches them all.
		Assert.All(ComManager.m_MasterHash, changed => Assert.True(changed));
		// Counts rows by occurrences of the "max" key: splitting on it gives one more part than
		// occurrences, so 3 rows give 4 parts, minus 1 is 3.
		int rows = File.ReadAllText(Path.Combine(m_ServerData, "Masters", "SPIRITS_TREE_ADD.json")).Split("\"max\"").Length - 1;
		Assert.Equal(rows, ClientData.m_SpiritsAddMaster.Length);
		Assert.True(File.Exists(Path.Combine(m_GameData, "MasterDB", "SPIRITS_TREE_ADD.bytes")));
		Assert.NotEqual("0", SaveDataManager.GetMasterHash(MasterDataRTD.MASTERDB.SPIRITS_TREE));
		Assert.NotEmpty(Data.m_PutNuts);
		// Each nut the server put on the tree appears as exactly one StarFruit.
		Assert.Equal(Data.m_PutNuts.Count, Object.FindObjectsOfType<StarFruit>().Length);
		Assert.True(m_TreeModels[0].activeSelf);
		Assert.False(m_TreeModels[1].activeSelf);

		// The next visit (the game started again, its residents made anew) finds every master up to date and downloads none.
		Engine.Reset();
		// After Engine.Reset, LoadResident rebuilds the resident objects as the game's start
		// would, before the scene is built again.
		new GameObject("SceneManager").AddComponent<ApplicationRTD.SceneManager>().LoadResident();
		BuildScene();
		Assert.True(RunUntil(() => State(m_Scene) == "UPDATE"));
		Assert.All(ComManager.m_MasterHash, changed => Assert.False(changed));
	}

	[Fact]
	public void APickedFruitCountsAtOnceAndIsSentThreeSecondsAfterTheLastPick()
	{
		OpenScene();
		StarFruit[] fruits = Object.FindObjectsOfType<StarFruit>();
		uint id = fruits[0].m_NutsID;
		// picked is the number of fruits sharing the first fruit's nut id; GetFruitNum counts
		// picks per nut id, so once every fruit is picked it equals picked.
		int picked = Array.FindAll(fruits, f => f.m_NutsID == id).Length;
		Touch(fruits[0]);
		Assert.True(fruits[0].IsHarvest());
		Assert.Equal(1u, SceneYorishiroTree.GetFruitNum(id));
		for (int i = 1; i < fruits.Length; i++)
		{
			// One engine step between touches, so each Began touch falls in its own frame.
			Engine.Step();
			Touch(fruits[i]);
		}
		Assert.Equal((uint)picked, SceneYorishiroTree.GetFruitNum(id));
		// Nothing is sent until three seconds after the last pick.
		for (int i = 0; i < 80; i++) Engine.Step();
		// The test relies on these 80 steps staying under three seconds of scene time, so nothing
		// has been sent yet and exp is still 0.
		Assert.Equal("UPDATE", State(m_Scene));
		Assert.Equal(0u, Data.m_TreeExp);
		Assert.True(RunUntil(() => State(m_Scene) == "GET_FRUIT"));
		WaitUpdate();
		Assert.Empty(Data.m_GetFruitList);
		Assert.Equal(picked, Data.m_HaveNuts[id]);
		// Tree exp rises by one for each fruit picked, whatever its nut id.
		Assert.Equal((uint)fruits.Length, Data.m_TreeExp);
		Assert.Empty(Object.FindObjectsOfType<StarFruit>());
	}

	[Fact]
	public void TheTreeLevelsUpFromItsButtonOnceItHasTheExpAndShowsTheNextModel()
	{
		// SPIRITS_TREE is rewritten to two levels, the second needing 1 exp, so a single picked
		// fruit makes the level-up ready.
		OpenScene(masters => File.WriteAllText(Path.Combine(masters, "SPIRITS_TREE.json"), "[{\"level\":1,\"exp\":0},{\"level\":2,\"exp\":1}]"));
		Assert.False(Data.IsLevelupReady());
		Touch(Object.FindObjectOfType<StarFruit>());
		Assert.True(RunUntil(() => Data.m_TreeExp == 1));
		WaitUpdate();
		Tap("m_LevelupButton");
		// Button 1 confirms the level-up; the next Press returns the end dialog's text, formatted
		// with the new level, 2.
		Press(1);
		Assert.True(RunUntil(() => ComManager.IsEnd() && Data.m_TreeLevel == 2));
		Assert.Equal(string.Format(GameText.Get("YT_DLG_LEVELUP_END"), 2), Press(1));
		Assert.False(m_TreeModels[0].activeSelf);
		Assert.True(m_TreeModels[1].activeSelf);
	}

	[Fact]
	public void ALevelUpTheServerRefusesSendsThePlayerBackToTheTitle()
	{
		bool title = false;
		Engine.Scenes["TITLE"] = () => title = true;
		OpenScene();
		// The level-up is requested from code, without the ready check; the server refuses it, the
		// scene shows YT_DLG_TIME_SLIPPED, and its button leads to TITLE.
		SceneYorishiroTree.RequestLevelupTree();
		Assert.Equal(GameText.Get("YT_DLG_TIME_SLIPPED"), Press(1));
		Assert.True(RunUntil(() => title && ApplicationRTD.SceneManager.isLoaded));
		Assert.Equal(CommunicationRTD.PROC_CODE.YORITREE_RETURN_TITLE, ComManager.m_LastError);
	}

	[Fact]
	public void ASpiritChosenFromTheSecondPageIsAddedAndStandsOnASpotUntilTheTreeIsFull()
	{
		OpenScene();
		Tap("m_AddButton");
		// Button 3 turns to the second page and button 1 picks its first unit, which is unit 3.
		Press(3);
		Press(1);
		WaitUpdate();
		ChibiAI chibi = Assert.Single(Chibis());
		Assert.Equal(3u, chibi.GetUnitID());
		Assert.Equal(Data.m_AddSpiritsInstanceID, chibi.GetChibiInstanceID());
		// The spirit stands exactly on one of the spots under m_ChibiPosRoot.
		Assert.Contains(m_Spots, spot => spot.position == chibi.transform.position);

		// Level 1 holds one spirit: the add button is gone.
		Assert.False(Touchable(GameObject.Find("m_AddButton")));
		Assert.Single(Chibis());
	}

	ChibiAI AddSpirit()
	{
		OpenScene();
		return Add();
	}

	/// <summary>The add button's first unit chosen: the spirit it adds.</summary>
	ChibiAI Add()
	{
		Tap("m_AddButton");
		Press(1);
		WaitUpdate();
		return Assert.Single(Chibis());
	}

	[Fact]
	public void ASpiritChangesToAnotherUnitFromItsStatus()
	{
		ChibiAI chibi = AddSpirit();
		Touch(chibi);
		// In the spirit's status, button 2 opens the unit change and button 1 picks unit 2.
		Press(2);
		Press(1);
		WaitUpdate();
		Assert.Equal(2u, Data.m_ConvertResultUnitID);
		Assert.True(RunUntil(() => chibi.GetUnitID() == 2));
	}

	[Fact]
	public void ASpiritToldAnActionDoesItBetweenWalks()
	{
		ChibiAI chibi = AddSpirit();
		Touch(chibi);
		Press(1);
		// Button 1 opens the actions and button 2 picks action 2, which is stored as the spirit's
		// action_id.
		Press(2);
		WaitUpdate();
		MasterDataRTD.Spirits spirits = Data.GetSpirits(chibi.GetChibiInstanceID());
		Assert.Equal(2u, spirits.action_id);
		Assert.True(RunUntil(() => State(chibi) == "ACTION"));
		// The spirit performs the action and then goes back to walking.
		Assert.True(RunUntil(() => State(chibi) == "WALK"));
	}

	[Fact]
	public void ADismissedSpiritBecomesAGraveThatTurnsIntoAFruit()
	{
		ChibiAI chibi = AddSpirit();
		// Every place a spirit or grave stands on is inside the screen seen through the tree camera,
		// and a touch there meets no collider but a spirit's.
		Assert.All(m_Spots, spot =>
		{
			// A ray of up to 500 units either hits nothing or hits a ChibiAI.
			Vector3 at = Camera.main.WorldToScreenPoint(spot.position);
			Assert.True(OnScreen(at), spot.name + " at " + at);
			Assert.True(!Physics.Raycast(Camera.main.ScreenPointToRay(at), out RaycastHit hit, 500) || hit.collider.GetComponent<ChibiAI>() != null, spot.name + " behind " + hit.collider?.name);
		});
		Touch(chibi);
		// Button 3 dismisses the spirit and button 1 confirms; the spirit becomes a grave, and a
		// touch on the grave removes it from m_Spirits and destroys it.
		Press(3);
		Press(1);
		WaitUpdate();
		Assert.True(RunUntil(() => chibi.IsGrave()));
		Touch(chibi);
		WaitUpdate();
		Assert.Empty(Data.m_Spirits);
		Assert.True(RunUntil(() => chibi == null));
		// The grave's fruit hangs on the tree as the server keeps it, where no touch on a place picks it; a touch on it is held.
		StarFruit fruit = Assert.Single(Object.FindObjectsOfType<StarFruit>(), f => f.m_NutsID == 60000);
		TreeManager tree = Object.FindObjectOfType<TreeManager>();
		Assert.True(OnScreen(Camera.main.WorldToScreenPoint(fruit.transform.position)));
		// GetTouchFruit at each spot's screen point never returns this fruit, so touching a
		// spirit's spot cannot pick it.
		Assert.All(m_Spots, spot => Assert.NotSame(fruit, tree.GetTouchFruit(Camera.main.WorldToScreenPoint(spot.position))));
		Touch(fruit);
		Assert.True(RunUntil(() => State(m_Scene) == "GET_FRUIT"));
		WaitUpdate();
		Assert.Equal(1, Data.m_HaveNuts[60000]);
		// The tree has room again: its add button is back.
		Assert.True(RunUntil(() => GameObject.Find("m_AddButton") != null));
	}

	[Fact]
	public void AfterTheReloginTimeTheSceneSendsThePendingHarvestLogsInAgainAndRebuildsItsSpirits()
	{
		// GLOBAL_PARAM_MASTER is rewritten so the scene's relogin time passes within the 2100 ms
		// sleep below.
		OpenScene(masters => File.WriteAllText(Path.Combine(masters, "GLOBAL_PARAM_MASTER.json"), "[{\"id\":4000,\"val\":2}]"));
		ChibiAI old = Add();
		StarFruit fruit = Object.FindObjectOfType<StarFruit>();
		Touch(fruit);
		System.Threading.Thread.Sleep(2100);
		Assert.True(RunUntil(() => State(m_Scene) == "RELOGIN"));
		// During the relogin the loading screen is the tree's own type.
		Assert.Equal(Dialog.eLoadingType.YORISHIRO_TREE, ResidentManager.Instance.m_LoadingType);
		// The pending pick was sent before logging in again.
		Assert.Equal(1, Data.m_HaveNuts[fruit.m_NutsID]);
		Assert.Empty(Data.m_GetFruitList);
		Assert.True(RunUntil(() => State(m_Scene) == "UPDATE"));
		// The spirit made before the relogin was destroyed, and one new ChibiAI stands for the
		// server's only spirit.
		Assert.True(old == null);
		Assert.Equal(Data.m_Spirits[0].instance_id, Assert.Single(Chibis()).GetChibiInstanceID());
	}

	[Fact]
	public void LeavingWithAPickPendingSendsItFirstAndASecondVisitStandsSpiritsOnItsOwnSpots()
	{
		bool menu = false;
		Engine.Scenes["MAIN_MENU"] = () => menu = true;
		OpenScene();
		Add();
		StarFruit fruit = Object.FindObjectOfType<StarFruit>();
		Touch(fruit);
		// Escape leaves the scene, and the pending pick must be sent before MAIN_MENU loads.
		Input.SetKeyDown(KeyCode.Escape);
		Assert.True(RunUntil(() => menu && ApplicationRTD.SceneManager.isLoaded));
		Assert.Equal(1, Data.m_HaveNuts[fruit.m_NutsID]);
		Assert.Empty(Data.m_GetFruitList);

		Application.LoadLevel("YorishiroTree");
		// Find runs on every poll, because the scene's objects are new after this load.
		Assert.True(RunUntil(() => { Find(); return m_Scene != null && State(m_Scene) == "UPDATE" && Chibis().Length == 1; }));
		Assert.Contains(m_Spots, spot => spot.position == Chibis()[0].transform.position);
	}
}
