using UnityEngine;

/// <summary>
/// The world map behind the map screens: the chosen world's picture (its master's map_texture) and
/// its open fields as icons (TOUCH_FIELDICON with the field id). The statics act on the one world
/// map of the scene: zooming into a field and back, icon effects, and showing it. Setup makes the
/// world the last map used (ClientData.m_useLastMapWorld true) and keeps the icons when the same
/// world is set up again unless forced.
/// </summary>
public class UIWorldMap : UIMapBase
{
	public UIMapIcon m_FieldIconTemplate = null;

	private static UIWorldMap s_Instance = null;

	private uint m_WorldId = 0;

	protected override void Awake()
	{
		base.Awake();
		s_Instance = this;
	}

	void OnDestroy()
	{
		if( s_Instance == this )
		{
			s_Instance = null;
		}
	}

	/// <summary>Puts the world's field icons on the map; fieldFunc gets their taps.</summary>
	public static void Setup( uint worldId, WorldMap.TouchIconEvent fieldFunc, bool forceUpdate )
	{
		ClientData.m_useLastMapWorld = true;
		if( null == s_Instance )
		{
			return;
		}
		s_Instance.SetupWorld( worldId, fieldFunc, forceUpdate );
	}

	private void SetupWorld( uint worldId, WorldMap.TouchIconEvent fieldFunc, bool forceUpdate )
	{
		if( !forceUpdate && worldId == m_WorldId && m_Icons.Count > 0 )
		{
			for( int i = 0; i < m_Icons.Count; i++ )
			{
				UIMapIcon icon = ( null != m_Icons[i] ) ? m_Icons[i].GetComponent<UIMapIcon>() : null;
				if( null != icon )
				{
					icon.Setup( icon.m_Type, icon.m_Id, null, fieldFunc );
				}
			}
			return;
		}

		ClearIcons();
		m_WorldId = worldId;
		UtilQuest.WorldMasterParam world = UtilQuest.GetWorldMasterParam( worldId );
		if( null == world )
		{
			return;
		}
		SetMapTexture( world.master.map_texture );

		for( int i = 0; i < world.childMaster.Count; i++ )
		{
			MasterDataRTD.QuestFieldMaster field = world.childMaster[i].master;
			Vector3 pos = new Vector3( field.icon_pos_x, field.icon_pos_y, 0f );
			ConvertMapPos( ref pos );
			UIMapIcon icon = CreateIcon( m_FieldIconTemplate, "Field_" + field.id, pos );
			icon.Setup( WorldMap.eIconEventType.TOUCH_FIELDICON, field.id, field.name, fieldFunc );
		}
	}

	/// <summary>A field icon position from the master into the world map's space.</summary>
	public static void ConvertWorldMapPos( ref Vector3 pos )
	{
		if( null != s_Instance )
		{
			s_Instance.ConvertMapPos( ref pos );
		}
	}

	public static void SetVisible( bool visible )
	{
		if( null != s_Instance )
		{
			s_Instance.ShowMap( visible );
		}
	}

	public static bool IsVisible()
	{
		return null != s_Instance && s_Instance.Visible;
	}

	/// <summary>True while a zoom or icon effect of the world map runs.</summary>
	public static bool IsPlaying()
	{
		return null != s_Instance && s_Instance.Playing;
	}

	/// <summary>The map closes in on pos (a field icon), towards that field.</summary>
	public static void PlayZoomIn( Vector3 pos )
	{
		if( null != s_Instance )
		{
			s_Instance.StartZoom( 1f, Vector3.zero, s_Instance.m_ZoomScale, pos );
		}
	}

	/// <summary>From close on pos (the field just left) back to the whole world.</summary>
	public static void PlayZoomOut( Vector3 pos )
	{
		if( null != s_Instance )
		{
			s_Instance.StartZoom( s_Instance.m_ZoomScale, pos, 1f, Vector3.zero );
		}
	}

	public static void ResetZoom()
	{
		if( null != s_Instance )
		{
			s_Instance.ResetMapZoom();
		}
	}

	public static void PlayIconIn()
	{
		if( null != s_Instance )
		{
			s_Instance.PlayIconsIn();
		}
	}

	/// <summary>The icons fade in (true) or out.</summary>
	public static void PlayIconAlpha( bool show )
	{
		if( null != s_Instance )
		{
			s_Instance.PlayIconsAlpha( show );
		}
	}
}
