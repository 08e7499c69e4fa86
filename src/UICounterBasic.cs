/*
 * Shows an integer as a row of digit sprites, with optional plus and minus symbols and an optional
 * rolling count; each sprite picks its digit through an offset. AddCount and SetCount change the
 * target m_CurCount, then go through UpdateSprite to redraw and restart the "get" animations and
 * particles, and reset the colour to full before it fades. UpdateCount lays out the value
 * currently drawn, m_TempCount. Update steps m_TempCount toward m_CurCount each frame, redrawing
 * as it goes, and fades the alpha once the first animation has stopped. Awake records the root
 * sprite's position as the layout pivot before Init hides everything.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICounterBasic : MonoBehaviour
{
	public enum E_PIVOT
	{
		CENTER,
		RIGHT,
		LEFT,
		MAX,
	};

	/// <summary>
	/// Sets where the digit row starts relative to m_PivotPos; MAX takes the same branch as RIGHT
	/// in UpdateCount.
	/// </summary>
	[SerializeField] protected E_PIVOT m_PivotType = E_PIVOT.CENTER;

	/// <summary>
	/// Target value; m_TempCount is the value currently drawn while it rolls toward this one.
	/// </summary>
	[SerializeField] protected int m_CurCount = 0;
	protected int m_PreCount = 0;
	protected int m_TempCount = 0;

	protected int m_CurFigure = 0;
	protected int m_PreFigure = 0;

	[SerializeField] protected UIAlignedSprite m_RootSprite = null;
	[SerializeField] protected List<UIAlignedSprite> m_ListSprite = null;

	[SerializeField] protected int m_NumberOffset = 0;
	[SerializeField] protected Color m_Color = Color.white;

	protected Color m_Color_Cur = Color.white;

	[SerializeField] protected UIAlignedSprite m_Symbole_Plus = null;
	[SerializeField] protected UIAlignedSprite m_Symbole_Minus = null;

	[SerializeField] protected float m_Margin = 5.0f;

	[SerializeField] protected Animation[] m_AnimGet = null;
	[SerializeField] protected ParticleSystem[] m_EffectGet = null;

	protected float m_FadeDelta = 0.0f;
	/// <summary>
	/// Units per second for the rolling count, set from the size of the last AddCount.
	/// </summary>
	protected int m_CountUp = 0;

	protected int m_CountTarget = 0;

	protected Vector3 m_PivotPos;

	/// <summary>
	/// When true, the number of drawn sprites follows the value's digit count, cloning the root
	/// sprite as needed; when false every listed sprite is drawn, so small values get leading
	/// zeros.
	/// </summary>
	[SerializeField] protected bool mb_Dynamic = true;
	[SerializeField] protected bool mb_ViewSymbole = true;

	[SerializeField] protected float m_FadeTime = 1.0f;
	[SerializeField] protected float m_CountTime = 0.3f;

	//출력제한의 한계
	[SerializeField] private int m_CountLimit = 999999;
	[SerializeField] protected GameObject[] m_BackGroundObjs = null;

	protected virtual void Awake()
	{
		if( null != m_RootSprite )
		{
			m_PivotPos = m_RootSprite.transform.localPosition;
		}
		else
		{
			m_PivotPos = Vector3.zero;
		}

		Init();
	}

	protected virtual void OnDestroy()
	{
		if( null != m_ListSprite )
		{
			m_ListSprite.Clear();
			m_ListSprite = null;
		}
	}

	public void Init()
	{
		m_CurCount = 0;
		m_PreCount = 0;

		m_CurFigure = 0;
		m_PreFigure = 0;

		SetShow( false );
		SetColor( m_Color );
	}

	protected virtual void Start()
	{
	}
	//카운터의 값을 추가하는 함수입니다.
	public void AddCount( int addValue )
	{
		// Spreads the change over m_CountTime seconds, e.g. adding 30 with m_CountTime 0.3 gives
		// 100 per second; the int cast truncates.
		m_CountUp = (int)(addValue / m_CountTime);

		// Starting the roll from the old value makes Update animate from it to the new total.
		m_TempCount = m_CurCount;
		m_CurCount += addValue;

		if( m_CurCount != m_PreCount )
		{
			UpdateSprite();

			m_Color_Cur = m_Color;

			// A zero fade time fades the full alpha over one second instead of dividing by zero.
			if( m_FadeTime == 0.0f )
			{
				m_FadeDelta = m_Color_Cur.a;
			}
			else
			{
				m_FadeDelta = m_Color_Cur.a / m_FadeTime;
			}

			SetColor( m_Color_Cur );
		}
	}
	//카운터의 값을 대체하는 함수입니다.
	public void SetCount( int setValue )
	{
		//해당 인자는 문제점을 알릴 필요가 없는 사항
		if( m_CountLimit < Mathf.Abs( setValue ) )
		{
			// Clamps to the limit but keeps the sign, e.g. -1234567 with limit 999999 becomes
			// -999999.
			int thresholdOfMaximum = m_CountLimit;
			if( setValue < 0 )
			{
				thresholdOfMaximum *= -1;
			}
			setValue = thresholdOfMaximum;
		}
		m_CurCount = setValue;
		// Setting both values equal means Update does no rolling and the new value appears at
		// once.
		m_TempCount = setValue;

		UpdateSprite();

		m_Color_Cur = m_Color;

		if( m_FadeTime == 0.0f )
		{
			m_FadeDelta = m_Color_Cur.a;
		}
		else
		{
			m_FadeDelta = m_Color_Cur.a / m_FadeTime;
		}

		SetColor( m_Color_Cur );
	}

	private void UpdateCount()
	{
		// Catches an Update step that passes the target in magnitude, e.g. 98 stepped by 3 toward
		// 100 would reach 101, so 100 is drawn instead.
		if( Mathf.Abs( m_TempCount ) > Mathf.Abs( m_CurCount ) )
		{
			m_TempCount = m_CurCount;
		}

		Vector3 lScale = m_RootSprite.transform.localScale;

		if( m_CountLimit < Mathf.Abs( m_TempCount ) )
		{
			int thresholdOfMaximum = m_CountLimit;
			if( m_TempCount < 0 )
			{
				thresholdOfMaximum *= -1;
			}
			m_TempCount = thresholdOfMaximum;
		}

		int tempNumber = Mathf.Abs( m_TempCount );

		float width = lScale.x;
		int figures = 0;

		if( true == mb_Dynamic )
		{
			// Counts decimal digits of the magnitude, e.g. 305 gives 3; zero gives 0, which is
			// then raised to 1 so "0" is drawn.
			while( 0 < tempNumber )
			{
				tempNumber /= 10;
				figures++;
			}

			if( 0 == figures )
			{
				figures = 1;
			}

			while( m_ListSprite.Count < figures )
			{
				// New digits are clones of the root sprite placed under the first list sprite's
				// parent, so the list must already hold at least one sprite.
				UIAlignedSprite lSprite = Instantiate( m_RootSprite ) as UIAlignedSprite;

				Transform lTrans = lSprite.transform;

				lTrans.parent = m_ListSprite[0].transform.parent;
				lTrans.localScale = lScale;

				m_ListSprite.Add( lSprite );
			}

			for( int i = 0; i < m_ListSprite.Count; ++i )
			{
				m_ListSprite[i].enabled = i < figures;
			}
		}
		else
		{
			figures = m_ListSprite.Count;

			for( int i = 0; i < m_ListSprite.Count; ++i )
			{
				m_ListSprite[i].enabled = true;
			}
		}

		m_CurFigure = figures;

		Vector2 offset = GlobalDefines.vec2Zero;
		
		Vector3 pos = m_PivotPos;

		switch( m_PivotType )
		{
		case E_PIVOT.LEFT:
			{
				// The start x is for the ones digit, which sits furthest right, e.g. LEFT with 3
				// digits and width 20 starts at 40, then each digit steps left by width plus
				// m_Margin.
				pos.x = ( m_CurFigure - 1 ) * width;
			}
			break;
		case E_PIVOT.CENTER:
			{
				// CENTER with 3 digits and width 20 starts the ones digit at 20.
				pos.x = ( m_CurFigure - 1 ) * 0.5f * width;
			}
			break;
		case E_PIVOT.MAX:
		case E_PIVOT.RIGHT:
		default:
			{
				pos.x = 0.0f;
			}
			break;
		}

		tempNumber = Mathf.Abs( m_TempCount );

		for( int i = 0; i < m_CurFigure; ++i )
		{
			m_ListSprite[i].transform.localPosition = pos;

			pos.x -= ( width + m_Margin );

			// Digits are taken ones first, so index 0 is the ones digit; the digit value shifts
			// the sprite's offset down from m_NumberOffset.
			offset.y = m_NumberOffset - tempNumber % 10;

			m_ListSprite[i].Offset = offset;
			m_ListSprite[i].color = m_Color;

			tempNumber /= 10;

			// After the highest digit, pos has already moved one slot left, so the sign lands just
			// left of the number while keeping its own z.
			if( ( m_CurFigure - 1 ) == i )
			{
				if( true == mb_ViewSymbole )
				{
					if( null != m_Symbole_Plus )
					{
						Vector3 lv3PlusDef = m_Symbole_Plus.transform.localPosition;
						pos.z = lv3PlusDef.z;

						m_Symbole_Plus.enabled = ( m_TempCount > 0 );
						m_Symbole_Plus.transform.localPosition = pos;
					}

					if( null != m_Symbole_Minus )
					{
						Vector3 lv3MinusDef = m_Symbole_Minus.transform.localPosition;
						pos.z = lv3MinusDef.z;
						m_Symbole_Minus.enabled = ( m_TempCount < 0 );

						m_Symbole_Minus.transform.localPosition = pos;
					}
				}
				else
				{
					if( null != m_Symbole_Plus )
					{
						m_Symbole_Plus.enabled = false;
					}

					if( null != m_Symbole_Minus )
					{
						m_Symbole_Minus.enabled = false;
					}
				}
			}
		}
	}

	protected virtual void UpdateSprite()
	{
		m_PreCount = m_CurCount;

		UpdateCount();

		// On each count change, every get animation restarts from the beginning, with its object
		// activated first, and so does every particle effect.
		for( int i = 0; i < m_AnimGet.Length; ++i )
		{
			Animation lAnim = m_AnimGet[i];

			GameObject gobjGetAnim = lAnim.gameObject;
			if( false == gobjGetAnim.activeSelf )
			{
				gobjGetAnim.SetActive( true );
			}

			lAnim.Stop();
			lAnim.Play();
		}

		for( int i = 0; i < m_EffectGet.Length; ++i )
		{
			m_EffectGet[i].Stop();
			m_EffectGet[i].Play();
		}
	}

	protected virtual void Update()
	{
		if( m_TempCount != m_CurCount )
		{
			// Steps by this frame's share of m_CountUp, but by at least one unit toward the target
			// so that low rates still finish.
			int step = (int)( m_CountUp * Time.deltaTime );
			if( 0 == step )
			{
				step = ( m_CurCount > m_TempCount ) ? 1 : -1;
			}
			m_TempCount += step;

			UpdateCount();
		}

		// Fades only after the first get animation has stopped, and stops once alpha reaches zero.
		if( false == m_AnimGet[0].isPlaying && m_Color_Cur.a > 0.0f )
		{
			m_Color_Cur.a -= m_FadeDelta * Time.deltaTime;

			SetColor( m_Color_Cur );
		}
	}

	//색상을 변경하는 함수
	public void SetColor( Color color )
	{
		for( int i = 0; i < m_ListSprite.Count; ++i )
		{
			m_ListSprite[i].color = color;
		}

		if( null != m_Symbole_Plus )
		{
			m_Symbole_Plus.color = color;
		}

		if( null != m_Symbole_Minus )
		{
			m_Symbole_Minus.color = color;
		}
	}

	//보여질 것인가?를 판단하는 함수입니다.
	private void SetShow( bool isShow )
	{
		for( int i = 0; i < m_ListSprite.Count; ++i )
		{
			m_ListSprite[i].enabled = isShow;
		}

		// Sign visibility follows the sign of m_TempCount, not the isShow argument.
		if( true == mb_ViewSymbole )
		{
			if( null != m_Symbole_Plus )
			{
				m_Symbole_Plus.enabled = ( m_TempCount > 0 );
			}

			if( null != m_Symbole_Minus )
			{
				m_Symbole_Minus.enabled = ( m_TempCount < 0 );
			}
		}
		else
		{
			if( null != m_Symbole_Plus )
			{
				m_Symbole_Plus.enabled = false;
			}

			if( null != m_Symbole_Minus )
			{
				m_Symbole_Minus.enabled = false;
			}
		}

		if( null != m_BackGroundObjs )
		{
			for( int i = 0; i < m_BackGroundObjs.Length; ++i )
			{
				m_BackGroundObjs[i].SetActive( isShow );
			}
		}
	}
}
