using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the units' cut-in pictures, one texture per icon name ("x" followed by the unit's flag
/// number, e.g. "x10001"), each read from its cut-in asset bundle. A picture asked for without
/// loading at once is loaded on a later frame; IsLoading is true until every one asked for is here.
/// The pictures asked for a party are remembered by use, so those no party member needs any more
/// can be let go.
/// </summary>
public class CutinAssetBundleManager : Singleton<CutinAssetBundleManager>
{
	/// <summary>What a set of cut-in pictures is loaded for.</summary>
	public enum UseType
	{
		PARTY,
		EVENT,
	}

	/// <summary>Cut-in icon names are this followed by the flag number.</summary>
	public const string ICON_NAME_PREFIX = "x";

	private Dictionary<string, Texture2D> m_TextureTbl = new Dictionary<string, Texture2D>();
	private List<string> m_RequestList = new List<string>();
	private Dictionary<UseType, List<string>> m_UseTbl = new Dictionary<UseType, List<string>>();

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
	}

	/// <summary>
	/// The cut-in picture of a unit's flag number, loaded now when it is not here yet.
	/// </summary>
	public static Texture2D GetTexture( int flagNo )
	{
		return GetTextureByMDBIconName( ICON_NAME_PREFIX + flagNo, true );
	}

	/// <summary>
	/// The cut-in picture of an icon name as the master data writes it. When it is not here yet, it
	/// is loaded now with load, else asked for (null until it has been loaded on a later frame).
	/// </summary>
	public static Texture2D GetTextureByMDBIconName( string iconName, bool load )
	{
		if( string.IsNullOrEmpty( iconName ) )
		{
			return null;
		}

		CutinAssetBundleManager manager = Instance;
		Texture2D texture;
		if( manager.m_TextureTbl.TryGetValue( iconName, out texture ) && texture != null )
		{
			return texture;
		}
		if( load )
		{
			return manager.LoadTexture( iconName );
		}
		if( !manager.m_RequestList.Contains( iconName ) )
		{
			manager.m_RequestList.Add( iconName );
		}
		return null;
	}

	/// <summary>
	/// Asks for the cut-in pictures of every unit in the party (ClientData.m_UnitParty) and
	/// remembers them under a use.
	/// </summary>
	public void SetRequestByAllParty( UseType type )
	{
		List<string> used;
		if( !m_UseTbl.TryGetValue( type, out used ) )
		{
			used = new List<string>();
			m_UseTbl[type] = used;
		}
		List<string> names = GetPartyIconNames();
		for( int i = 0; i < names.Count; ++i )
		{
			if( !used.Contains( names[i] ) )
			{
				used.Add( names[i] );
			}
			GetTextureByMDBIconName( names[i], false );
		}
	}

	/// <summary>
	/// Lets go of the pictures asked for the party that no unit of the party uses now (unless an
	/// event uses them); what is kept is what the party uses now.
	/// </summary>
	public void ReleaseUnusedPartyCutin()
	{
		List<string> partyNames;
		if( !m_UseTbl.TryGetValue( UseType.PARTY, out partyNames ) )
		{
			return;
		}
		List<string> current = GetPartyIconNames();
		List<string> eventNames;
		m_UseTbl.TryGetValue( UseType.EVENT, out eventNames );
		for( int i = 0; i < partyNames.Count; ++i )
		{
			string iconName = partyNames[i];
			if( current.Contains( iconName ) || ( eventNames != null && eventNames.Contains( iconName ) ) )
			{
				continue;
			}
			m_TextureTbl.Remove( iconName );
			m_RequestList.Remove( iconName );
		}
		m_UseTbl[UseType.PARTY] = current;
	}

	public bool IsLoading()
	{
		return m_RequestList.Count > 0;
	}

	void Update()
	{
		if( m_RequestList.Count == 0 )
		{
			return;
		}
		string iconName = m_RequestList[0];
		m_RequestList.RemoveAt( 0 );
		LoadTexture( iconName );
	}

	// パーティのユニットのカットインアイコン名一覧
	private static List<string> GetPartyIconNames()
	{
		List<string> names = new List<string>();
		for( int i = 0; i < ClientData.m_UnitParty.Count; ++i )
		{
			ClientData.UnitParty unitPt = ClientData.m_UnitParty[i];
			if( unitPt == null || unitPt.unit == null || unitPt.unit.master == null )
			{
				continue;
			}
			string iconName = ICON_NAME_PREFIX + unitPt.unit.master.flag_no;
			if( !names.Contains( iconName ) )
			{
				names.Add( iconName );
			}
		}
		return names;
	}

	private Texture2D LoadTexture( string iconName )
	{
		Texture2D texture = Singleton<AssetBundleLoader>.Instance.GetCutinAssetBundle( iconName ).LoadAsset<Texture2D>( iconName );
		if( texture != null )
		{
			texture.name = iconName;
			m_TextureTbl[iconName] = texture;
		}
		m_RequestList.Remove( iconName );
		return texture;
	}
}
