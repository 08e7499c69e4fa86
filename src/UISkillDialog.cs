using UnityEngine;

/// <summary>
/// The active skill window. Open shows it (panel selection waits meanwhile);
/// Close takes it down with its closing animation, and IsClose tells when it is fully shut.
/// </summary>
public class UISkillDialog : MonoBehaviour
{
	private const string OPEN_ANIMATION = "skill_open";
	private const string CLOSE_ANIMATION = "skill_close";

	private enum DIALOG_STATUS
	{
		CLOSE,
		OPEN,
		CLOSE_ANIMATION,
	}

	[SerializeField]
	private Animation m_Animation = null;

	private DIALOG_STATUS m_Status = DIALOG_STATUS.CLOSE;

	void Awake()
	{
		if( m_Animation == null )
		{
			m_Animation = GetComponent<Animation>();
		}
	}

	void OnDestroy()
	{
		m_Animation = null;
	}

	/// <summary>Opens the window.</summary>
	public void Open()
	{
		if( m_Status == DIALOG_STATUS.CLOSE )
		{
			Singleton<SelectPanelManager>.Instance.DisableSelect( SelectPanelManager.DisableBit.Default );
		}
		gameObject.SetActive( true );
		PlayClip( OPEN_ANIMATION );
		m_Status = DIALOG_STATUS.OPEN;
	}

	/// <summary>Closes the window; nothing happens when it is closed or closing.</summary>
	public void Close()
	{
		if( m_Status != DIALOG_STATUS.OPEN )
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		m_Status = PlayClip( CLOSE_ANIMATION ) ? DIALOG_STATUS.CLOSE_ANIMATION : DIALOG_STATUS.CLOSE;
		if( m_Status == DIALOG_STATUS.CLOSE )
		{
			Finish();
		}
	}

	/// <summary>True once the window is shut (not while its closing animation plays).</summary>
	public bool IsClose()
	{
		return m_Status == DIALOG_STATUS.CLOSE;
	}

	void Update()
	{
		if( m_Status == DIALOG_STATUS.CLOSE_ANIMATION && ( m_Animation == null || !m_Animation.isPlaying ) )
		{
			m_Status = DIALOG_STATUS.CLOSE;
			Finish();
		}
	}

	private void Finish()
	{
		Singleton<SelectPanelManager>.Instance.EnableSelect( SelectPanelManager.DisableBit.Default );
		gameObject.SetActive( false );
	}

	private bool PlayClip( string clipName )
	{
		if( m_Animation == null || m_Animation.GetClip( clipName ) == null )
		{
			return false;
		}
		return m_Animation.Play( clipName );
	}
}
