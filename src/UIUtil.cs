using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special icons over the maps: the event icon (to the event quest list) and the multiplayer
/// icon (to the multiplayer field). Each sits in the scene as a UIUtil.SpecialIcon; the map screen
/// on show sets whether they are seen, whether they take touches and whom they call.
/// SetDisableUISpecialIcon hides them and drops the calls when a map screen leaves.
/// </summary>
public static class UIUtil
{
	public enum eSpecialIcon
	{
		EVENT,
		MULTI,
	}

	/// <summary>
	/// One special icon. A tap (OnClick) calls the function set for its kind with the icon, and
	/// for the multiplayer icon the id of the field it leads to.
	/// </summary>
	public class SpecialIcon : MonoBehaviour
	{
		public eSpecialIcon m_Kind = eSpecialIcon.EVENT;
		/// <summary>The field the icon leads to (the multiplayer field); 0 for the event icon.</summary>
		public uint m_FieldId = 0;

		void OnEnable()
		{
			if( !s_Icons.Contains( this ) )
			{
				s_Icons.Add( this );
			}
			Apply( this );
		}

		void OnDestroy()
		{
			s_Icons.Remove( this );
		}

		void OnClick()
		{
			if( !s_Collision || !s_Visible )
			{
				return;
			}
			WorldMap.TouchIconEvent func = ( m_Kind == eSpecialIcon.MULTI ) ? s_MultiFunction : s_EventFunction;
			if( null != func )
			{
				func( gameObject, WorldMap.eIconEventType.TOUCH_FIELDICON, m_FieldId );
			}
		}
	}

	private static List<SpecialIcon> s_Icons = new List<SpecialIcon>();
	private static bool s_Visible = false;
	private static bool s_Collision = false;
	private static WorldMap.TouchIconEvent s_EventFunction = null;
	private static WorldMap.TouchIconEvent s_MultiFunction = null;

	public static void SetVisibleUISpecialIcon( bool visible )
	{
		s_Visible = visible;
		ApplyAll();
	}

	public static void SetCollisionUISpecialIcon( bool enable )
	{
		s_Collision = enable;
		ApplyAll();
	}

	/// <summary>Whom the event icon and the multiplayer icon call when tapped.</summary>
	public static void SetFunctionUISpecialIcon( WorldMap.TouchIconEvent eventFunc, WorldMap.TouchIconEvent multiFunc )
	{
		s_EventFunction = eventFunc;
		s_MultiFunction = multiFunc;
	}

	/// <summary>Hides the icons, stops their touches and drops their calls.</summary>
	public static void SetDisableUISpecialIcon()
	{
		s_Visible = false;
		s_Collision = false;
		s_EventFunction = null;
		s_MultiFunction = null;
		ApplyAll();
	}

	private static void ApplyAll()
	{
		for( int i = s_Icons.Count - 1; i >= 0; i-- )
		{
			if( null == s_Icons[i] )
			{
				s_Icons.RemoveAt( i );
				continue;
			}
			Apply( s_Icons[i] );
		}
	}

	private static void Apply( SpecialIcon icon )
	{
		UIWidget[] widgets = icon.GetComponentsInChildren<UIWidget>( true );
		for( int i = 0; i < widgets.Length; i++ )
		{
			widgets[i].enabled = s_Visible;
		}
		Collider[] colliders = icon.GetComponentsInChildren<Collider>( true );
		for( int i = 0; i < colliders.Length; i++ )
		{
			colliders[i].enabled = s_Visible && s_Collision;
		}
	}
}
