/*
 * Plays account and asset services through scenes entered as the game enters them, using
 * SceneTest's setup and helpers. Run starts a request on the ComManager singleton, waits for it to
 * end and requires OK, so a failing request fails the test at that call. The move test points
 * GAME_DATA_PATH at a second folder to act as another device, puts it back in a finally block, and
 * then checks how the first device reacts. The other tests enter a scene and wait on its own
 * loading state or list.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Services played from the start's scenes against the stand-in server: save data moved to another
/// device, asset bundles, the unit library scene, the header's rank.
/// </summary>
public class ServicesTests : SceneTest
{
	static void Run(System.Collections.IEnumerator call)
	{
		// The singleton hosts the coroutine, so no scene object is needed to run it.
		Singleton<ComManager>.Instance.StartCoroutine(call);
		Until(ComManager.IsEnd);
		Assert.Equal(CommunicationRTD.PROC_CODE.OK, ComManager.m_LastError);
	}

	[Fact]
	public void AfterAMoveTheOldDeviceIsToldAndGoesBackToTheTitleWithItsSaveGone()
	{
		EnterMenu();
		uint player = ClientData.m_ComPlayerData.user_id;
		// This test's data folder; the same path with "-new" added becomes the second device's
		// folder.
		string oldDevice = Application.persistentDataPath;
		Run(Singleton<ComManager>.Instance.MakePassword());

		// Another device (its own data folder) signs up and takes the save over.
		string newDevice = oldDevice + "-new";
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", newDevice);
		try
		{
			SaveDataManager.Load();
			// The new folder has no save yet, so this device starts with no UUID.
			Assert.Equal(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
			ComManager.CreateAPIToken();
			ComManager.CreateUUID("other", GlobalDefines.MainUnitNumber[0]);
			Until(ComManager.IsEnd);
			// The move uses the old player's id and the password that MakePassword left in
			// m_MovePassword, and the new device then keeps that user id.
			Run(Singleton<ComManager>.Instance.MoveSaveData((int)player, ComManager.m_MovePassword));
			Assert.Equal(player.ToString(), SaveDataManager.m_UserID);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", oldDevice);
			// Runs even when an assertion above failed: the path is restored and the second folder
			// deleted.
			Directory.Delete(newDevice, true);
		}

		// The old device starts again with its saved player.
		string keyChain = Path.Combine(oldDevice, ".galnolin-roadtodragons", "KeychainServices.xml");
		Assert.True(File.Exists(keyChain));
		// Cleared so that entering MAIN_MENU does not start as a first download.
		MainMenu.m_FirstDownload = false;
		SaveDataManager.Load();
		Assert.NotEqual(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
		Scenes.Enter("MAIN_MENU");
		Dialog moved = null;
		Until(() => (moved = Array.Find(UnityEngine.Object.FindObjectsOfType<Dialog>(), d => d.dmode == Dialog.Mode.Stay)) != null);
		// The moved player's old device gets ETC_MOVE_DATA_ALREADY; its button leads to TITLE, and
		// after that the save, key chain file included, is gone.
		Assert.Equal(GameText.Get("ETC_MOVE_DATA_ALREADY"), moved.Messages[0].text);
		Tap(moved.GetComponentInChildren<UIButtonMessage>().gameObject);
		Until(() => Application.loadedLevelName == "TITLE");
		SaveDataManager.Load();
		Assert.Equal(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
		Assert.False(File.Exists(keyChain));
	}

	[Fact]
	public void TheTreesSoundBundleDownloadsFromTheServerAndIsKept()
	{
		Enter("YorishiroTree");
		// The bundle is kept under AssetBundle as sound14, matching the id 14 that
		// GetSoundAssetBundle is asked for.
		string kept = Path.Combine(Application.persistentDataPath, "AssetBundle", "sound14");
		Until(() => File.Exists(kept));
		Until(() => Singleton<AssetBundleLoader>.Instance.singlePhase == AssetBundleLoader.E_LOAD_STEP.FINISH);
		Assert.NotNull(Singleton<AssetBundleLoader>.Instance.GetSoundAssetBundle(14));
		// The test waits for the scene's requests so it ends with none in flight.
		Until(ComManager.IsEnd);
	}

	[Fact]
	public void TheUnitLibraryListsThePlayersUnitsAndKeepsTheirBundles()
	{
		Enter(Scenes.UnitLibrary);
		Until(() => UnitViewModeMenu.m_UpdateStep == UnitViewModeMenu.E_STATE.WAIT_TOUCH);
		MMEtcUnitLibrary library = UnityEngine.Object.FindObjectOfType<MMEtcUnitLibrary>();
		Until(() => MMEtcUnitLibrary.WaitClick);
		// The new player's only unit is the one chosen at sign-up.
		Assert.Equal(new[] { GlobalDefines.MainUnitNumber[0] }, library.m_List.ConvertAll(p => p.unit.unit_id));
		Assert.Equal(ClientData.GetUnitMasterRecord(GlobalDefines.MainUnitNumber[0]).name, library.m_List[0].unit.master.name);
		Assert.True(File.Exists(SaveDataManager.GetPath_LocalKeepUnitAssetBundle(0)));
		Assert.True(SaveDataManager.m_UnitLibraryDataAllLoaded);
	}

	[Fact]
	public void TheHeadersRankShowsAllItsDigits()
	{
		MainMenu menu = EnterMenu();
		// Reads each digit sprite's enabled flag, in array order.
		Func<bool[]> shown = () => Array.ConvertAll(menu.m_PlayerRank.sprites, s => s.enabled);
		ClientData.m_ComPlayerData.rank = 10;
		menu.DisplayHeader();
		// Rank 10 has two digits, so the third sprite is hidden.
		Assert.Equal(new[] { true, true, false }, shown());
		ClientData.m_ComPlayerData.rank = 105;
		menu.DisplayHeader();
		Assert.Equal(new[] { true, true, true }, shown());
		// Each sprite's x offset equals its digit, ones first: 105 gives 5, 0, 1.
		Assert.Equal(new[] { 5f, 0f, 1f }, Array.ConvertAll(menu.m_PlayerRank.sprites, s => s.Offset.x));
	}
}
