using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts unit icons on sprites: finds the icon's atlas through the icon atlas table and keeps the
/// atlases it has loaded, from Resources ("Graphics/IconAtlas/") or from the unit icon asset
/// bundles, until ClearResource.
/// </summary>
public class UnitIconManager : Singleton<UnitIconManager>
{
	private const string RESOURCE_PATH = "Graphics/IconAtlas/";

	private Dictionary<int, UIAtlas> m_AtlasTbl = new Dictionary<int, UIAtlas>();

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
	}

	/// <summary>
	/// Shows the icon on the sprite. A dummy icon name, when given, is shown in place of iconName;
	/// with neither the sprite is left empty. The attribute is the unit's element: the icon is the
	/// same for every element and callers colour by it. With pixelPerfect the sprite takes the
	/// icon's own size.
	/// </summary>
	public void SetUpUnitIconSprite( UISprite sprite, string iconName, PlayerUnitData.UnitAttribute attribute, bool pixelPerfect = false, string dummyIconName = null )
	{
		if( sprite == null )
		{
			return;
		}

		string name = string.IsNullOrEmpty( dummyIconName ) ? iconName : dummyIconName;
		if( string.IsNullOrEmpty( name ) )
		{
			sprite.spriteName = string.Empty;
			return;
		}

		IconAtlasTable table = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl;
		sprite.atlas = GetAtlas( table.GetUnitAtlasIdx( name ) );
		sprite.spriteName = name;
		if( pixelPerfect )
		{
			sprite.MakePixelPerfect();
		}
	}

	/// <summary>
	/// The unit icon atlas of an atlas number, loaded on first use; null for a number the table does
	/// not have.
	/// </summary>
	public UIAtlas GetAtlas( int atlasIdx )
	{
		UIAtlas atlas;
		if( m_AtlasTbl.TryGetValue( atlasIdx, out atlas ) && atlas != null )
		{
			return atlas;
		}

		IconAtlasTable table = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl;
		if( atlasIdx < 0 || atlasIdx >= table.unitIconAtlasNum )
		{
			return null;
		}

		string atlasName = table.m_UnitIconAtlasInfo[atlasIdx].m_Name;
		if( table.IsUnitIconAssetBundle( atlasIdx ) )
		{
			atlas = Singleton<AssetBundleLoader>.Instance.GetUnitIconAssetBundle( atlasIdx ).LoadAsset<UIAtlas>( atlasName );
		}
		else
		{
			atlas = Resources.Load<UIAtlas>( RESOURCE_PATH + atlasName );
		}
		m_AtlasTbl[atlasIdx] = atlas;
		return atlas;
	}

	/// <summary>
	/// Forgets the loaded atlases and lets go of the unit icon bundles; with unloadAllLoadedObjects
	/// the atlases loaded from them go too.
	/// </summary>
	public void ClearResource( bool unloadAllLoadedObjects )
	{
		m_AtlasTbl.Clear();
		Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleAllUnitIcon( unloadAllLoadedObjects );
	}
}
