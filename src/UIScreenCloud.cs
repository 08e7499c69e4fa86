using UnityEngine;

/// <summary>
/// The clouds that cover the menu screen while the map changes (world to field, one world or field
/// to another, into the multiplayer intro). PlayFadeIn brings them in until they cover the screen
/// (FADE_IN_END), PlayFadeOut takes them away (FADE_OUT_END); SetFadeIn covers at once. The statics
/// act on the one cloud of the scene; with none every fade counts as ended.
/// </summary>
public class UIScreenCloud : MonoBehaviour
{
	public enum eState
	{
		NONE,
		FADE_IN,
		FADE_IN_END,
		FADE_OUT,
		FADE_OUT_END,
	}

	/// <summary>Seconds a fade takes.</summary>
	public float m_FadeTime = 0.5f;

	private static UIScreenCloud s_Instance = null;

	private eState m_State = eState.NONE;
	private float m_Time = 0f;
	private UIWidget[] m_Widgets = null;

	void Awake()
	{
		s_Instance = this;
		m_Widgets = GetComponentsInChildren<UIWidget>( true );
		SetAlpha( 0f );
	}

	void OnDestroy()
	{
		if( s_Instance == this )
		{
			s_Instance = null;
		}
	}

	void Update()
	{
		if( m_State != eState.FADE_IN && m_State != eState.FADE_OUT )
		{
			return;
		}

		m_Time += Time.deltaTime;
		float rate = ( m_FadeTime > 0f ) ? Mathf.Clamp01( m_Time / m_FadeTime ) : 1f;
		if( m_State == eState.FADE_IN )
		{
			SetAlpha( rate );
			if( rate >= 1f )
			{
				m_State = eState.FADE_IN_END;
			}
		}
		else
		{
			SetAlpha( 1f - rate );
			if( rate >= 1f )
			{
				m_State = eState.FADE_OUT_END;
			}
		}
	}

	private void SetAlpha( float alpha )
	{
		if( null == m_Widgets )
		{
			return;
		}
		for( int i = 0; i < m_Widgets.Length; i++ )
		{
			if( null != m_Widgets[i] )
			{
				m_Widgets[i].alpha = alpha;
			}
		}
	}

	private void StartFade( eState state )
	{
		m_State = state;
		m_Time = 0f;
	}

	/// <summary>Brings the clouds in over the screen.</summary>
	public static void PlayFadeIn()
	{
		if( null != s_Instance )
		{
			s_Instance.StartFade( eState.FADE_IN );
		}
	}

	/// <summary>Takes the clouds away.</summary>
	public static void PlayFadeOut()
	{
		if( null != s_Instance )
		{
			s_Instance.StartFade( eState.FADE_OUT );
		}
	}

	/// <summary>Covers the screen with the clouds at once.</summary>
	public static void SetFadeIn()
	{
		if( null != s_Instance )
		{
			s_Instance.m_State = eState.FADE_IN_END;
			s_Instance.SetAlpha( 1f );
		}
	}

	public static eState GetFadeState()
	{
		return ( null != s_Instance ) ? s_Instance.m_State : eState.NONE;
	}

	/// <summary>True when no fade is running.</summary>
	public static bool IsFadeEnd()
	{
		eState state = GetFadeState();
		return state != eState.FADE_IN && state != eState.FADE_OUT;
	}
}
