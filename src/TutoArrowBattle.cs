using UnityEngine;

/// <summary>
/// The tutorial's pointer in battle and on the field: SetUp puts it on the target for a step (a
/// tap finger on panels, icons and the skill dialog, an arrow on the soul, life and turn displays,
/// a slide finger for linking panels), follows the target while it moves, plays the step's
/// animation and shows it.
/// </summary>
public class TutoArrowBattle : MonoBehaviour
{
	public enum E_EVENT_STEP
	{
		PANEL_FIRST = 0,	// パネルをタップ
		PANEL_SLIDE,		// パネルをなぞる
		UNIT_ICON,			// ユニットアイコン
		SKIL_DIALOG,		// スキルダイアログ
		TOTAL_SOUL,			// 魂の総数
		LIFE_BAR,			// ライフバー
		LAST_TURN,			// 敵の行動までのターン

		MAX
	}

	/// <summary>Where the pointer sits from its target, per step.</summary>
	private static readonly Vector3[] STEP_OFFSET = new Vector3[]
	{
		new Vector3( 0.0f, 0.1f, -0.01f ),
		new Vector3( 0.0f, 0.1f, -0.01f ),
		new Vector3( 0.0f, 0.1f, -0.01f ),
		new Vector3( 0.0f, 0.1f, -0.01f ),
		new Vector3( 0.0f, -0.1f, -0.01f ),
		new Vector3( 0.0f, -0.1f, -0.01f ),
		new Vector3( 0.0f, -0.1f, -0.01f ),
	};

	/// <summary>The animation clip played for each step; the slide step moves the finger.</summary>
	private static readonly string[] STEP_ANIMATION = new string[]
	{
		"tuto_tap",
		"tuto_slide",
		"tuto_tap",
		"tuto_tap",
		"tuto_arrow",
		"tuto_arrow",
		"tuto_arrow",
	};

	[SerializeField]
	private Animation m_Animation = null;

	private E_EVENT_STEP m_Step = E_EVENT_STEP.PANEL_FIRST;
	// 指している対象(パネルは整列で動くので追いかける)
	private Transform m_Target = null;

	void Awake()
	{
		if( m_Animation == null )
		{
			m_Animation = GetComponentInChildren<Animation>();
		}
	}

	void OnDestroy()
	{
		m_Animation = null;
		m_Target = null;
	}

	/// <summary>The pointer stays on its target while the target moves (panels slide into place).</summary>
	void LateUpdate()
	{
		if( m_Target != null )
		{
			transform.position = m_Target.position + STEP_OFFSET[(int)m_Step];
		}
	}

	/// <summary>Shows the pointer on the target for the step.</summary>
	public void SetUp( E_EVENT_STEP eventStep, Transform target )
	{
		m_Step = eventStep;
		m_Target = target;
		if( target != null )
		{
			transform.position = target.position + STEP_OFFSET[(int)eventStep];
		}
		SetActive( true );
		if( m_Animation != null && m_Animation.GetClip( STEP_ANIMATION[(int)eventStep] ) != null )
		{
			m_Animation.Play( STEP_ANIMATION[(int)eventStep] );
		}
	}

	/// <summary>What a shown pointer for the step is on (a lesson's finger on a unit icon or the skill dialog), or null.</summary>
	public static Transform PointedAt( E_EVENT_STEP step )
	{
		foreach( TutoArrowBattle pointer in FindObjectsOfType<TutoArrowBattle>() )
		{
			if( pointer.m_Step == step && pointer.m_Target != null )
			{
				return pointer.m_Target;
			}
		}
		return null;
	}

	public void SetActive( bool active )
	{
		if( !active && m_Animation != null )
		{
			m_Animation.Stop();
		}
		gameObject.SetActive( active );
	}
}
