using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the table of which atlas holds each unit and accessory icon (m_IconAtlasTbl, read from
/// Resources at "Graphics/IconAtlasTable") and loads, a frame at a time, the unit icon atlases
/// asked for that come from asset bundles, so icons are ready before a screen shows them. IsLoading
/// is true until every requested atlas is loaded.
/// </summary>
public class IconAssetBundleManager : Singleton<IconAssetBundleManager>
{
	private const string ICON_ATLAS_TABLE_PATH = "Graphics/IconAtlasTable";
	/// <summary>The atlas a table with no atlases gets, so every icon has atlas 0.</summary>
	private const string DEFAULT_UNIT_ATLAS_NAME = "UnitIconAtlas00";
	private const string DEFAULT_ACCE_ATLAS_NAME = "AcceIconAtlas00";

	public IconAtlasTable m_IconAtlasTbl = null;

	private List<int> m_RequestUnitAtlas = new List<int>();

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
		SetupIconAtlasTable();
	}

	/// <summary>
	/// Asks for the atlases that hold these unit icons.
	/// </summary>
	public void SetRequestUnitIcon( string[] iconNames )
	{
		if( iconNames == null )
		{
			return;
		}
		int[] indices = m_IconAtlasTbl.GetUnitAtlasIndices( iconNames );
		for( int i = 0; i < indices.Length; ++i )
		{
			int atlasIdx = indices[i];
			if( m_IconAtlasTbl.IsUnitIconAssetBundle( atlasIdx ) && !m_RequestUnitAtlas.Contains( atlasIdx ) )
			{
				m_RequestUnitAtlas.Add( atlasIdx );
			}
		}
	}

	public bool IsLoading()
	{
		return m_RequestUnitAtlas.Count > 0;
	}

	void Update()
	{
		if( m_RequestUnitAtlas.Count == 0 )
		{
			return;
		}
		Singleton<UnitIconManager>.Instance.GetAtlas( m_RequestUnitAtlas[0] );
		m_RequestUnitAtlas.RemoveAt( 0 );
	}

	/// <summary>
	/// Takes the table from Resources when none is set. A table with no atlases gets one built-in
	/// atlas of each kind.
	/// </summary>
	private void SetupIconAtlasTable()
	{
		if( m_IconAtlasTbl == null )
		{
			m_IconAtlasTbl = Resources.Load<IconAtlasTable>( ICON_ATLAS_TABLE_PATH );
		}
		if( m_IconAtlasTbl == null )
		{
			m_IconAtlasTbl = ScriptableObject.CreateInstance<IconAtlasTable>();
		}
		if( m_IconAtlasTbl.m_UnitIconAtlasInfo == null || m_IconAtlasTbl.m_UnitIconAtlasInfo.Length == 0 )
		{
			m_IconAtlasTbl.m_UnitIconAtlasInfo = new IconAtlasTable.AtlasInfo[] { DefaultAtlas( DEFAULT_UNIT_ATLAS_NAME ) };
		}
		if( m_IconAtlasTbl.m_AcceIconAtlasInfo == null || m_IconAtlasTbl.m_AcceIconAtlasInfo.Length == 0 )
		{
			m_IconAtlasTbl.m_AcceIconAtlasInfo = new IconAtlasTable.AtlasInfo[] { DefaultAtlas( DEFAULT_ACCE_ATLAS_NAME ) };
		}
		if( m_IconAtlasTbl.m_UnitIconData == null )
		{
			m_IconAtlasTbl.m_UnitIconData = new IconAtlasTable.DataSet[0];
		}
		if( m_IconAtlasTbl.m_AcceIconData == null )
		{
			m_IconAtlasTbl.m_AcceIconData = new IconAtlasTable.DataSet[0];
		}
		m_IconAtlasTbl.Init();
	}

	private static IconAtlasTable.AtlasInfo DefaultAtlas( string name )
	{
		IconAtlasTable.AtlasInfo info = new IconAtlasTable.AtlasInfo();
		info.m_Name = name;
		info.m_IsAssetBundle = false;
		return info;
	}
}
