/*
 * Drives ComManager's request coroutines end to end against a GameServer of the test's own, with
 * GAME_SERVER and GAME_DATA_PATH pointed at it and at a fresh temp folder, so SaveDataManager.Load
 * starts from empty save data. The constructor snapshots both environment variables, the TITLE
 * scene hook and several static ClientData fields, and Dispose stops the server and puts all of
 * them back, so static game state does not leak from one test into the next. ResetCom sets
 * ComManager's private static sequence fields by reflection. Tests poll RunUntil on
 * ComManager.IsEnd or on dialogs found in the scene, and answer dialogs by tapping their first
 * button.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading;
using CommunicationRTD;
using GameServerStandIn;
using MasterDataRTD;
using UnityEngine;
using Xunit;

/// <summary>
/// ComManager against the stand-in server, the save data and the key chain. Each test has its own
/// server and its own data folder; a screen's coroutines run on Menu, as a menu starts them.
/// </summary>
public class ServerTests : EngineTest, IDisposable
{
	/// <summary>
	/// A behaviour with no logic of its own, used only so tests have an object to start request
	/// coroutines on.
	/// </summary>
	public class Menu : MonoBehaviour { }

	readonly GameServer m_Server;
	readonly string m_Data;
	/// <summary>
	/// Read before the constructor changes the variables and written back in Dispose; a null
	/// snapshot restores an unset variable, because SetEnvironmentVariable with null removes it.
	/// </summary>
	readonly string m_OldServer = Environment.GetEnvironmentVariable("GAME_SERVER");
	readonly string m_OldData = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
	readonly Menu m_Menu;

	/// <summary>
	/// Field initializers run before the constructor body, so these capture the game's static state
	/// before this test touches any of it.
	/// </summary>
	readonly Action m_OldTitle = Engine.Scenes.ContainsKey("TITLE") ? Engine.Scenes["TITLE"] : null;
	readonly uint m_OldWorld = ClientData.m_QuestWorldID;
	readonly EnemyInfo[] m_OldEnemies = ClientData.m_LastGetEnemyInfo;
	readonly ClientData.SeqLoginBonus m_OldLife = ClientData.m_ExtLife;

	public ServerTests()
	{
		m_Server = GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", m_Server.Address);
		// A GUID-named folder under the temp path keeps each test's saves, masters and key chain
		// apart from every other test; Dispose deletes it.
		m_Data = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_Data);
		// ComManager is reset before anything is loaded or sent, so the test's first request
		// starts as it would on a fresh app.
		ResetCom();
		// Load now reads the empty folder, so the device id starts as UUID_NA.
		SaveDataManager.Load();
		m_Menu = Make<Menu>("menu");
	}

	public void Dispose()
	{
		Engine.Reset();
		m_Server.Stop();
		ResetCom();
		Environment.SetEnvironmentVariable("GAME_SERVER", m_OldServer);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_OldData);
		// This Load has to come after GAME_DATA_PATH is restored, so that the game's static save
		// data is read back from the earlier folder.
		SaveDataManager.Load();
		// A null snapshot means no TITLE scene was registered before the test, so the test's own
		// hook is removed rather than left behind.
		if (m_OldTitle == null) Engine.Scenes.Remove("TITLE"); else Engine.Scenes["TITLE"] = m_OldTitle;
		ClientData.m_QuestWorldID = m_OldWorld;
		ClientData.m_LastGetEnemyInfo = m_OldEnemies;
		ClientData.m_ExtLife = m_OldLife;
		// An IOException is swallowed so that a file still held open cannot fail a test that
		// otherwise passed; in that case the folder stays in the temp path.
		try { Directory.Delete(m_Data, true); } catch (IOException) { }
	}

	/// <summary>ComManager's state is static and lives on in the game; a test starts (and leaves) it as the app starts.</summary>
	static void ResetCom()
	{
		// m_SeqEnd set to true marks no request in flight; if it stayed false, the next request
		// would wait on one that never ends.
		SetCom("m_SeqEnd", true);
		// No session id and the earliest possible authorize time, as when the app starts.
		SetCom("m_SessionID", null);
		SetCom("m_LastAuthorizeTime", DateTime.MinValue);
		ComManager.m_DelayDialogLock = false;
		ComManager.m_LastError = PROC_CODE.OK;
	}

	static void SetCom(string field, object value)
	{
		// GetField returns null for a misspelled name, so SetValue would then throw a
		// NullReferenceException and the test would fail at this call.
		typeof(ComManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	static Dialog OpenDialogSaying(string key)
	{
		// A dialog matches only in Stay mode with its first message equal to the localized text
		// for key; while none matches the method returns null, so a RunUntil polling it keeps
		// waiting.
		foreach (Dialog d in UnityEngine.Object.FindObjectsOfType<Dialog>())
			if (d.dmode == Dialog.Mode.Stay && d.Messages[0].text == GameText.Get(key)) return d;
		return null;
	}

	/// <summary>A new player as the installer makes one: user creation, then the ids saved.</summary>
	static void CreatePlayer(string name, int unitNo)
	{
		// The API token is made first; CreateUUID then sends the creation request itself, with no
		// host coroutine.
		ComManager.CreateAPIToken();
		ComManager.CreateUUID(name, unitNo);
		// IsEnd is false right after the call, so the request has begun and has not finished
		// synchronously.
		Assert.False(ComManager.IsEnd());
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(PROC_CODE.OK, ComManager.GetReturnCode());
		// The server's user_id lands in ClientData, and the saved user id is its decimal string;
		// Save writes it to the test's folder so later Load calls see this player.
		SaveDataManager.m_UserID = ClientData.m_ComPlayerData.user_id.ToString();
		SaveDataManager.Save();
	}

	[Fact]
	public void ARequestAuthorizesFirstAndItsAnswerReachesClientData()
	{
		// A name the server refuses ends the creation at once, with no device id kept.
		ComManager.CreateUUID("", GlobalDefines.MainUnitNumber[2]);
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(PROC_CODE.NG_NAME, ComManager.GetReturnCode());
		Assert.Equal(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
		// No dialog opens either: NG_NAME is returned for the caller to handle.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Dialog>());

		CreatePlayer("Alice", GlobalDefines.MainUnitNumber[2]);
		Assert.NotEqual(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
		Assert.Equal("Alice", ClientData.m_ComPlayerData.user_name);

		// GetUnits is an enumerator, so unlike CreateUUID it needs a host, here the menu.
		m_Menu.StartCoroutine(ComManager.Instance.GetUnits());
		Assert.False(ComManager.IsEnd());
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(PROC_CODE.OK, ComManager.GetReturnCode());
		Assert.Single(ClientData.m_PlayerUnits);
		Assert.Equal(GlobalDefines.MainUnitNumber[2], ClientData.m_PlayerUnits[0].unit_id);
		Assert.Equal(ClientData.m_ComPlayerData.user_id, ClientData.m_PlayerUnits[0].user_id);
		// The new player owns exactly the unit chosen at creation, and the party's leader is that
		// unit's instance.
		Assert.Equal(ClientData.m_PartyInfo.GetLeaderInstanceID(), ClientData.m_PlayerUnits[0].instance_id);
	}

	static string ServerFile(string name)
	{
		// The server's data ships in GameServerData beside the GameServer assembly, so the test
		// reads the same files the server serves.
		return Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "GameServerData", name);
	}

	/// <summary>The masters' download as the main menu runs it (with the hash check unless told).</summary>
	void DownloadMasters(bool isHashCheck = true)
	{
		ComManager.StartDownloadCoroutine();
		// The flag is cleared before the coroutine starts, because an earlier download leaves it
		// true and RunUntil would otherwise return at once.
		ComManager.Instance.m_CoroutineDownloadEnd = false;
		m_Menu.StartCoroutine(ComManager.Instance.Coroutine_Download(new ComManager.COMQ[] { ComManager.COMQ.MASTER }, isHashCheck));
		Assert.True(RunUntil(() => ComManager.Instance.m_CoroutineDownloadEnd));
		ComManager.EndDownloadCoroutine();
		Assert.Equal(PROC_CODE.OK, ComManager.GetReturnCode());
	}

	[Fact]
	public void MastersDownloadWhenTheirHashDiffersAndAreKeptWithIt()
	{
		CreatePlayer("Bob", GlobalDefines.MainUnitNumber[0]);
		DownloadMasters();
		// getMaxMDBLoadCount counts the masters this run had to fetch and getCurMDBLoadCount those
		// that arrived, so equal values mean every scheduled master came.
		int all = ComManager.Instance.getMaxMDBLoadCount;
		Assert.True(all > 20);
		Assert.Equal(all, ComManager.Instance.getCurMDBLoadCount);
		byte[] unitFile = File.ReadAllBytes(ServerFile("Masters/UNIT_MASTER.json"));
		// The kept hash is the lowercase hex MD5 of the served JSON bytes, compared as text.
		string unitHash = Convert.ToHexString(MD5.HashData(unitFile)).ToLowerInvariant();
		Assert.Equal(unitHash, SaveDataManager.GetMasterHash(MASTERDB.UNIT_MASTER));
		// The master is kept as a .bytes file under MasterDB in the game's data folder, not as the
		// served JSON.
		Assert.True(File.Exists(Path.Combine(m_Data, "MasterDB", "UNIT_MASTER.bytes")));
		int quests = JsonNode.Parse(File.ReadAllText(ServerFile("Masters/QUEST_MASTER.json"))).AsArray().Count;
		Assert.Equal(quests, ClientData.m_QuestMaster.Length);

		// After a restart the kept hashes match the server's: nothing is downloaded.
		SaveDataManager.Load();
		DownloadMasters();
		Assert.Equal(0, ComManager.Instance.getMaxMDBLoadCount);

		// One master kept with another hash: that one alone comes again.
		SaveDataManager.SaveMasterDB(MASTERDB.UNIT_MASTER, "old", unitFile);
		DownloadMasters();
		// Re-saving UNIT_MASTER with the hash "old" makes it the only mismatch: exactly one master
		// is scheduled and fetched, and its kept hash becomes the server's again.
		Assert.Equal(1, ComManager.Instance.getMaxMDBLoadCount);
		Assert.Equal(1, ComManager.Instance.getCurMDBLoadCount);
		Assert.Equal(unitHash, SaveDataManager.GetMasterHash(MASTERDB.UNIT_MASTER));

		// Without the check all of them come.
		DownloadMasters(false);
		// With isHashCheck false every master is fetched whatever hashes are kept, so the arrived
		// count reaches the full count again.
		Assert.Equal(all, ComManager.Instance.getCurMDBLoadCount);
	}

	[Fact]
	public void TheEditorDumpWritesEveryMasterAndTheBundledLevelData()
	{
		// Adding DownLoadMasterDB to the scene starts the dump by itself; a device id is also
		// created along the way.
		Make<DownLoadMasterDB>("dump");
		string levels = Path.Combine(m_Data, "Resources", "LevelData");
		int last = GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID[GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID.Length - 1];
		// The file for the last id in BUNDLE_LEVEL_DATA_MASTER_ID is taken as the end of the dump.
		Assert.True(RunUntil(() => File.Exists(Path.Combine(levels, last + ".txt"))));
		Assert.NotEqual(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);

		foreach (MASTERDB kind in DownLoadMasterDB.m_masters)
			Assert.True(File.Exists(Path.Combine(m_Data, "Resources", "DataBaseBin", kind + "_Msg.bytes")), kind.ToString());
		byte[] dumped = File.ReadAllBytes(Path.Combine(m_Data, "Resources", "DataBaseBin", "UNIT_MASTER_Msg.bytes"));
		// The dump is MessagePack, read here with the contractless resolver that allows private
		// members.
		ResponseGetMaster_UnitMaster units = MessagePack.MessagePackSerializer.Deserialize<ResponseGetMaster_UnitMaster>(dumped,
			MessagePack.MessagePackSerializerOptions.Standard.WithResolver(MessagePack.Resolvers.ContractlessStandardResolverAllowPrivate.Instance));
		int rows = JsonNode.Parse(File.ReadAllText(ServerFile("Masters/UNIT_MASTER.json"))).AsArray().Count;
		Assert.Equal(rows, units.result[0].data_list.Length);

		foreach (int id in GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID)
		{
			// Resources.Load finds the dumped level files, so the dump writes to the place the
			// game's resource lookup reads from.
			TextAsset text = Resources.Load("LevelData/" + id, typeof(TextAsset)) as TextAsset;
			Assert.Equal(id, LitJson.JsonMapper.ToObject<LevelDataMaster>(text.text).level_data_id);
		}
	}

	[Fact]
	public void TheKeyChainSetsGetsAndDeletesAndAnEmptyValueReadsAsNone()
	{
		Assert.Null(LocalStorage.GetKeyChainItem("K"));
		LocalStorage.SetKeyChainItem("K", "one", GlobalDefines.APP_NAME);
		LocalStorage.SetKeyChainItem("K2", "<two & \"three\">", GlobalDefines.APP_NAME);
		LocalStorage.SetKeyChainItem("K", "uno", GlobalDefines.APP_NAME);
		Assert.Equal("uno", LocalStorage.GetKeyChainItem("K"));
		Assert.Equal("<two & \"three\">", LocalStorage.GetKeyChainItem("K2"));
		LocalStorage.DeleteKeyChainItem("K");
		Assert.Null(LocalStorage.GetKeyChainItem("K"));
		Assert.Equal("<two & \"three\">", LocalStorage.GetKeyChainItem("K2"));
		LocalStorage.SetKeyChainItem("K2", "", GlobalDefines.APP_NAME);
		// Overwriting K replaced its value, markup-like characters came back unchanged, deleting K
		// left K2 alone, and storing an empty value reads back as null, the same as a missing key.
		Assert.Null(LocalStorage.GetKeyChainItem("K2"));
		// The ids the game keeps there are what a restart reads back.
		LocalStorage.SetKeyChainItem(GlobalDefines.UUID_KEY, "device-2", GlobalDefines.APP_NAME);
		// Load reads the device id from the key chain entry under UUID_KEY.
		SaveDataManager.Load();
		Assert.Equal("device-2", SaveDataManager.m_UUID);
	}

	[Fact]
	public void WithNoServerTheRequestEndsOnTheRetryDialogAndTriesAgainOnItsButton()
	{
		// With the server stopped before the request, every attempt fails to connect.
		m_Server.Stop();
		m_Menu.StartCoroutine(ComManager.Instance.GetPresents());
		Dialog dlg = null;
		Assert.True(RunUntil(() => (dlg = OpenDialogSaying("ER_RETRY")) != null));
		Assert.Equal(PROC_CODE.RETRY, ComManager.GetReturnCode());
		// The request is waiting on the player, so it has not ended even though RETRY is the last
		// code.
		Assert.False(ComManager.IsEnd());
		// Button 1 retries: the dialog closes, the request is sent again, fails again and a new
		// retry dialog opens.
		TapButton1(dlg);
		Assert.True(RunUntil(() => dlg.dmode == Dialog.Mode.Deactive));
		Assert.True(RunUntil(() => OpenDialogSaying("ER_RETRY") != null));
		Assert.False(ComManager.IsEnd());
	}

	[Fact]
	public void AnErrorAnswerShowsItsCodeAndGoesBackToTheTitle()
	{
		int titles = 0;
		// TITLE is replaced by a counter, so the return to the title can be counted without
		// loading the real scene.
		Engine.Scenes["TITLE"] = () => titles++;
		CreatePlayer("Dave", GlobalDefines.MainUnitNumber[0]);
		// A level data id that the server answers with ERROR.
		ComManager.Instance.GetLevelDataMaster(12345, false);
		Dialog dlg = null;
		// The expected text is DLG_ERR_CANCEL formatted with the code's integer value.
		string text = string.Format(GameText.Get("DLG_ERR_CANCEL"), (int)PROC_CODE.ERROR);
		Assert.True(RunUntil(() => (dlg = Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay && d.Messages[0].text == text)) != null));
		// Nothing goes to the title before the tap, and the request ends only after it.
		Assert.Equal(0, titles);
		TapButton1(dlg);
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(PROC_CODE.ERROR, ComManager.GetReturnCode());
		Assert.True(RunUntil(() => titles == 1));
		Assert.Equal("TITLE", Application.loadedLevelName);
	}

	[Fact]
	public void ALostSessionIsAuthorizedAgainWithoutADialogAndOtherCodesGoToTheCaller()
	{
		CreatePlayer("Erin", GlobalDefines.MainUnitNumber[3]);
		m_Menu.StartCoroutine(ComManager.Instance.Login());
		Assert.True(RunUntil(ComManager.IsEnd));
		// After login the session id is replaced by a bad one; GetFriends then authorizes again on
		// its own, still ends OK and opens no dialog.
		ComManager.SetSessionID("expired");
		m_Menu.StartCoroutine(ComManager.Instance.GetFriends());
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(PROC_CODE.OK, ComManager.GetReturnCode());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Dialog>());

		// A full action gauge: the code is the menu's to handle.
		m_Menu.StartCoroutine(ComManager.Instance.BuyActionPoint());
		// ACTION_POINT_FULL comes back with no dialog, so the caller must read GetReturnCode after
		// IsEnd.
		Assert.True(RunUntil(ComManager.IsEnd));
		Assert.Equal(PROC_CODE.ACTION_POINT_FULL, ComManager.GetReturnCode());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<Dialog>());
	}

}
