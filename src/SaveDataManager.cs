using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The save data callers read and write, kept in files of this machine. The ids (user id, UUID,
/// tutorial state) are in the key chain (LocalStorage); the unit NEW and favourite flags are in the
/// shared preferences; everything else (master and level-data hashes, quest NEW flags, multiplay
/// tutorial flags, login bonus, last world map and enemies, unit library) is one JSON file,
/// SaveData/SaveData.json in Application.persistentDataPath. Masters go to MasterDB/&lt;kind&gt;.bytes and
/// level data to LevelData/&lt;id&gt;.txt there (or, kept with the app, to Resources/LevelData/&lt;id&gt;.txt in
/// Application.dataPath); unit library bundles go where AssetBundleLoader keeps its local copies.
/// Read on first use and by Load; the file is written by Save and by each Save* call.
/// </summary>
public static partial class SaveDataManager
{
	public const string	UUID_NA						= "N/A";		// UUID未取得

	private const string	SAVE_FOLDER				= "SaveData";
	private const string	SAVE_FILE				= "SaveData.json";
	private const string	MASTER_DB_FOLDER		= "MasterDB";
	private const string	MASTER_DB_EXT			= ".bytes";
	private const string	LEVEL_DATA_FOLDER		= "LevelData";
	private const string	LEVEL_DATA_EXT			= ".txt";
	private const string	UNIT_BUNDLE_FOLDER		= "AssetBundle";	// AssetBundleLoaderのローカル保存先
	private const string	UNIT_BUNDLE_PREFIX		= "unit";
	private const string	NO_HASH					= "0";			// ハッシュ無し(全取得)
	private const int		QUEST_NEW_FLAG_BYTES	= 1024;			// ComPlayerData.quest_new_flagsと同じ
	private const int		UNIT_LIBRARY_FLAG_BYTES	= 1024;
	private const int		MULTIPLAY_TUTORIAL_NUM	= 2;

	//****************************************
	// 保存データ
	//****************************************
	public static string	m_UserID	= null;			// ユーザーID(未登録ならnull)
	public static string	m_UUID		= UUID_NA;		// 端末UUID
	public static int		m_Tutorial	= 0;			// GlobalDefines.PREFS_TUTO_COMPで完了

	public static BitFlag	m_QuestNewFlag				= new BitFlag( QUEST_NEW_FLAG_BYTES, false );
	public static bool[]	m_MultiplayTutorialFlags	= new bool[MULTIPLAY_TUTORIAL_NUM];
	public static DateTime	m_LoginBonusChkTime			= DateTime.MinValue;	// 最後にログインボーナスを確認した日時

	// ユニット図鑑
	public static CommunicationRTD.UnitCollection[]	m_LocalKeep_UnitCollection			= null;
	public static List<int>							m_LocalKeep_UnitAssetBundleData		= new List<int>();	// 保存済みユニットバンドルID
	public static List<int>							m_LocalKeep_UnitIconAssetBundleData	= new List<int>();	// 取得済みアイコンアトラス番号
	public static bool								m_UnitLibraryDataAllLoaded			= false;

	private static BitFlag	s_UnitLibraryUnlockFlag	= new BitFlag( UNIT_LIBRARY_FLAG_BYTES, false );
	private static SaveFile	s_Data					= new SaveFile();

	/// <summary>
	/// The JSON file's contents.
	/// </summary>
	private class SaveFile
	{
		public Dictionary<string, string>	master_hash			= new Dictionary<string, string>();	// MASTERDB名 -> ハッシュ
		public Dictionary<string, string>	level_data_hash		= new Dictionary<string, string>();	// レベルデータID -> ハッシュ
		public string						quest_new_flag		= null;
		public bool[]						multiplay_tutorial	= null;
		public long							login_bonus_time	= 0;		// DateTime.Ticks
		public BonusParam					ext_life			= null;
		public BonusParam					ext_attack			= null;
		public BonusParam					ext_heal			= null;
		public BonusParam					ext_friend_pt		= null;
		public uint							last_world_id		= 0;
		public CommunicationRTD.EnemyInfo[]	last_enemy_info		= null;
		public CommunicationRTD.UnitCollection[]	unit_collection	= null;
		public int[]						unit_bundle_ids		= null;
		public int[]						unit_icon_ids		= null;
		public string						unit_library_unlock	= null;
		public bool							unit_library_loaded	= false;
	}

	/// <summary>
	/// A login bonus value (ClientData.SeqLoginBonus).
	/// </summary>
	private class BonusParam
	{
		public int	fix;
		public int	rate;
	}

	static SaveDataManager()
	{
		LoadLocal();
	}

	// プレイヤーのユニットフラグの読み込みとClientDataへの反映(SaveDataManager.Player.csで定義)
	static partial void LoadPlayerUnitFlag();
	static partial void ApplyToClientData();

	//*******************************************
	// 読み込みと保存
	//***************************
	public static void Load()
	{
		LoadLocal();
		ApplyToClientData();
		// A quest left halfway is read again from the data folder on its next check.
		s_RestoreRead = false;
		m_GameRestore = null;
	}

	public static void Save()
	{
		if( !string.IsNullOrEmpty( m_UserID ) )
		{
			LocalStorage.SetKeyChainItem( GlobalDefines.USERID_KEY, m_UserID, GlobalDefines.APP_NAME );
		}
		if( m_UUID != null && m_UUID != UUID_NA )
		{
			LocalStorage.SetKeyChainItem( GlobalDefines.UUID_KEY, m_UUID, GlobalDefines.APP_NAME );
		}
		LocalStorage.SetKeyChainItem( GlobalDefines.TUTO_KEY, m_Tutorial.ToString(), GlobalDefines.APP_NAME );
		WriteSaveFile();
	}

	//*******************************************
	// マスターとレベルデータ
	//***************************
	/// <summary>
	/// The hash of the master kept here, or "0" when there is none. A kept master not in its list
	/// yet (a later run) is read back first, since the server sends only masters whose hash
	/// differs; when it cannot be read, "0" asks for it whole.
	/// </summary>
	public static string GetMasterHash( MasterDataRTD.MASTERDB id )
	{
		string hash = null;
		if( !s_Data.master_hash.TryGetValue( id.ToString(), out hash ) || string.IsNullOrEmpty( hash ) )
		{
			hash = NO_HASH;
		}
		else if( !ClientData.LoadKeptMaster( id, MasterDBPath( id ) ) )
		{
			hash = NO_HASH;
		}
		return hash;
	}

	private static string MasterDBPath( MasterDataRTD.MASTERDB kind )
	{
		return Path.Combine( Path.Combine( Application.persistentDataPath, MASTER_DB_FOLDER ), kind.ToString() + MASTER_DB_EXT );
	}

	public static string[] GetMasterHash( MasterDataRTD.MASTERDB[] ids )
	{
		if( ids == null )
		{
			return new string[0];
		}
		string[] hashes = new string[ids.Length];
		for( int i = 0; i < ids.Length; ++i )
		{
			hashes[i] = GetMasterHash( ids[i] );
		}
		return hashes;
	}

	/// <summary>
	/// Keeps a downloaded master (the answer as it came, JSON or MessagePack) in
	/// MasterDB/&lt;kind&gt;.bytes, and its hash.
	/// </summary>
	public static void SaveMasterDB( MasterDataRTD.MASTERDB kind, string hash, byte[] data )
	{
		if( data == null )
		{
			return;
		}
		string path = MasterDBPath( kind );
		if( !Util.CheckDirectory( Path.GetDirectoryName( path ), true ) || !Util.SaveBinaryFile( path, data ) )
		{
			Debug.LogWarning( "SaveDataManager: could not write " + path );
			return;
		}
		s_Data.master_hash[kind.ToString()] = string.IsNullOrEmpty( hash ) ? NO_HASH : hash;
		WriteSaveFile();
	}

	/// <summary>
	/// Writes a quest's level data as JSON: with saveStatic among the app's resources, else in the
	/// data folder.
	/// </summary>
	public static void SaveLevelDataMasterDB( MasterDataRTD.LevelDataMaster data, bool saveStatic )
	{
		if( data == null )
		{
			return;
		}
		string folder = saveStatic ? Path.Combine( Application.dataPath, "Resources" ) : Application.persistentDataPath;
		string path = Path.Combine( Path.Combine( folder, LEVEL_DATA_FOLDER ), data.level_data_id.ToString() + LEVEL_DATA_EXT );
		WriteJson( path, data );
	}

	public static void SetLevelDataMasterHash( MasterDataRTD.LevelDataMaster data )
	{
		if( data == null )
		{
			return;
		}
		s_Data.level_data_hash[data.level_data_id.ToString()] = string.IsNullOrEmpty( data.hash ) ? NO_HASH : data.hash;
		WriteSaveFile();
	}

	//*******************************************
	// ログインボーナス
	//***************************
	public static void SaveLoginBonus()
	{
		WriteSaveFile();
	}

	//*******************************************
	// ユニット図鑑
	//***************************
	/// <summary>
	/// Where a unit model bundle of the library is kept: AssetBundleLoader's local copy of it.
	/// </summary>
	public static string GetPath_LocalKeepUnitAssetBundle( int bundleID )
	{
		return Path.Combine( Path.Combine( Application.persistentDataPath, UNIT_BUNDLE_FOLDER ), UNIT_BUNDLE_PREFIX + bundleID.ToString( "D3" ) );
	}

	/// <summary>
	/// Keeps one downloaded unit bundle on this machine; false when it could not be written.
	/// </summary>
	public static bool SaveUnitAssetBundleOne_Local( int bundleID, byte[] bytes )
	{
		if( bytes == null )
		{
			return false;
		}
		string path = GetPath_LocalKeepUnitAssetBundle( bundleID );
		if( !Util.CheckDirectory( Path.GetDirectoryName( path ), true ) || !Util.SaveBinaryFile( path, bytes ) )
		{
			return false;
		}
		if( m_LocalKeep_UnitAssetBundleData == null )
		{
			m_LocalKeep_UnitAssetBundleData = ToList( s_Data.unit_bundle_ids );
		}
		if( !m_LocalKeep_UnitAssetBundleData.Contains( bundleID ) )
		{
			m_LocalKeep_UnitAssetBundleData.Add( bundleID );
		}
		return WriteSaveFile();
	}

	/// <summary>
	/// Notes an icon atlas as fetched for the library.
	/// </summary>
	public static void LoadUnitIconAssetBundle_Local( int atlasIdx )
	{
		if( m_LocalKeep_UnitIconAssetBundleData == null )
		{
			m_LocalKeep_UnitIconAssetBundleData = ToList( s_Data.unit_icon_ids );
		}
		if( !m_LocalKeep_UnitIconAssetBundleData.Contains( atlasIdx ) )
		{
			m_LocalKeep_UnitIconAssetBundleData.Add( atlasIdx );
		}
	}

	/// <summary>
	/// Writes the fetched icon atlases down; false when the file could not be written.
	/// </summary>
	public static bool SaveUnitIconAssetBundle_Local()
	{
		return WriteSaveFile();
	}

	public static void SaveUnitCollection()
	{
		WriteSaveFile();
	}

	public static void SaveUnitLibraryLoadFlag()
	{
		WriteSaveFile();
	}

	/// <summary>
	/// Opens a unit's library entry (its flag number). A newly opened one makes the library fetch its
	/// list and data again; it is written with the next write of the file.
	/// </summary>
	public static void OpenUnitLibraryUnlock( int flagNo )
	{
		if( s_UnitLibraryUnlockFlag.GetBit( flagNo ) )
		{
			return;
		}
		s_UnitLibraryUnlockFlag.SetBit( flagNo, true );

		m_LocalKeep_UnitCollection = null;
		m_UnitLibraryDataAllLoaded = false;
		if( m_LocalKeep_UnitAssetBundleData == null )
		{
			m_LocalKeep_UnitAssetBundleData = ToList( s_Data.unit_bundle_ids );
		}
		if( m_LocalKeep_UnitIconAssetBundleData == null )
		{
			m_LocalKeep_UnitIconAssetBundleData = ToList( s_Data.unit_icon_ids );
		}
	}

	//*******************************************
	// 内部処理
	//***************************
	private static void LoadLocal()
	{
		// キーチェーン
		m_UserID = LocalStorage.GetKeyChainItem( GlobalDefines.USERID_KEY );
		string uuid = LocalStorage.GetKeyChainItem( GlobalDefines.UUID_KEY );
		m_UUID = ( uuid == null ) ? UUID_NA : uuid;
		int tutorial = 0;
		string tutorialText = LocalStorage.GetKeyChainItem( GlobalDefines.TUTO_KEY );
		if( tutorialText == null || !int.TryParse( tutorialText, out tutorial ) )
		{
			tutorial = 0;
		}
		m_Tutorial = tutorial;

		// セーブファイル
		SaveFile data = ReadJson<SaveFile>( SaveFilePath() );
		s_Data = ( data == null ) ? new SaveFile() : data;
		if( s_Data.master_hash == null )
		{
			s_Data.master_hash = new Dictionary<string, string>();
		}
		if( s_Data.level_data_hash == null )
		{
			s_Data.level_data_hash = new Dictionary<string, string>();
		}

		m_QuestNewFlag = LoadBitFlag( s_Data.quest_new_flag, QUEST_NEW_FLAG_BYTES );
		m_MultiplayTutorialFlags = new bool[MULTIPLAY_TUTORIAL_NUM];
		if( s_Data.multiplay_tutorial != null )
		{
			for( int i = 0; i < m_MultiplayTutorialFlags.Length && i < s_Data.multiplay_tutorial.Length; ++i )
			{
				m_MultiplayTutorialFlags[i] = s_Data.multiplay_tutorial[i];
			}
		}
		m_LoginBonusChkTime = new DateTime( s_Data.login_bonus_time );

		m_LocalKeep_UnitCollection = s_Data.unit_collection;
		m_LocalKeep_UnitAssetBundleData = ToList( s_Data.unit_bundle_ids );
		m_LocalKeep_UnitIconAssetBundleData = ToList( s_Data.unit_icon_ids );
		s_UnitLibraryUnlockFlag = LoadBitFlag( s_Data.unit_library_unlock, UNIT_LIBRARY_FLAG_BYTES );
		m_UnitLibraryDataAllLoaded = s_Data.unit_library_loaded;

		// プリファレンス
		LoadPlayerUnitFlag();
	}

	/// <summary>
	/// Puts the values held in the statics into the file's contents and writes the file; false when
	/// it could not be written.
	/// </summary>
	private static bool WriteSaveFile()
	{
		s_Data.quest_new_flag = ( m_QuestNewFlag == null ) ? null : m_QuestNewFlag.GetFlagString();
		s_Data.multiplay_tutorial = m_MultiplayTutorialFlags;
		s_Data.login_bonus_time = m_LoginBonusChkTime.Ticks;
		s_Data.unit_collection = m_LocalKeep_UnitCollection;
		// Lists let go of after the library is loaded keep the ids written before.
		if( m_LocalKeep_UnitAssetBundleData != null )
		{
			s_Data.unit_bundle_ids = m_LocalKeep_UnitAssetBundleData.ToArray();
		}
		if( m_LocalKeep_UnitIconAssetBundleData != null )
		{
			s_Data.unit_icon_ids = m_LocalKeep_UnitIconAssetBundleData.ToArray();
		}
		s_Data.unit_library_unlock = s_UnitLibraryUnlockFlag.GetFlagString();
		s_Data.unit_library_loaded = m_UnitLibraryDataAllLoaded;
		return WriteJson( SaveFilePath(), s_Data );
	}

	private static string SaveFilePath()
	{
		return Path.Combine( Path.Combine( Application.persistentDataPath, SAVE_FOLDER ), SAVE_FILE );
	}

	private static BitFlag LoadBitFlag( string text, int bytes )
	{
		BitFlag flag = new BitFlag( bytes, false );
		if( text != null )
		{
			// BitFlag reads two hex digits at a time; a stray last digit is left off.
			flag.LoadFromString( text.Substring( 0, text.Length - ( text.Length % 2 ) ), false );
		}
		return flag;
	}

	private static List<int> ToList( int[] ids )
	{
		return ( ids == null ) ? new List<int>() : new List<int>( ids );
	}

	private static bool WriteJson( string path, object data )
	{
		try
		{
			JsonWriter writer = new JsonWriter();
			writer.PrettyPrint = true;
			JsonMapper.ToJson( data, writer );
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			File.WriteAllText( path, writer.ToString() );
			return true;
		}
		catch( IOException e )
		{
			Debug.LogWarning( "SaveDataManager: could not write " + path + " : " + e.Message );
		}
		catch( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "SaveDataManager: could not write " + path + " : " + e.Message );
		}
		catch( JsonException e )
		{
			Debug.LogWarning( "SaveDataManager: could not write " + path + " : " + e.Message );
		}
		return false;
	}

	/// <summary>
	/// The file's contents, or null when it is not there or cannot be read.
	/// </summary>
	private static T ReadJson<T>( string path ) where T : class
	{
		if( !File.Exists( path ) )
		{
			return null;
		}
		try
		{
			return JsonMapper.ToObject<T>( File.ReadAllText( path ) );
		}
		catch( Exception e )
		{
			Debug.LogWarning( "SaveDataManager: could not read " + path + " : " + e.Message );
		}
		return null;
	}
}
