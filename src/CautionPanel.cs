using UnityEngine;

/// <summary>
/// The warning marker laid on a map cell that an enemy is about to strike. TurnOn shows it (blinking
/// when asked); TurnOff fades it out over the given seconds and then hides it, ready to go back to
/// MapGimmickManager's pool.
/// </summary>
public class CautionPanel : MonoBehaviour
{
	private const float BLINK_CYCLE = 0.5f;		// 点滅の周期(秒)

	private Renderer[] m_Renderers = null;
	private bool mb_On = false;
	private bool mb_Blink = false;
	private float m_FadeTime = 0.0f;
	private float m_FadeTimeMax = 0.0f;
	private float m_Timer = 0.0f;

	void Awake()
	{
		m_Renderers = GetComponentsInChildren<Renderer>( true );
	}

	void OnDestroy()
	{
		m_Renderers = null;
	}

	/// <summary>Shows the marker; with blink it flashes until turned off.</summary>
	public void TurnOn( bool blink )
	{
		gameObject.SetActive( true );
		mb_On = true;
		mb_Blink = blink;
		m_FadeTime = 0.0f;
		m_Timer = 0.0f;
		SetAlpha( 1.0f );
	}

	/// <summary>Fades the marker out over fadeTime seconds, then hides it.</summary>
	public void TurnOff( float fadeTime )
	{
		mb_On = false;
		mb_Blink = false;
		m_FadeTimeMax = fadeTime;
		m_FadeTime = fadeTime;
		if( fadeTime <= 0.0f )
		{
			gameObject.SetActive( false );
		}
	}

	void Update()
	{
		if( mb_On )
		{
			if( mb_Blink )
			{
				m_Timer += Time.deltaTime;
				SetAlpha( Mathf.Abs( Mathf.Cos( m_Timer * Mathf.PI / BLINK_CYCLE ) ) );
			}
			return;
		}
		if( m_FadeTime > 0.0f )
		{
			m_FadeTime -= Time.deltaTime;
			SetAlpha( Mathf.Clamp01( m_FadeTime / m_FadeTimeMax ) );
			if( m_FadeTime <= 0.0f )
			{
				gameObject.SetActive( false );
			}
		}
	}

	private void SetAlpha( float alpha )
	{
		if( m_Renderers == null )
		{
			return;
		}
		for( int i = 0; i < m_Renderers.Length; ++i )
		{
			Color color = m_Renderers[i].material.color;
			color.a = alpha;
			m_Renderers[i].material.color = color;
		}
	}
}
