using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The field map behind the map screens: the chosen field's open areas as icons (UIAreaIcon, the
/// multiplayer kind for the multiplayer field) and, on its edge, a way to each other open field of
/// the same world (TOUCH_MOVEICON, pointing where that field lies on the world map), and the field's
/// map events (UIMapEventIcon). The statics
/// act on the one field map of the scene: zooms between world, field and area, icon effects, and
/// showing it. Setup makes the field the last map used (ClientData.m_useLastMapWorld false) and
/// keeps the icons when the same field is set up again unless forced.
/// </summary>
public class UIFieldMap : UIMapBase
{
	public enum eZoomIn
	{
		WORLD_TO_FIELD,
		FIELD_TO_AREA,
	}

	public enum eZoomOut
	{
		AREA_TO_FIELD,
		FIELD_TO_WORLD,
	}

	public UIAreaIcon m_AreaIconTemplate = null;
	/// <summary>The icon of a multiplayer area (a UIMultiAreaIcon); the plain one when not set.</summary>
	public UIAreaIcon m_MultiAreaIconTemplate = null;
	public UIMapIcon m_MoveIconTemplate = null;
	/// <summary>The icon of a map event.</summary>
	public UIMapEventIcon m_MapEventIconTemplate = null;
	/// <summary>How far from the map's centre the ways to other fields sit.</summary>
	public float m_MoveIconDistance = 280f;

	private static UIFieldMap s_Instance = null;

	private uint m_FieldId = 0;
	private bool m_IsMulti = false;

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

	/// <summary>
	/// Puts the field's icons on the map; areaFunc gets the taps on areas and ways, mapEventFunc
	/// those on the field's map events (an event done as often as it may be is left out).
	/// </summary>
	public static void Setup( uint fieldId, WorldMap.TouchIconEvent areaFunc, WorldMap.TouchIconEvent mapEventFunc, bool forceUpdate, bool isMulti = false )
	{
		ClientData.m_useLastMapWorld = false;
		if( null == s_Instance )
		{
			return;
		}
		s_Instance.SetupField( fieldId, areaFunc, mapEventFunc, forceUpdate, isMulti );
	}

	private void SetupField( uint fieldId, WorldMap.TouchIconEvent areaFunc, WorldMap.TouchIconEvent mapEventFunc, bool forceUpdate, bool isMulti )
	{
		UtilQuest.FieldMasterParam field = UtilQuest.GetFieldMasterParam( fieldId );

		if( !forceUpdate && fieldId == m_FieldId && isMulti == m_IsMulti && m_Icons.Count > 0 )
		{
			// Same field: the icons stay and take the new functions and status; the map events show
			// again and take taps.
			for( int i = 0; i < m_Icons.Count; i++ )
			{
				if( null == m_Icons[i] )
				{
					continue;
				}
				UIAreaIcon areaIcon = m_Icons[i].GetComponent<UIAreaIcon>();
				if( null != areaIcon )
				{
					areaIcon.SetFunction( areaFunc );
					areaIcon.UpdateStatusIcon();
				}
				UIMapIcon moveIcon = m_Icons[i].GetComponent<UIMapIcon>();
				if( null != moveIcon )
				{
					moveIcon.Setup( moveIcon.m_Type, moveIcon.m_Id, null, areaFunc );
				}
				UIMapEventIcon eventIcon = m_Icons[i].GetComponent<UIMapEventIcon>();
				if( null != eventIcon )
				{
					eventIcon.SetFunction( mapEventFunc );
					eventIcon.Redisplay();
				}
			}
			return;
		}

		ClearIcons();
		m_FieldId = fieldId;
		m_IsMulti = isMulti;
		if( null == field )
		{
			return;
		}

		UIAreaIcon template = ( isMulti && null != m_MultiAreaIconTemplate ) ? m_MultiAreaIconTemplate : m_AreaIconTemplate;
		for( int i = 0; i < field.childMaster.Count; i++ )
		{
			MasterDataRTD.QuestAreaMaster area = field.childMaster[i].master;
			Vector3 pos = new Vector3( area.icon_pos_x, area.icon_pos_y, 0f );
			ConvertMapPos( ref pos );
			UIAreaIcon icon = CreateIcon( template, "Area_" + area.id, pos );
			icon.SetFunction( areaFunc );
			icon.Setup( area );
		}

		if( !isMulti )
		{
			CreateMoveIcons( field, areaFunc );
			CreateMapEventIcons( fieldId, mapEventFunc );
		}
	}

	/// <summary>The field's map events, each at its place, fading in after a while.</summary>
	private void CreateMapEventIcons( uint fieldId, WorldMap.TouchIconEvent func )
	{
		MasterDataRTD.MapEventMaster[] events = ClientData.m_MapEventMaster;
		for( int i = 0; null != events && i < events.Length; i++ )
		{
			MasterDataRTD.MapEventMaster ev = events[i];
			if( null == ev || ev.parent_field_id != fieldId
				|| ( 1 == ev.event_type && ClientData.GetMapEventCount( ev.id ) >= ev.max_count ) )
			{
				continue;
			}
			Vector3 pos = new Vector3( ev.icon_pos_x, ev.icon_pos_y, 0f );
			ConvertMapPos( ref pos );
			UIMapEventIcon icon = CreateIcon( m_MapEventIconTemplate, "MapEvent_" + ev.id, pos );
			icon.Setup( ev.icon_type, ev.id, false );
			icon.SetFunction( func );
			icon.PlayInAnim();
		}
	}

	/// <summary>One way to each other open field of the same world, on the edge towards it.</summary>
	private void CreateMoveIcons( UtilQuest.FieldMasterParam field, WorldMap.TouchIconEvent func )
	{
		UtilQuest.WorldMasterParam world = UtilQuest.GetWorldMasterParam( field.master.parent_world_id );
		if( null == world )
		{
			return;
		}
		Vector3 here = new Vector3( field.master.icon_pos_x, -field.master.icon_pos_y, 0f );
		for( int i = 0; i < world.childMaster.Count; i++ )
		{
			MasterDataRTD.QuestFieldMaster other = world.childMaster[i].master;
			if( other.id == field.master.id )
			{
				continue;
			}
			Vector3 dir = new Vector3( other.icon_pos_x, -other.icon_pos_y, 0f ) - here;
			dir = ( dir.sqrMagnitude > 0f ) ? dir.normalized : Vector3.right;
			UIMapIcon icon = CreateIcon( m_MoveIconTemplate, "Move_" + other.id, dir * m_MoveIconDistance );
			icon.Setup( WorldMap.eIconEventType.TOUCH_MOVEICON, other.id, other.name, func );
		}
	}

	/// <summary>An area icon position from the master into the field map's space.</summary>
	public static void ConvertFieldMapPos( ref Vector3 pos )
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

	/// <summary>True while a zoom or icon effect of the field map runs.</summary>
	public static bool IsPlaying()
	{
		return null != s_Instance && s_Instance.Playing;
	}

	/// <summary>
	/// WORLD_TO_FIELD: the field grows out of the world (from small to full size); FIELD_TO_AREA:
	/// the map closes in on pos.
	/// </summary>
	public static void PlayZoomIn( eZoomIn type, Vector3 pos )
	{
		if( null == s_Instance )
		{
			return;
		}
		float scale = s_Instance.m_ZoomScale;
		if( type == eZoomIn.WORLD_TO_FIELD )
		{
			s_Instance.StartZoom( 1f / scale, Vector3.zero, 1f, Vector3.zero );
		}
		else
		{
			s_Instance.StartZoom( 1f, Vector3.zero, scale, pos );
		}
	}

	/// <summary>
	/// AREA_TO_FIELD: from close on pos back to the whole field; FIELD_TO_WORLD: the field shrinks
	/// away into the world.
	/// </summary>
	public static void PlayZoomOut( eZoomOut type, Vector3 pos )
	{
		if( null == s_Instance )
		{
			return;
		}
		float scale = s_Instance.m_ZoomScale;
		if( type == eZoomOut.AREA_TO_FIELD )
		{
			s_Instance.StartZoom( scale, pos, 1f, Vector3.zero );
		}
		else
		{
			s_Instance.StartZoom( 1f, Vector3.zero, 1f / scale, Vector3.zero );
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

	/// <summary>The icons shown (true) or not, at once.</summary>
	public static void SetIconAlpha( bool show )
	{
		if( null != s_Instance )
		{
			s_Instance.SetIconsAlphaNow( show );
		}
	}
}
