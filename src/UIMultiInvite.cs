using UnityEngine;

/// <summary>
/// The invite panel of the multiplayer menus: it slides in and out with the menu, and its invite
/// button hands an invitation message to an SNS app (LINE). Until the game comes back from that
/// app, or it turns out no app opened, the panel is waiting for the SNS and the menus hold still.
/// </summary>
public class UIMultiInvite : MonoBehaviour
{
	private const string	ANIM_IN				= "mlt_invite_in";
	private const string	ANIM_OUT			= "mlt_invite_out";
	private const string	ANIM_OUT_LEFT		= "mlt_invite_out_left";
	private const string	INVITE_URL			= "line://msg/text/";
	private const float		SNS_WAIT_TIME		= 1.0f;		// この時間アプリが中断されなければSNSは開かなかったとみなす

	[SerializeField]
	private Animation	m_Animation		= null;

	private bool		m_IsDisplay		= false;
	private bool		m_WaitingSNS	= false;
	private float		m_SNSWaitTimer	= 0f;

	private void OnDestroy()
	{
		m_Animation = null;
	}

	public void PlayIn()
	{
		gameObject.SetActive( true );
		m_IsDisplay = true;
		PlayAnim( ANIM_IN, false );
	}

	public void PlayOut( bool immediately )
	{
		m_IsDisplay = false;
		PlayAnim( ANIM_OUT, immediately );
	}

	public void PlayOutLeft( bool immediately )
	{
		m_IsDisplay = false;
		PlayAnim( ANIM_OUT_LEFT, immediately );
	}

	/// <summary>
	/// Immediately, or without an Animation, the clip's last frame is shown at once.
	/// </summary>
	private void PlayAnim( string animName, bool immediately )
	{
		if( m_Animation == null )
		{
			return;
		}
		m_Animation.Play( animName );
		if( immediately )
		{
			AnimationState state = m_Animation[animName];
			if( state != null )
			{
				state.normalizedTime = 1f;
			}
			m_Animation.Sample();
			m_Animation.Stop();
		}
	}

	public bool IsPlaying()
	{
		return ( m_Animation != null && m_Animation.isPlaying );
	}

	public bool IsDisplay()
	{
		return m_IsDisplay;
	}

	public bool IsWaitingSNS()
	{
		return m_WaitingSNS;
	}

	/// <summary>
	/// 招待ボタン. Works only while the panel is shown and still.
	/// </summary>
	public void OnButtonInvite()
	{
		if( m_IsDisplay == false || IsPlaying() || m_WaitingSNS )
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

		string message = GameText.Get( "MULTI_INVITE_MESSAGE" );
		Application.OpenURL( INVITE_URL + System.Uri.EscapeDataString( message ) );
		m_WaitingSNS	= true;
		m_SNSWaitTimer	= SNS_WAIT_TIME;
	}

	private void OnApplicationPause( bool pause )
	{
		// The SNS app was opened: waiting ends when the game comes back.
		if( pause )
		{
			m_SNSWaitTimer = 0f;
		}
		else
		{
			m_WaitingSNS = false;
		}
	}

	private void Update()
	{
		if( m_WaitingSNS && m_SNSWaitTimer > 0f )
		{
			m_SNSWaitTimer -= Time.deltaTime;
			if( m_SNSWaitTimer <= 0f )
			{
				m_WaitingSNS = false;
			}
		}
	}
}
