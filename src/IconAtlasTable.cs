/*
 * Asset that maps icon names to atlas indices, kept separately for unit icons and accessory icons,
 * each with its own list of atlases that records a name and whether the atlas is an asset bundle.
 * Init turns the serialized name/index arrays into dictionaries, and every lookup reads those
 * dictionaries; id-based lookups build the key by prefixing the id. The GetXxxAtlasIndices methods
 * call Init on first use and reduce a set of icons to the distinct atlases they need, while the
 * single lookups expect Init to have run already.
 */
using UnityEngine;
using System.Collections.Generic;

// アイコン名とアトラスの対応表
public class IconAtlasTable : ScriptableObject
{
	// アトラス情報
	[System.Serializable]
	public class AtlasInfo
	{
		public string	m_Name;
		public bool		m_IsAssetBundle;
	}

	// アイコン名とアトラス番号
	[System.Serializable]
	public class DataSet
	{
		public string	m_IconName;
		public int		m_AtlasIdx;
	}

	public AtlasInfo[]	m_UnitIconAtlasInfo;
	public AtlasInfo[]	m_AcceIconAtlasInfo;
	public DataSet[]	m_UnitIconData;
	public DataSet[]	m_AcceIconData;

	private Dictionary<string, int>	m_UnitIconDic;
	private Dictionary<string, int>	m_AcceIconDic;

	/// <summary>
	/// Kept out of serialized data so it starts false whenever the asset is loaded, and Init then
	/// rebuilds the dictionaries, which are private and not serialized either.
	/// </summary>
	[System.NonSerialized]
	private bool m_IsInitilaized;

	private static readonly string UNIT_ASSET_BASE_PATH		= "Assets/Resources/Graphics/IconAtlas/";
	private static readonly string ACCE_ASSET_BASE_PATH		= "Assets/Resources/Graphics/Ac_IconAtlas/";
	private static readonly string ASSETBUNDLE_BASE_PATH	= "Assets/ResourcesOut/Graphics/";

	// ユニットアイコンのアトラス数
	public int unitIconAtlasNum
	{
		get { return m_UnitIconAtlasInfo.Length; }
	}

	// アクセサリアイコンのアトラス数
	public int acceIconAtlasNum
	{
		get { return m_AcceIconAtlasInfo.Length; }
	}

	// 初期化
	public void Init()
	{
		if( m_IsInitilaized ){
			return;
		}

		// The capacity of 1000 only presizes the tables; more entries still fit.
		m_UnitIconDic	= new Dictionary<string, int>( 1000 );
		m_AcceIconDic	= new Dictionary<string, int>( 1000 );

		int dataNum = m_UnitIconData.Length;
		for( int i = 0; i < dataNum; ++i ){
			DataSet data = m_UnitIconData[i];
			// When a name appears more than once the first entry wins; skipping it avoids the
			// exception Dictionary.Add throws on a duplicate key.
			if( m_UnitIconDic.ContainsKey( data.m_IconName ) ){
				continue;
			}
			m_UnitIconDic.Add( data.m_IconName, data.m_AtlasIdx );
		}

		dataNum = m_AcceIconData.Length;
		for( int i = 0; i < dataNum; ++i ){
			DataSet data = m_AcceIconData[i];
			if( m_AcceIconDic.ContainsKey( data.m_IconName ) ){
				continue;
			}
			m_AcceIconDic.Add( data.m_IconName, data.m_AtlasIdx );
		}

		m_IsInitilaized = true;
	}

	// ユニットIDからアトラス番号を取得
	public int GetUnitAtlasIdx( int unitId )
	{
		// Key is "I" followed by the id, e.g. 123 gives "I123"; an unknown key returns 0, the same
		// as an icon that really sits on atlas 0.
		string iconName = "I" + unitId;
		if( m_UnitIconDic.ContainsKey( iconName ) ){
			return m_UnitIconDic[iconName];
		}
		return 0;
	}

	// アイコン名からアトラス番号を取得
	public int GetUnitAtlasIdx( string iconName )
	{
		if( m_UnitIconDic.ContainsKey( iconName ) ){
			return m_UnitIconDic[iconName];
		}
		return 0;
	}

	// アクセサリIDからアトラス番号を取得
	public int GetAcceAtlasIdx( int acceId )
	{
		string iconName = "AI" + acceId;
		if( m_AcceIconDic.ContainsKey( iconName ) ){
			return m_AcceIconDic[iconName];
		}
		return 0;
	}

	// アクセサリアイコン名からアトラス番号を取得
	public int GetAcceAtlasIdx( string iconName )
	{
		// Null or empty names map to atlas 0 without a lookup, since ContainsKey throws on a null
		// key.
		if( string.IsNullOrEmpty( iconName ) ){
			return 0;
		}
		if( m_AcceIconDic.ContainsKey( iconName ) ){
			return m_AcceIconDic[iconName];
		}
		return 0;
	}

	// 必要なユニットアトラス番号一覧を取得
	public int[] GetUnitAtlasIndices( int[] unitIdx )
	{
		if( !m_IsInitilaized ){
			Init();
		}

		int atlasNum = m_UnitIconAtlasInfo.Length;
		// One flag per atlas: each icon marks its atlas, then the scan below emits the marked
		// indices in ascending order without repeats, e.g. icons on atlases 2, 0, 2 give [0, 2].
		// Unknown icons mark atlas 0.
		bool[] useFlags = new bool[atlasNum];
		for( int i = 0; i < unitIdx.Length; ++i ){
			useFlags[ GetUnitAtlasIdx( unitIdx[i] ) ] = true;
		}

		List<int> result = new List<int>( 14 );
		for( int i = 0; i < atlasNum; ++i ){
			if( useFlags[i] ){
				result.Add( i );
			}
		}
		return result.ToArray();
	}

	// 必要なユニットアトラス番号一覧を取得(アイコン名)
	public int[] GetUnitAtlasIndices( string[] unitNames )
	{
		if( !m_IsInitilaized ){
			Init();
		}

		int atlasNum = m_UnitIconAtlasInfo.Length;
		bool[] useFlags = new bool[atlasNum];
		for( int i = 0; i < unitNames.Length; ++i ){
			useFlags[ GetUnitAtlasIdx( unitNames[i] ) ] = true;
		}

		List<int> result = new List<int>( 14 );
		for( int i = 0; i < atlasNum; ++i ){
			if( useFlags[i] ){
				result.Add( i );
			}
		}
		return result.ToArray();
	}

	// 必要なアクセサリアトラス番号一覧を取得
	public int[] GetAcceAtlasIndices( int[] acceIdx )
	{
		if( !m_IsInitilaized ){
			Init();
		}

		int atlasNum = m_AcceIconAtlasInfo.Length;
		bool[] useFlags = new bool[atlasNum];
		for( int i = 0; i < acceIdx.Length; ++i ){
			useFlags[ GetAcceAtlasIdx( acceIdx[i] ) ] = true;
		}

		List<int> result = new List<int>( 10 );
		for( int i = 0; i < atlasNum; ++i ){
			if( useFlags[i] ){
				result.Add( i );
			}
		}
		return result.ToArray();
	}

	// 必要なアクセサリアトラス番号一覧を取得(アイコン名)
	public int[] GetAcceAtlasIndices( string[] acceNames )
	{
		if( !m_IsInitilaized ){
			Init();
		}

		int atlasNum = m_AcceIconAtlasInfo.Length;
		bool[] useFlags = new bool[atlasNum];
		for( int i = 0; i < acceNames.Length; ++i ){
			useFlags[ GetAcceAtlasIdx( acceNames[i] ) ] = true;
		}

		List<int> result = new List<int>( 10 );
		for( int i = 0; i < atlasNum; ++i ){
			if( useFlags[i] ){
				result.Add( i );
			}
		}
		return result.ToArray();
	}

	// ユニットアトラスがアセットバンドルか
	public bool IsUnitIconAssetBundle( int atlasIdx )
	{
		// Indices past the end, or a missing array, report false instead of throwing.
		if( m_UnitIconAtlasInfo == null || atlasIdx >= m_UnitIconAtlasInfo.Length ){
			return false;
		}
		return m_UnitIconAtlasInfo[atlasIdx].m_IsAssetBundle;
	}

	// アクセサリアトラスがアセットバンドルか
	public bool IsAcceIconAssetBundle( int atlasIdx )
	{
		if( m_AcceIconAtlasInfo == null || atlasIdx >= m_AcceIconAtlasInfo.Length ){
			return false;
		}
		return m_AcceIconAtlasInfo[atlasIdx].m_IsAssetBundle;
	}
}
