using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// The device side of the key chain and the storage folders, kept on this machine. The key chain is
/// an XML file of key/value items (KeychainServices.xml in Application.persistentDataPath, or the
/// file FileInit names); it is read on every get and written on every change. The "external storage"
/// is the data folder, always mounted; there is no headset and no silent mode. Relative folder paths
/// are taken inside the data folder.
/// </summary>
public static class DeviceInfoUtility
{
	private const string KEYCHAIN_FILE_NAME	= "KeychainServices";
	private const string KEYCHAIN_EXT		= ".xml";
	private const string ROOT_ELEMENT		= "KeychainServices";
	private const string ITEM_ELEMENT		= "item";
	private const string KEY_ATTRIBUTE		= "key";
	private const string STORAGE_MOUNTED	= "mounted";

	private static string s_KeyChainPath = null;	// null: the default file in the data folder

	//******************************************
	//  初期化: 既定のキーチェーンファイルに戻す
	//******************************************
	public static void Init()
	{
		s_KeyChainPath = null;
		Directory.CreateDirectory( Application.persistentDataPath );
	}

	//******************************************
	//  キーチェーンファイルの設定 (dirPath/fileName.xml)
	//******************************************
	public static void FileInit( string fileName, string dirPath )
	{
		string dir = FullPath( dirPath );
		// Kept inside the data folder, so it moves with it (GAME_DATA_PATH).
		s_KeyChainPath = Path.GetRelativePath( Application.persistentDataPath, Path.Combine( dir, fileName + KEYCHAIN_EXT ) );
		try
		{
			Directory.CreateDirectory( dir );
			if( !File.Exists( KeyChainPath() ) )
			{
				WriteKeyChain( new Dictionary<string, string>() );
			}
		}
		catch( IOException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not prepare " + s_KeyChainPath + " : " + e.Message );
		}
		catch( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not prepare " + s_KeyChainPath + " : " + e.Message );
		}
	}

	//******************************************
	//  キーチェーン
	//******************************************
	public static void SetKeyChain( string key, string value )
	{
		if( key == null )
		{
			return;
		}
		Dictionary<string, string> items = ReadKeyChain();
		items[key] = value ?? string.Empty;
		WriteKeyChain( items );
	}

	/// <summary>
	/// The stored value, or null when the key is not there.
	/// </summary>
	public static string GetKeyChain( string key )
	{
		if( key == null )
		{
			return null;
		}
		string value = null;
		ReadKeyChain().TryGetValue( key, out value );
		return value;
	}

	public static void DeleteKeyChain( string key )
	{
		if( key == null )
		{
			return;
		}
		Dictionary<string, string> items = ReadKeyChain();
		if( items.Remove( key ) )
		{
			WriteKeyChain( items );
		}
	}

	//******************************************
	//  フォルダ
	//******************************************
	public static void CreateDir( string path )
	{
		try
		{
			Directory.CreateDirectory( FullPath( path ) );
		}
		catch( IOException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not create " + path + " : " + e.Message );
		}
		catch( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not create " + path + " : " + e.Message );
		}
	}

	/// <summary>
	/// Deletes the file at path, or the folder with everything in it.
	/// </summary>
	public static void DeleteDir( string path )
	{
		string full = FullPath( path );
		try
		{
			if( File.Exists( full ) )
			{
				File.Delete( full );
			}
			else if( Directory.Exists( full ) )
			{
				Directory.Delete( full, true );
			}
		}
		catch( IOException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not delete " + path + " : " + e.Message );
		}
		catch( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not delete " + path + " : " + e.Message );
		}
	}

	public static string GetActivityFilesPath()
	{
		return Application.persistentDataPath;
	}

	public static string GetExDirPath()
	{
		return Application.persistentDataPath;
	}

	public static string[] GetExStoragePaths_Active()
	{
		return new string[] { Application.persistentDataPath };
	}

	public static string GetExStorageState()
	{
		return STORAGE_MOUNTED;
	}

	//******************************************
	//  端末の状態
	//******************************************
	public static bool IsHeadSetConnect()
	{
		return false;
	}

	public static bool IsSilentMode()
	{
		return false;
	}

	//******************************************
	//  内部処理
	//******************************************
	private static string FullPath( string path )
	{
		// Path.Combine keeps a rooted path as it is.
		return Path.Combine( Application.persistentDataPath, path ?? string.Empty );
	}

	private static string KeyChainPath()
	{
		if( s_KeyChainPath != null )
		{
			return FullPath( s_KeyChainPath );
		}
		return Path.Combine( Application.persistentDataPath, KEYCHAIN_FILE_NAME + KEYCHAIN_EXT );
	}

	private static Dictionary<string, string> ReadKeyChain()
	{
		Dictionary<string, string> items = new Dictionary<string, string>();
		string path = KeyChainPath();
		if( !File.Exists( path ) )
		{
			return items;
		}
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load( path );
			if( doc.DocumentElement != null )
			{
				foreach( XmlNode node in doc.DocumentElement.ChildNodes )
				{
					XmlElement element = node as XmlElement;
					if( element == null || element.Name != ITEM_ELEMENT || !element.HasAttribute( KEY_ATTRIBUTE ) )
					{
						continue;
					}
					items[element.GetAttribute( KEY_ATTRIBUTE )] = element.InnerText;
				}
			}
		}
		catch( XmlException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not read " + path + " : " + e.Message );
		}
		catch( IOException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not read " + path + " : " + e.Message );
		}
		catch( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not read " + path + " : " + e.Message );
		}
		return items;
	}

	private static void WriteKeyChain( Dictionary<string, string> items )
	{
		string path = KeyChainPath();
		XmlDocument doc = new XmlDocument();
		doc.AppendChild( doc.CreateXmlDeclaration( "1.0", "utf-8", null ) );
		XmlElement root = doc.CreateElement( ROOT_ELEMENT );
		doc.AppendChild( root );
		foreach( KeyValuePair<string, string> item in items )
		{
			XmlElement element = doc.CreateElement( ITEM_ELEMENT );
			element.SetAttribute( KEY_ATTRIBUTE, item.Key );
			element.InnerText = item.Value;
			root.AppendChild( element );
		}
		try
		{
			Directory.CreateDirectory( Path.GetDirectoryName( path ) );
			doc.Save( path );
		}
		catch( IOException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not write " + path + " : " + e.Message );
		}
		catch( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "DeviceInfoUtility: could not write " + path + " : " + e.Message );
		}
	}
}
