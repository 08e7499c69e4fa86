using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds the downloadable asset bundles: unit and enemy models (by DLC number), sounds (by resource
/// index), unit and accessory icon atlases (by atlas number) and cut-in pictures (by icon name). A
/// bundle is read from the local copy under persistentDataPath/AssetBundle, or downloaded from
/// m_AssetBundleURL (when the scene left it empty: the ASSET_BUNDLE_URL setting, else the game
/// server's /assetbundle folder). Models, icons and cut-ins with no copy anywhere are blank bundles
/// whose assets are placeholders; a missing sound bundle stays missing. The single-download
/// coroutines report through singlePhase.
/// </summary>
public class AssetBundleLoader : Singleton<AssetBundleLoader>
{
	public enum E_LOAD_STEP
	{
		NONE,
		LOADING,
		FINISH,
		ERROR,
		TIME_OUT,
	}

	/// <summary>
	/// Model bundle numbers. The numbers come from the asset bundle master (GetAssetBundleID), so
	/// only bundle 0 has a name.
	/// </summary>
	public enum E_DLC_ID
	{
		NONE = 0,
	}

	private const string LOCAL_FOLDER = "AssetBundle";
	private const string UNIT_FILE_PREFIX = "unit";
	private const string SOUND_FILE_PREFIX = "sound";
	private const string UNIT_ICON_FILE_PREFIX = "uniticon";
	private const string ACCE_ICON_FILE_PREFIX = "acceicon";
	private const string CUTIN_FILE_PREFIX = "cutin_";
	private const float SOUND_TIME_OUT = 60f;

	/// <summary>The name of the setting (environment variable) that holds the bundles' folder address.</summary>
	public const string SETTING_ASSET_BUNDLE_URL = "ASSET_BUNDLE_URL";
	/// <summary>The bundles' folder on the game server when the setting is not given.</summary>
	public const string DEFAULT_FOLDER = "/assetbundle";

	/// <summary>Address of the folder the bundles are downloaded from; when empty, FolderURL finds it.</summary>
	public string m_AssetBundleURL = string.Empty;

	/// <summary>State of the last single download.</summary>
	public E_LOAD_STEP m_SinglePhase = E_LOAD_STEP.NONE;

	private Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>();
	private byte[] m_DownloadBytes = null;

	public E_LOAD_STEP singlePhase
	{
		get { return m_SinglePhase; }
	}

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
	}

	/// <summary>The bundles' folder: m_AssetBundleURL when set, else the setting, else the game server's folder.</summary>
	private string FolderURL()
	{
		string url = m_AssetBundleURL;
		if( string.IsNullOrEmpty( url ) )
		{
			url = System.Environment.GetEnvironmentVariable( SETTING_ASSET_BUNDLE_URL );
		}
		if( string.IsNullOrEmpty( url ) )
		{
			string host = ComManager.HostName;
			url = ( host.Contains( "://" ) ? host : "http://" + host ) + DEFAULT_FOLDER;
		}
		return url.TrimEnd( '/' );
	}

	/// <summary>
	/// The model bundle number of a unit or enemy flag number.
	/// </summary>
	public static int GetAssetBundleID( int flagNo )
	{
		int id;
		if( AssetBundleDefine.m_AssetBundleIDTable.TryGetValue( flagNo, out id ) )
		{
			return id;
		}
		return (int)E_DLC_ID.NONE;
	}

	/// <summary>
	/// The model bundle numbers, each once and in ascending order, that the released units of the
	/// unit library need; null without a library.
	/// </summary>
	public int[] GetNeedAssetBundleNum_UnitCollection( CommunicationRTD.UnitCollection[] collections )
	{
		if( collections == null )
		{
			return null;
		}
		List<int> ids = new List<int>();
		for( int i = 0; i < collections.Length; ++i )
		{
			if( collections[i] == null || !collections[i].IsRelease() )
			{
				continue;
			}
			MasterDataRTD.UnitMaster master = ClientData.GetUnitMasterRecord2( collections[i].unit_id );
			if( master == null )
			{
				continue;
			}
			int id = GetAssetBundleID( master.flag_no );
			if( !ids.Contains( id ) )
			{
				ids.Add( id );
			}
		}
		ids.Sort();
		return ids.ToArray();
	}

	/// <summary>
	/// The model bundle; never null.
	/// </summary>
	public AssetBundle GetAssetBundle( E_DLC_ID id )
	{
		return GetBundle( UNIT_FILE_PREFIX + ((int)id).ToString( "D3" ), true );
	}

	/// <summary>
	/// The sound bundle of a resource index, or null when it has not been downloaded.
	/// </summary>
	public AssetBundle GetSoundAssetBundle( int resourceIdx )
	{
		return GetBundle( SoundFileName( resourceIdx ), false );
	}

	/// <summary>
	/// True when the sound bundle of a resource index is here (loaded or kept locally).
	/// </summary>
	public bool IsSoundAssetBundle( int resourceIdx )
	{
		string fileName = SoundFileName( resourceIdx );
		AssetBundle bundle;
		if( m_Bundles.TryGetValue( fileName, out bundle ) && bundle != null )
		{
			return true;
		}
		return File.Exists( LocalPath( fileName ) );
	}

	/// <summary>
	/// Downloads the sound bundle of a resource index and keeps a local copy of it. singlePhase is
	/// LOADING until it ends in FINISH, ERROR or TIME_OUT.
	/// </summary>
	public IEnumerator LoadAssetBundle_Sound( int resourceIdx )
	{
		m_SinglePhase = E_LOAD_STEP.LOADING;
		string fileName = SoundFileName( resourceIdx );
		if( IsSoundAssetBundle( resourceIdx ) )
		{
			GetBundle( fileName, false );
			m_SinglePhase = E_LOAD_STEP.FINISH;
			yield break;
		}

		yield return StartCoroutine( Download( fileName, SOUND_TIME_OUT ) );
		if( m_SinglePhase != E_LOAD_STEP.LOADING )
		{
			yield break;
		}

		SaveLocal( fileName, m_DownloadBytes );
		SetBundle( fileName, AssetBundle.LoadFromMemory( m_DownloadBytes ) );
		m_DownloadBytes = null;
		m_SinglePhase = E_LOAD_STEP.FINISH;
	}

	/// <summary>
	/// Downloads a unit icon atlas bundle from the server without looking at the local copy, and
	/// puts it in place of the one held. singlePhase is LOADING until it ends in FINISH, ERROR or
	/// TIME_OUT.
	/// </summary>
	public IEnumerator StartDownloadAssetBundle_UnitIcon_NoUseCache( int atlasIdx, float timeOut )
	{
		m_SinglePhase = E_LOAD_STEP.LOADING;
		string fileName = UnitIconFileName( atlasIdx );

		yield return StartCoroutine( Download( fileName, timeOut ) );
		if( m_SinglePhase != E_LOAD_STEP.LOADING )
		{
			yield break;
		}

		Unload( fileName, false );
		SetBundle( fileName, AssetBundle.LoadFromMemory( m_DownloadBytes ) );
		m_DownloadBytes = null;
		m_SinglePhase = E_LOAD_STEP.FINISH;
	}

	/// <summary>
	/// Downloads one unit model bundle from the server even when a copy is kept. With toUnitLibrary
	/// the bytes go through an AssetBundleDownLoadHandler to the unit library screen, which keeps
	/// them; otherwise the bundle is held here. singlePhase ends in FINISH, ERROR or TIME_OUT.
	/// </summary>
	public IEnumerator LoadAssetBundle_Single_NoUseCache( int id, bool toUnitLibrary, float timeOut )
	{
		m_SinglePhase = E_LOAD_STEP.LOADING;
		string fileName = UNIT_FILE_PREFIX + id.ToString( "D3" );
		UnityWebRequest request = new UnityWebRequest( FolderURL() + "/" + fileName );
		request.downloadHandler = toUnitLibrary ? (DownloadHandler)new AssetBundleDownLoadHandler( id ) : new DownloadHandlerBuffer();
		request.SendWebRequest();
		float elapsed = 0f;
		while( !request.isDone )
		{
			if( elapsed >= timeOut )
			{
				request.Abort();
				request.Dispose();
				m_SinglePhase = E_LOAD_STEP.TIME_OUT;
				yield break;
			}
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		if( request.isNetworkError || request.isHttpError )
		{
			m_SinglePhase = E_LOAD_STEP.ERROR;
		}
		else
		{
			if( !toUnitLibrary )
			{
				Unload( fileName, false );
				SetBundle( fileName, AssetBundle.LoadFromMemory( request.downloadHandler.data ) );
			}
			m_SinglePhase = E_LOAD_STEP.FINISH;
		}
		request.Dispose();
	}

	/// <summary>
	/// The unit icon atlas bundle of an atlas number; never null.
	/// </summary>
	public AssetBundle GetUnitIconAssetBundle( int atlasIdx )
	{
		return GetBundle( UnitIconFileName( atlasIdx ), true );
	}

	/// <summary>
	/// The accessory icon atlas bundle of an atlas number; never null.
	/// </summary>
	public AssetBundle GetAcceIconAssetBundle( int atlasIdx )
	{
		return GetBundle( ACCE_ICON_FILE_PREFIX + atlasIdx.ToString( "D2" ), true );
	}

	/// <summary>
	/// The cut-in picture bundle of an icon name; never null.
	/// </summary>
	public AssetBundle GetCutinAssetBundle( string iconName )
	{
		return GetBundle( CUTIN_FILE_PREFIX + iconName, true );
	}

	/// <summary>
	/// Lets go of one model bundle; what was loaded from it stays.
	/// </summary>
	public void UnloadAsset( int id )
	{
		Unload( UNIT_FILE_PREFIX + id.ToString( "D3" ), false );
	}

	/// <summary>
	/// Lets go of every model bundle; with unloadAllLoadedObjects what was loaded from them goes too.
	/// </summary>
	public void UnloadAsset_PlayerUnit( bool unloadAllLoadedObjects )
	{
		UnloadAll( UNIT_FILE_PREFIX, unloadAllLoadedObjects );
	}

	/// <summary>
	/// Lets go of every unit icon atlas bundle; with unloadAllLoadedObjects the atlases go too.
	/// </summary>
	public void UnloadAssetBundleAllUnitIcon( bool unloadAllLoadedObjects )
	{
		UnloadAll( UNIT_ICON_FILE_PREFIX, unloadAllLoadedObjects );
	}

	/// <summary>
	/// Lets go of every accessory icon atlas bundle; with unloadAllLoadedObjects the atlases go too.
	/// </summary>
	public void UnloadAssetBundleAllAcceIcon( bool unloadAllLoadedObjects )
	{
		UnloadAll( ACCE_ICON_FILE_PREFIX, unloadAllLoadedObjects );
	}

	private static string SoundFileName( int resourceIdx )
	{
		return SOUND_FILE_PREFIX + resourceIdx.ToString( "D2" );
	}

	private static string UnitIconFileName( int atlasIdx )
	{
		return UNIT_ICON_FILE_PREFIX + atlasIdx.ToString( "D2" );
	}

	private static string LocalPath( string fileName )
	{
		return Path.Combine( Path.Combine( Application.persistentDataPath, LOCAL_FOLDER ), fileName );
	}

	/// <summary>
	/// The held bundle, else the local copy, else (with blank) a blank bundle, else null.
	/// </summary>
	private AssetBundle GetBundle( string fileName, bool blank )
	{
		AssetBundle bundle;
		if( m_Bundles.TryGetValue( fileName, out bundle ) && bundle != null )
		{
			return bundle;
		}

		string path = LocalPath( fileName );
		bundle = File.Exists( path ) ? AssetBundle.LoadFromFile( path ) : null;
		if( bundle == null && blank )
		{
			bundle = AssetBundle.LoadFromMemory( new byte[0] );
			bundle.name = fileName;
		}
		if( bundle != null )
		{
			SetBundle( fileName, bundle );
		}
		return bundle;
	}

	private void SetBundle( string fileName, AssetBundle bundle )
	{
		m_Bundles[fileName] = bundle;
	}

	private void Unload( string fileName, bool unloadAllLoadedObjects )
	{
		AssetBundle bundle;
		if( m_Bundles.TryGetValue( fileName, out bundle ) )
		{
			if( bundle != null )
			{
				bundle.Unload( unloadAllLoadedObjects );
			}
			m_Bundles.Remove( fileName );
		}
	}

	private void UnloadAll( string prefix, bool unloadAllLoadedObjects )
	{
		List<string> names = new List<string>();
		foreach( string fileName in m_Bundles.Keys )
		{
			if( fileName.StartsWith( prefix ) )
			{
				names.Add( fileName );
			}
		}
		foreach( string fileName in names )
		{
			Unload( fileName, unloadAllLoadedObjects );
		}
	}

	private void SaveLocal( string fileName, byte[] bytes )
	{
		string path = LocalPath( fileName );
		try
		{
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			File.WriteAllBytes( path, bytes );
		}
		catch( IOException e )
		{
			Debug.LogWarning( "AssetBundleLoader: could not keep " + fileName + " : " + e.Message );
		}
		catch( System.UnauthorizedAccessException e )
		{
			Debug.LogWarning( "AssetBundleLoader: could not keep " + fileName + " : " + e.Message );
		}
	}

	/// <summary>
	/// Downloads one bundle file into m_DownloadBytes. On failure singlePhase becomes ERROR or
	/// TIME_OUT; on success it is left as it was.
	/// </summary>
	private IEnumerator Download( string fileName, float timeOut )
	{
		m_DownloadBytes = null;
		UnityWebRequest request = UnityWebRequest.Get( FolderURL() + "/" + fileName );
		request.SendWebRequest();
		float elapsed = 0f;
		while( !request.isDone )
		{
			if( elapsed >= timeOut )
			{
				request.Abort();
				request.Dispose();
				m_SinglePhase = E_LOAD_STEP.TIME_OUT;
				yield break;
			}
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}

		if( request.isNetworkError || request.isHttpError || request.downloadHandler == null )
		{
			Debug.LogWarning( "AssetBundleLoader: " + fileName + " : " + request.error );
			m_SinglePhase = E_LOAD_STEP.ERROR;
		}
		else
		{
			m_DownloadBytes = request.downloadHandler.data;
		}
		request.Dispose();
	}
}
