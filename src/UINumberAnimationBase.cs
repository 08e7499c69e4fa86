using UnityEngine;

/// <summary>
/// One digit (or unit sign) of a damage counter: StartAnimation makes it hop up and land back
/// after a delay, the digits of a number one after another. The hop is along world Y from the
/// base height given by SetBasePosition (or the height at the start when none was given).
/// </summary>
public class UINumberAnimationBase : MonoBehaviour
{
	private const float JUMP_TIME	= 0.2f;		// 跳ねる時間
	private const float JUMP_HEIGHT	= 0.02f;	// 跳ねる高さ (world units; the UI view is about one unit high)

	private Vector3	m_BasePosition;
	private bool	m_HasBase = false;
	private bool	m_IsPlaying = false;
	private float	m_Delay;
	private float	m_Time;

	public void SetBasePosition( Vector3 pos )
	{
		m_BasePosition = pos;
		m_HasBase = true;
	}

	public virtual void StartAnimation( float delay )
	{
		if( !m_HasBase )
		{
			SetBasePosition( transform.position );
		}
		m_Delay = delay;
		m_Time = 0f;
		m_IsPlaying = true;
		SetHeight( 0f );
	}

	void Update()
	{
		if( !m_IsPlaying )
		{
			return;
		}
		if( m_Delay > 0f )
		{
			m_Delay -= Time.deltaTime;
			return;
		}

		m_Time += Time.deltaTime;
		if( m_Time >= JUMP_TIME )
		{
			m_IsPlaying = false;
			SetHeight( 0f );
			return;
		}
		SetHeight( Mathf.Sin( Mathf.PI * m_Time / JUMP_TIME ) * JUMP_HEIGHT );
	}

	private void SetHeight( float height )
	{
		Vector3 pos = transform.position;
		pos.y = m_BasePosition.y + height;
		transform.position = pos;
	}
}
