using UnityEngine;

/// <summary>
/// The exp gained, shown in the UI. One counter is reused (UICounterFactory.ExpCreate): each Init
/// shows a new amount; on the map (E_TYPE.MAP) it is shown at once, elsewhere it counts up. With
/// fastLife it fades out sooner. Faded out, it hides itself until the next Init.
/// </summary>
public class UIExpCounter : UICounterBasic
{
	public enum E_TYPE
	{
		MAP = 0,	// フィールドでの獲得

		MAX
	}

	private const float FADE_TIME_FAST = 0.5f;

	private float m_FadeTimeDefault = 0.0f;
	private E_TYPE m_Type = E_TYPE.MAX;

	protected override void Awake()
	{
		m_FadeTimeDefault = m_FadeTime;
		base.Awake();
	}

	public void Init( int exp, bool fastLife, E_TYPE type )
	{
		m_Type = type;
		m_FadeTime = fastLife ? FADE_TIME_FAST : m_FadeTimeDefault;
		Init();
		if( m_Type == E_TYPE.MAP )
		{
			SetCount( exp );
		}
		else
		{
			AddCount( exp );
		}
	}

	protected override void Update()
	{
		base.Update();
		if( m_TempCount == m_CurCount && m_Color_Cur.a <= 0.0f )
		{
			gameObject.SetActive( false );
		}
	}
}
