using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the table of which atlas holds each unit and accessory icon (m_IconAtlasTbl, read from
/// Resources at "Graphics/IconAtlasTable") and loads, a frame at a time, the unit icon atlases
/// asked for that come from asset bundles, so icons are ready before a screen shows them. IsLoading
/// is true until every requested atlas is loaded. Accessory icon atlases asked for are loaded the
/// same way.
/// </summary>
public class IconAssetBundleManager : Singleton<IconAssetBundleManager>
{
	private const string ICON_ATLAS_TABLE_PATH = "Graphics/IconAtlasTable";
	/// <summary>The atlas a table with no atlases gets, so every icon has atlas 0.</summary>
	private const string DEFAULT_UNIT_ATLAS_NAME = "UnitIconAtlas00";
	private const string DEFAULT_ACCE_ATLAS_NAME = "AcceIconAtlas00";
	/// <summary>Present type of a login bonus that gives a unit.</summary>
	private const int PRESENT_TYPE_UNIT = 4;

	public IconAtlasTable m_IconAtlasTbl = null;

	private List<int> m_RequestUnitAtlas = new List<int>();
	private List<int> m_RequestAcceAtlas = new List<int>();

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
		SetupIconAtlasTable();
	}

	/// <summary>
	/// Asks for the atlases that hold these unit icons; a missing name (a master row without an
	/// icon name) has no atlas and is skipped.
	/// </summary>
	public void SetRequestUnitIcon( string[] iconNames )
	{
		if( iconNames == null )
		{
			return;
		}
		iconNames = System.Array.FindAll( iconNames, name => !string.IsNullOrEmpty( name ) );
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

	/// <summary>
	/// Asks for the icons of the player's units; with withEvolution also those of the units they
	/// evolve into.
	/// </summary>
	public void SetRequestUnitIconByPlayerUnits( bool withEvolution )
	{
		if( ClientData.m_PlayerUnits == null )
		{
			return;
		}
		List<string> names = new List<string>( ClientData.m_PlayerUnits.Count );
		for( int i = 0; i < ClientData.m_PlayerUnits.Count; ++i )
		{
			MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits[i];
			if( unit == null || unit.master == null )
			{
				continue;
			}
			names.Add( unit.master.GetIconSpriteName() );
			if( withEvolution )
			{
				AddUnitIconName( names, unit.master.rev_unit_id );
				AddUnitIconName( names, unit.master.ultimate_rev_unit_id_fire );
				AddUnitIconName( names, unit.master.ultimate_rev_unit_id_water );
				AddUnitIconName( names, unit.master.ultimate_rev_unit_id_shine );
				AddUnitIconName( names, unit.master.ultimate_rev_unit_id_dark );
			}
		}
		SetRequestUnitIcon( names.ToArray() );
	}

	/// <summary>
	/// Asks for the icons of the units the monthly login bonus gives.
	/// </summary>
	public void SetRequestUnitIconByLoginBonus()
	{
		MasterDataRTD.MonthlyLoginBonusMaster[] masters = ClientData.m_MonthlyLoginBonusMaster;
		if( masters == null )
		{
			return;
		}
		List<string> names = new List<string>();
		for( int i = 0; i < masters.Length; ++i )
		{
			if( masters[i] != null && masters[i].present_type == PRESENT_TYPE_UNIT )
			{
				AddUnitIconName( names, masters[i].present_param );
			}
		}
		SetRequestUnitIcon( names.ToArray() );
	}

	/// <summary>
	/// Asks for the icons of the first friends the starter units come with.
	/// </summary>
	public void SetRequestUnitIconByFirstFriends()
	{
		List<string> names = new List<string>();
		for( int i = 0; i < GlobalDefines.FIRST_FRIEND_ID.Length; ++i )
		{
			AddUnitIconName( names, GlobalDefines.FIRST_FRIEND_ID[i] );
		}
		SetRequestUnitIcon( names.ToArray() );
	}

	/// <summary>
	/// Asks for the atlases that hold the icons of the player's accessories and of those their
	/// units wear.
	/// </summary>
	public void SetRequestAcceIconByPlayerAcces()
	{
		List<int> ids = new List<int>();
		if( ClientData.m_PlayerAccessories != null )
		{
			for( int i = 0; i < ClientData.m_PlayerAccessories.Count; ++i )
			{
				if( ClientData.m_PlayerAccessories[i] != null )
				{
					ids.Add( ClientData.m_PlayerAccessories[i].acce_id );
				}
			}
		}
		if( ClientData.m_PlayerUnits != null )
		{
			for( int i = 0; i < ClientData.m_PlayerUnits.Count; ++i )
			{
				MasterDataRTD.UnitData unit = ClientData.m_PlayerUnits[i];
				if( unit == null || unit.accessories == null )
				{
					continue;
				}
				for( int j = 0; j < unit.accessories.Length; ++j )
				{
					if( unit.accessories[j] != null )
					{
						ids.Add( unit.accessories[j].acce_id );
					}
				}
			}
		}
		int[] indices = m_IconAtlasTbl.GetAcceAtlasIndices( ids.ToArray() );
		for( int i = 0; i < indices.Length; ++i )
		{
			int atlasIdx = indices[i];
			if( m_IconAtlasTbl.IsAcceIconAssetBundle( atlasIdx ) && !m_RequestAcceAtlas.Contains( atlasIdx ) )
			{
				m_RequestAcceAtlas.Add( atlasIdx );
			}
		}
	}

	public bool IsLoading()
	{
		return m_RequestUnitAtlas.Count > 0 || m_RequestAcceAtlas.Count > 0;
	}

	void Update()
	{
		if( m_RequestUnitAtlas.Count > 0 )
		{
			Singleton<UnitIconManager>.Instance.GetAtlas( m_RequestUnitAtlas[0] );
			m_RequestUnitAtlas.RemoveAt( 0 );
			return;
		}
		if( m_RequestAcceAtlas.Count > 0 )
		{
			Singleton<AccessoryIconManager>.Instance.GetAtlas( m_RequestAcceAtlas[0] );
			m_RequestAcceAtlas.RemoveAt( 0 );
		}
	}

	// アイコン名を追加(ユニットID 0 や マスターに無いIDは追加しない)
	private static void AddUnitIconName( List<string> names, int unitId )
	{
		if( unitId <= 0 )
		{
			return;
		}
		MasterDataRTD.UnitMaster master = ClientData.GetUnitMasterRecord2( (uint)unitId );
		if( master != null )
		{
			names.Add( master.GetIconSpriteName() );
		}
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
