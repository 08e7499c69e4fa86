using UnityEngine;

/// <summary>
/// One member plate of UIMultiplayRoomMemberStatus: the member's name in the player colour, a
/// status icon, a stamp balloon, and a straight slide to a target position.
/// </summary>
public class UIRoomMemberPanel : MonoBehaviour
{
	private const float		BALLOON_DISPLAY_TIME	= 2.0f;				// スタンプ表示時間(秒)
	private const string	ANIM_BALLOON_IN			= "mlt_balloon_in";

	/// <summary>
	/// Indexed by UIRoomMember.eStatus.
	/// </summary>
	private static readonly string[] STATUS_SPRITE = new string[]
	{
		"mlt_status_move",			// MOVE
		"mlt_status_battle",		// BATTLE
		"mlt_status_boss",			// BOSS_BATTLE
	};

	[SerializeField]
	private UILabel		m_NameLabel		= null;
	[SerializeField]
	private UISprite	m_StatusSprite	= null;
	[SerializeField]
	private GameObject	m_Balloon		= null;
	[SerializeField]
	private UISprite	m_StampSprite	= null;
	[SerializeField]
	private Animation	m_BalloonAnim	= null;

	private string		m_UserName		= string.Empty;

	private bool		m_IsMoving		= false;
	private Vector3		m_MoveFrom;
	private Vector3		m_MoveTo;
	private float		m_MoveTime		= 0f;
	private float		m_MoveTimer		= 0f;

	private float		m_BalloonTimer	= 0f;

	private void OnDestroy()
	{
		m_NameLabel		= null;
		m_StatusSprite	= null;
		m_Balloon		= null;
		m_StampSprite	= null;
		m_BalloonAnim	= null;
	}

	/// <summary>
	/// Shows the plate for a member; a plate taken back from the pool is shown again here.
	/// </summary>
	public void Setup( MultiPlayerData player, UIRoomMember.eStatus status )
	{
		gameObject.SetActive( true );

		m_UserName = ( player == null || player.userName == null ) ? string.Empty : player.userName;
		if( m_NameLabel != null )
		{
			m_NameLabel.text = m_UserName;
			if( player != null )
			{
				m_NameLabel.color = player.GetPlayerColor();
			}
		}
		ChangeStatus( status );
		HideBalloon();
	}

	public void ChangeStatus( UIRoomMember.eStatus status )
	{
		int index = (int)status;
		if( m_StatusSprite == null || index < 0 || index >= STATUS_SPRITE.Length )
		{
			return;
		}
		m_StatusSprite.spriteName = STATUS_SPRITE[index];
	}

	public string GetUserName()
	{
		return m_UserName;
	}

	/// <summary>
	/// Stops any slide and balloon and hides the plate until the next Setup.
	/// </summary>
	public void Hide()
	{
		m_IsMoving = false;
		HideBalloon();
		gameObject.SetActive( false );
	}

	public bool IsMoving()
	{
		return m_IsMoving;
	}

	/// <summary>
	/// Places the plate at once, ending any slide.
	/// </summary>
	public void SetPosition( Vector3 localPosition )
	{
		m_IsMoving = false;
		transform.localPosition = localPosition;
	}

	/// <summary>
	/// Slides from where the plate is to target in time seconds; no time places it at once.
	/// </summary>
	public void PlayMove( Vector3 target, float time )
	{
		if( time <= 0f )
		{
			SetPosition( target );
			return;
		}
		m_MoveFrom	= transform.localPosition;
		m_MoveTo	= target;
		m_MoveTime	= time;
		m_MoveTimer	= 0f;
		m_IsMoving	= true;
	}

	/// <summary>
	/// Shows the stamp in the balloon for BALLOON_DISPLAY_TIME; a new stamp replaces the one shown.
	/// </summary>
	public void PlayBalloonInAnim( int stampId )
	{
		if( m_Balloon == null )
		{
			return;
		}
		m_Balloon.SetActive( true );
		if( m_StampSprite != null )
		{
			m_StampSprite.spriteName = QuestChatManager.MakeStampSpriteName( stampId );
		}
		if( m_BalloonAnim != null )
		{
			m_BalloonAnim.Rewind();
			m_BalloonAnim.Play( ANIM_BALLOON_IN );
		}
		m_BalloonTimer = BALLOON_DISPLAY_TIME;
	}

	private void HideBalloon()
	{
		m_BalloonTimer = 0f;
		if( m_Balloon != null )
		{
			m_Balloon.SetActive( false );
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		if( m_IsMoving )
		{
			m_MoveTimer += deltaTime;
			if( m_MoveTimer >= m_MoveTime )
			{
				transform.localPosition	= m_MoveTo;
				m_IsMoving				= false;
			}
			else
			{
				transform.localPosition = Vector3.Lerp( m_MoveFrom, m_MoveTo, m_MoveTimer / m_MoveTime );
			}
		}

		if( m_BalloonTimer > 0f )
		{
			m_BalloonTimer -= deltaTime;
			if( m_BalloonTimer <= 0f )
			{
				HideBalloon();
			}
		}
	}
}
