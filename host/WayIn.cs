// How the start enters a scene other than the first (`--scene NAME`): as the game reaches it, with
// the game's own calls. MAIN_MENU and YorishiroTree need a signed-up player (without one they go
// back to the title): the saved one, signed in, when the server knows it (the stand-in keeps its
// players in the data folder), else one is signed up as the tutorial does, with the first starter
// unit; MAIN_MENU's player is past the tutorial, as the field map's last tutorial step leaves one.
// MAIN_GAME also needs an ordered quest: the masters and units are downloaded and
// the first tutorial quest is set up, its level data fetched and ordered, as the tutorial does
// before it loads the battle (a quest past the tutorial after the menu's login). The unit library's player has played: the masters and units are
// downloaded and kept. Frames run meanwhile (the server answers in real time).
using UnityEngine;

static class WayIn
{
	const string PlayerName = "Player";
	const int StepFrames = 200000;		// a step not done by then is given up

	/// <summary>The quest MAIN_GAME is entered with: the first tutorial quest, as a new user's first.</summary>
	public static int Quest = GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID[0];

	/// <summary>Called with the signed-up player's id before the downloads: a test's stand-in server gives a long-time player's units there.</summary>
	public static System.Action<uint> SignedUp;

	/// <summary>Brings the scene's player (and quest); false when the sign-in found the save moved away (its dialog leads to the title).</summary>
	public static bool Enter( string scene )
	{
		if( scene == Scenes.First )
		{
			return true;
		}
		SaveDataManager.Load();
		if( SaveDataManager.m_UUID == SaveDataManager.UUID_NA || !SignIn() )
		{
			SignUp();
		}
		else if( ComManager.m_LastError == CommunicationRTD.PROC_CODE.MOVE_DATA_FAILD )
		{
			return false;
		}
		if( scene == GlobalDefines.SCENE_INDEX.MAIN_MENU.ToString() )
		{
			SaveDataManager.m_Tutorial = GlobalDefines.PREFS_TUTO_COMP;
			SaveDataManager.Save();
		}
		if( scene == GlobalDefines.SCENE_INDEX.MAIN_GAME.ToString() )
		{
			OrderTutorialQuest();
		}
		else if( scene == Scenes.UnitLibrary )
		{
			Download();
		}
		return true;
	}

	/// <summary>The saved player's sign-in (as the menu's first download authorizes); false when the server doesn't know it.</summary>
	static bool SignIn()
	{
		ComManager com = Singleton<ComManager>.Instance;
		com.StartCoroutine( com.AuthorizeUser( true ) );
		// A save moved away to another device is told so by a dialog the scene's player answers.
		for( int frames = 0; !ComManager.IsEnd() && ComManager.m_LastError != CommunicationRTD.PROC_CODE.MOVE_DATA_FAILD && frames < StepFrames; frames++ )
		{
			Engine.Step();
		}
		return ComManager.m_LastError != CommunicationRTD.PROC_CODE.INVAILD_USR;
	}

	/// <summary>The tutorial's sign-up (Installer modes 53 and 4).</summary>
	static void SignUp()
	{
		ComManager.CreateAPIToken();
		ComManager.CreateUUID( PlayerName, GlobalDefines.MainUnitNumber[0] );
		if( !Wait( "sign-up" ) )
		{
			return;
		}
		if( ClientData.m_ComPlayerData != null && ClientData.m_ComPlayerData.user_id != 0 )
		{
			LocalStorage.SetKeyChainItem( GlobalDefines.USERID_KEY, ClientData.m_ComPlayerData.user_id.ToString(), GlobalDefines.APP_NAME );
			SaveDataManager.m_UserID = ClientData.m_ComPlayerData.user_id.ToString();
			Debug.Log( "host: way in: signed up player " + SaveDataManager.m_UserID );
			if( SignedUp != null )
			{
				SignedUp( ClientData.m_ComPlayerData.user_id );
			}
		}
		SaveDataManager.Save();
		ClientData.ReadyIcons();
	}

	/// <summary>The masters and units, as the main menu's first download keeps them.</summary>
	static void Download()
	{
		ComManager com = Singleton<ComManager>.Instance;
		ComManager.COMQ[] steps = { ComManager.COMQ.SESSION, ComManager.COMQ.MASTER, ComManager.COMQ.UNIT };
		com.StartCoroutine( com.Coroutine_Download( steps, false ) );
		int frames = 0;
		while( !com.m_CoroutineDownloadEnd && frames < StepFrames )
		{
			Engine.Step();
			frames++;
		}
		Debug.Log( "host: way in: download " + ComManager.m_LastError + " after " + frames + " frames" );
	}

	/// <summary>The masters and units (as the main menu's first download), then the tutorial's quest launch (Installer modes 7 to 9).</summary>
	static void OrderTutorialQuest()
	{
		ComManager com = Singleton<ComManager>.Instance;
		Download();

		// A quest past the tutorial is ordered from the menu, which logs in first (the login's records).
		if( System.Array.IndexOf( GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID, Quest ) < 0 )
		{
			com.StartCoroutine( com.Login() );
			Wait( "login" );
		}
		ClientData.LD_SetupTutorialQuest( Quest );
		if( ClientData.m_SelectedQuest == null )
		{
			return;
		}
		ClientData.CreateUnitPartyFromUnitList( null );
		ClientData.CreateBattleParty();
		com.GetLevelDataMaster( ClientData.m_SelectedQuest.id, false );
		if( !Wait( "level data" ) )
		{
			return;
		}
		com.OrderQuest( ClientData.m_SelectedQuest.id, 0, 0 );
		if( Wait( "quest order" ) )
		{
			SaveDataManager.SaveLastEnemyInfo();
			Debug.Log( "host: way in: ordered quest " + ClientData.m_SelectedQuest.id );
		}
	}

	/// <summary>Runs frames until the server sequence ends; false when it failed or took too long.</summary>
	static bool Wait( string what )
	{
		int frames = 0;
		while( !ComManager.IsEnd() && frames < StepFrames )
		{
			Engine.Step();
			frames++;
		}
		bool ok = ComManager.IsEnd() && ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK;
		if( !ok )
		{
			Debug.LogWarning( "host: way in: " + what + " failed (" + ComManager.m_LastError + ") after " + frames + " frames" );
		}
		return ok;
	}
}
