using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the world map (UIWorldMap) and the field map (UIFieldMap) share: a map root that is shown
/// or hidden and zoomed (its scale and position moved over m_ZoomTime), and the icons on it, which
/// pop in (scale 0 to 1) or fade (alpha) over m_IconTime. Master icon positions are pixels from the
/// top left of an m_MapSize picture; ConvertMapPos turns them into the map root's space (centre
/// origin, y up).
/// </summary>
public abstract class UIMapBase : MonoBehaviour
{
	/// <summary>The zoomed and shown part; made as a child when not set.</summary>
	public Transform m_MapRoot = null;
	/// <summary>Where the icons are put; the map root when not set.</summary>
	public Transform m_IconRoot = null;
	/// <summary>The map picture, given the master's texture by name when there is one.</summary>
	public UITexture m_MapTexture = null;
	public Vector2 m_MapSize = new Vector2( 640f, 960f );
	/// <summary>How much bigger the map gets when it zooms into a point.</summary>
	public float m_ZoomScale = 3f;
	public float m_ZoomTime = 0.5f;
	public float m_IconTime = 0.3f;

	protected List<GameObject> m_Icons = new List<GameObject>();
	private bool m_Visible = false;

	// Zoom: from/to scale and position of the map root.
	private bool m_Zooming = false;
	private float m_ZoomTimer = 0f;
	private Vector3 m_ZoomFromScale;
	private Vector3 m_ZoomToScale;
	private Vector3 m_ZoomFromPos;
	private Vector3 m_ZoomToPos;

	// Icons: pop in, or alpha from/to.
	private bool m_IconIn = false;
	private bool m_IconFading = false;
	private float m_IconTimer = 0f;
	private float m_IconAlphaFrom = 1f;
	private float m_IconAlphaTo = 1f;

	protected virtual void Awake()
	{
		if( null == m_MapRoot )
		{
			GameObject root = new GameObject( "MapRoot" );
			root.transform.parent = transform;
			root.transform.localPosition = Vector3.zero;
			root.transform.localScale = Vector3.one;
			m_MapRoot = root.transform;
		}
		if( null == m_IconRoot )
		{
			m_IconRoot = m_MapRoot;
		}
		m_Visible = m_MapRoot.gameObject.activeSelf;
	}

	protected virtual void Update()
	{
		if( m_Zooming )
		{
			m_ZoomTimer += Time.deltaTime;
			float rate = ( m_ZoomTime > 0f ) ? Mathf.Clamp01( m_ZoomTimer / m_ZoomTime ) : 1f;
			m_MapRoot.localScale = Vector3.Lerp( m_ZoomFromScale, m_ZoomToScale, rate );
			m_MapRoot.localPosition = Vector3.Lerp( m_ZoomFromPos, m_ZoomToPos, rate );
			if( rate >= 1f )
			{
				m_Zooming = false;
			}
		}

		if( m_IconIn || m_IconFading )
		{
			m_IconTimer += Time.deltaTime;
			float rate = ( m_IconTime > 0f ) ? Mathf.Clamp01( m_IconTimer / m_IconTime ) : 1f;
			if( m_IconIn )
			{
				SetIconScale( rate );
			}
			if( m_IconFading )
			{
				SetIconsAlpha( Mathf.Lerp( m_IconAlphaFrom, m_IconAlphaTo, rate ) );
			}
			if( rate >= 1f )
			{
				m_IconIn = false;
				m_IconFading = false;
			}
		}
	}

	//------------------------------------------------------------
	// 表示

	public bool Visible
	{
		get { return m_Visible; }
	}

	public void ShowMap( bool visible )
	{
		m_Visible = visible;
		m_MapRoot.gameObject.SetActive( visible );
	}

	/// <summary>True while a zoom or an icon effect runs.</summary>
	public bool Playing
	{
		get { return m_Zooming || m_IconIn || m_IconFading; }
	}

	/// <summary>A master icon position (pixels from the top left) in the map root's space.</summary>
	public void ConvertMapPos( ref Vector3 pos )
	{
		pos.x = pos.x - m_MapSize.x * 0.5f;
		pos.y = m_MapSize.y * 0.5f - pos.y;
	}

	/// <summary>Gives the map picture the texture of that name (a blank one when there is none).</summary>
	protected void SetMapTexture( string textureName )
	{
		if( null == m_MapTexture || string.IsNullOrEmpty( textureName ) )
		{
			return;
		}
		Texture tex = Resources.Load( "Map/" + textureName, typeof( Texture ) ) as Texture;
		if( null != tex )
		{
			m_MapTexture.mainTexture = tex;
		}
	}

	//------------------------------------------------------------
	// ズーム

	/// <summary>Back to scale 1 centred, at once.</summary>
	public void ResetMapZoom()
	{
		m_Zooming = false;
		m_MapRoot.localScale = Vector3.one;
		m_MapRoot.localPosition = Vector3.zero;
	}

	/// <summary>Zooms from scale fromScale centred on fromCenter to toScale centred on toCenter (map-space points).</summary>
	protected void StartZoom( float fromScale, Vector3 fromCenter, float toScale, Vector3 toCenter )
	{
		m_ZoomFromScale = new Vector3( fromScale, fromScale, 1f );
		m_ZoomToScale = new Vector3( toScale, toScale, 1f );
		m_ZoomFromPos = CenterOffset( fromCenter, fromScale );
		m_ZoomToPos = CenterOffset( toCenter, toScale );
		m_ZoomTimer = 0f;
		m_Zooming = true;
		m_MapRoot.localScale = m_ZoomFromScale;
		m_MapRoot.localPosition = m_ZoomFromPos;
	}

	private static Vector3 CenterOffset( Vector3 center, float scale )
	{
		return new Vector3( -center.x * scale, -center.y * scale, 0f );
	}

	//------------------------------------------------------------
	// アイコン

	protected void ClearIcons()
	{
		for( int i = 0; i < m_Icons.Count; i++ )
		{
			if( null != m_Icons[i] )
			{
				Destroy( m_Icons[i] );
			}
		}
		m_Icons.Clear();
		m_IconIn = false;
		m_IconFading = false;
	}

	/// <summary>A copy of the template, or a new object with the component, put on the map at pos.</summary>
	protected T CreateIcon<T>( T template, string iconName, Vector3 pos ) where T : Component
	{
		GameObject go;
		if( null != template )
		{
			go = Instantiate( template.gameObject ) as GameObject;
		}
		else
		{
			go = new GameObject( iconName );
			go.AddComponent<T>();
			go.AddComponent<BoxCollider>();
		}
		go.name = iconName;
		go.transform.parent = m_IconRoot;
		go.transform.localPosition = pos;
		go.transform.localScale = Vector3.one;
		go.SetActive( true );
		m_Icons.Add( go );
		return go.GetComponent<T>();
	}

	/// <summary>The icons pop in from nothing.</summary>
	public void PlayIconsIn()
	{
		SetIconScale( 0f );
		m_IconTimer = 0f;
		m_IconIn = true;
	}

	/// <summary>The icons fade in (show) or out.</summary>
	public void PlayIconsAlpha( bool show )
	{
		m_IconAlphaFrom = show ? 0f : 1f;
		m_IconAlphaTo = show ? 1f : 0f;
		SetIconsAlpha( m_IconAlphaFrom );
		m_IconTimer = 0f;
		m_IconFading = true;
	}

	/// <summary>The icons shown or not, at once.</summary>
	public void SetIconsAlphaNow( bool show )
	{
		m_IconFading = false;
		SetIconsAlpha( show ? 1f : 0f );
	}

	private void SetIconScale( float scale )
	{
		Vector3 s = new Vector3( scale, scale, 1f );
		for( int i = 0; i < m_Icons.Count; i++ )
		{
			if( null != m_Icons[i] )
			{
				m_Icons[i].transform.localScale = s;
			}
		}
	}

	/// <summary>Alpha of every icon; an area icon sets its own parts.</summary>
	protected virtual void SetIconsAlpha( float alpha )
	{
		for( int i = 0; i < m_Icons.Count; i++ )
		{
			if( null == m_Icons[i] )
			{
				continue;
			}
			UIAreaIcon areaIcon = m_Icons[i].GetComponent<UIAreaIcon>();
			if( null != areaIcon )
			{
				areaIcon.SetAlpha( alpha );
				continue;
			}
			UIWidget[] widgets = m_Icons[i].GetComponentsInChildren<UIWidget>();
			for( int j = 0; j < widgets.Length; j++ )
			{
				widgets[j].alpha = alpha;
			}
		}
	}
}

/// <summary>
/// A plain icon on a map (a field on the world map, a way to another field on the field map): a tap
/// (OnClick) calls its function with its type and id while the function is set.
/// </summary>
public class UIMapIcon : MonoBehaviour
{
	public WorldMap.eIconEventType m_Type = WorldMap.eIconEventType.TOUCH_FIELDICON;
	public uint m_Id = 0;
	public UILabel m_Label = null;

	private WorldMap.TouchIconEvent m_EventFunction = null;

	public void Setup( WorldMap.eIconEventType type, uint id, string text, WorldMap.TouchIconEvent func )
	{
		m_Type = type;
		m_Id = id;
		m_EventFunction = func;
		if( null != m_Label )
		{
			m_Label.text = text;
		}
	}

	void OnClick()
	{
		if( null != m_EventFunction )
		{
			m_EventFunction( gameObject, m_Type, m_Id );
		}
	}
}
