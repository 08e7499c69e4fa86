using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts accessory icons on sprites: finds the icon's atlas through the icon atlas table and keeps
/// the atlases it has loaded, from Resources ("Graphics/Ac_IconAtlas/") or from the accessory icon
/// asset bundles, until ClearResource.
/// </summary>
public class AccessoryIconManager : Singleton<AccessoryIconManager>
{
	private const string RESOURCE_PATH = "Graphics/Ac_IconAtlas/";

	private Dictionary<int, UIAtlas> m_AtlasTbl = new Dictionary<int, UIAtlas>();

	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
	}

	/// <summary>
	/// Shows the icon on the sprite; an empty name leaves the sprite empty.
	/// </summary>
	public void SetUpAccessoryIconSprite( UISprite sprite, string iconName )
	{
		if( sprite == null )
		{
			return;
		}
		if( string.IsNullOrEmpty( iconName ) )
		{
			sprite.spriteName = string.Empty;
			return;
		}

		IconAtlasTable table = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl;
		sprite.atlas = GetAtlas( table.GetAcceAtlasIdx( iconName ) );
		sprite.spriteName = iconName;
	}

	/// <summary>
	/// The accessory icon atlas of an atlas number, loaded on first use; null for a number the table
	/// does not have.
	/// </summary>
	public UIAtlas GetAtlas( int atlasIdx )
	{
		UIAtlas atlas;
		if( m_AtlasTbl.TryGetValue( atlasIdx, out atlas ) && atlas != null )
		{
			return atlas;
		}

		IconAtlasTable table = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl;
		if( atlasIdx < 0 || atlasIdx >= table.acceIconAtlasNum )
		{
			return null;
		}

		string atlasName = table.m_AcceIconAtlasInfo[atlasIdx].m_Name;
		if( table.IsAcceIconAssetBundle( atlasIdx ) )
		{
			atlas = Singleton<AssetBundleLoader>.Instance.GetAcceIconAssetBundle( atlasIdx ).LoadAsset<UIAtlas>( atlasName );
		}
		else
		{
			atlas = Resources.Load<UIAtlas>( RESOURCE_PATH + atlasName );
		}
		m_AtlasTbl[atlasIdx] = atlas;
		return atlas;
	}

	/// <summary>
	/// Forgets the loaded atlases and lets go of the accessory icon bundles; with
	/// unloadAllLoadedObjects the atlases loaded from them go too.
	/// </summary>
	public void ClearResource( bool unloadAllLoadedObjects )
	{
		m_AtlasTbl.Clear();
		Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleAllAcceIcon( unloadAllLoadedObjects );
	}
}
