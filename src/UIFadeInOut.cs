using UnityEngine;

/// <summary>
/// Full-screen fade: a widget covering the screen whose alpha moves over the given seconds in
/// Update. FadeIn clears the screen (alpha 1 to 0), FadeOut covers it (alpha 0 to 1). The cover
/// is this object's widget, or a black sprite made here when it has none.
/// </summary>
public class UIFadeInOut : MonoBehaviour
{
	private static readonly Vector3 COVER_SIZE = new Vector3( 4096f, 4096f, 1f );

	[SerializeField] private UIWidget	m_Cover = null;		// 画面を覆うウィジェット

	private float	m_From;
	private float	m_To;
	private float	m_Duration;
	private float	m_Time;
	private bool	m_IsFading;

	void Awake()
	{
		SetupCover();
	}

	void Update()
	{
		if( !m_IsFading )
		{
			return;
		}

		m_Time += Time.deltaTime;
		float rate = Mathf.Clamp01( m_Time / m_Duration );
		m_Cover.alpha = Mathf.Lerp( m_From, m_To, rate );
		if( rate >= 1f )
		{
			m_IsFading = false;
			// A cleared screen turns the cover off so it draws nothing.
			m_Cover.enabled = m_To > 0f;
		}
	}

	/// <summary>フェードイン: from covered to clear in time seconds (0 or less: at once).</summary>
	public void FadeIn( float time )
	{
		StartFade( 1f, 0f, time );
	}

	/// <summary>フェードアウト: from clear to covered in time seconds (0 or less: at once).</summary>
	public void FadeOut( float time )
	{
		StartFade( 0f, 1f, time );
	}

	private void StartFade( float from, float to, float time )
	{
		SetupCover();
		m_From = from;
		m_To = to;
		m_Time = 0f;
		m_Cover.enabled = true;
		if( time <= 0f )
		{
			m_Cover.alpha = to;
			m_IsFading = false;
			m_Cover.enabled = to > 0f;
			return;
		}
		m_Duration = time;
		m_Cover.alpha = from;
		m_IsFading = true;
	}

	private void SetupCover()
	{
		if( m_Cover != null )
		{
			return;
		}
		m_Cover = GetComponent<UIWidget>();
		if( m_Cover == null )
		{
			m_Cover = gameObject.AddComponent<UISprite>();
			m_Cover.color = new Color( 0f, 0f, 0f, 0f );
			transform.localScale = COVER_SIZE;
			m_Cover.enabled = false;
		}
	}
}
