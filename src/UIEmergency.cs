using UnityEngine;

/// <summary>
/// The emergency (field crash) raid notice: a banner animation (Play) and, after it, a looping
/// label along the bottom of the screen that can be opened, closed with its closing animation,
/// stopped at once, or just shown and hidden while it keeps running.
/// </summary>
public class UIEmergency : QuestUISimple
{
	private const string LABEL_OPEN_ANIMATION = "emergency_label_open";
	private const string LABEL_CLOSE_ANIMATION = "emergency_label_close";

	/// <summary>The looping label.</summary>
	[SerializeField]
	private GameObject m_UnderLabel = null;
	[SerializeField]
	private Animation m_UnderLabelAnim = null;

	private bool mb_LabelOpen = false;
	private bool mb_LabelClosing = false;

	protected override void Awake()
	{
		base.Awake();
		if( m_UnderLabel != null )
		{
			if( m_UnderLabelAnim == null )
			{
				m_UnderLabelAnim = m_UnderLabel.GetComponent<Animation>();
			}
			m_UnderLabel.SetActive( false );
		}
	}

	protected override void OnDestroy()
	{
		m_UnderLabel = null;
		m_UnderLabelAnim = null;
		base.OnDestroy();
	}

	/// <summary>Opens the looping label.</summary>
	public void OpenUnderLabelUI()
	{
		gameObject.SetActive( true );
		mb_LabelOpen = true;
		mb_LabelClosing = false;
		if( m_UnderLabel != null )
		{
			m_UnderLabel.SetActive( true );
			PlayLabel( LABEL_OPEN_ANIMATION );
		}
	}

	/// <summary>Closes the label with its closing animation.</summary>
	public void CloseUnderLabelUI()
	{
		if( !mb_LabelOpen )
		{
			return;
		}
		mb_LabelOpen = false;
		mb_LabelClosing = PlayLabel( LABEL_CLOSE_ANIMATION );
		if( !mb_LabelClosing && m_UnderLabel != null )
		{
			m_UnderLabel.SetActive( false );
		}
	}

	/// <summary>Takes the label down at once.</summary>
	public void StopUnderLabelUI()
	{
		mb_LabelOpen = false;
		mb_LabelClosing = false;
		if( m_UnderLabelAnim != null )
		{
			m_UnderLabelAnim.Stop();
		}
		if( m_UnderLabel != null )
		{
			m_UnderLabel.SetActive( false );
		}
	}

	/// <summary>Shows the open label again (it was only hidden).</summary>
	public void ShowLabelUI()
	{
		if( mb_LabelOpen && m_UnderLabel != null )
		{
			m_UnderLabel.SetActive( true );
		}
	}

	/// <summary>Hides the label without closing it.</summary>
	public void HideLabelUI()
	{
		if( m_UnderLabel != null )
		{
			m_UnderLabel.SetActive( false );
		}
	}

	private bool PlayLabel( string clipName )
	{
		if( m_UnderLabelAnim == null || m_UnderLabelAnim.GetClip( clipName ) == null )
		{
			return false;
		}
		return m_UnderLabelAnim.Play( clipName );
	}

	void LateUpdate()
	{
		if( mb_LabelClosing && ( m_UnderLabelAnim == null || !m_UnderLabelAnim.isPlaying ) )
		{
			mb_LabelClosing = false;
			if( m_UnderLabel != null )
			{
				m_UnderLabel.SetActive( false );
			}
		}
	}
}
