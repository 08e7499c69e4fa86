using UnityEngine;

/// <summary>
/// The tutorial's message window. OpenMessage shows a text by key (OpenMessage_Direct a ready
/// text); it stays until the player answers it: its OK button, or, for the messages that guide an
/// action, doing that action (ClickOK).
/// </summary>
public class TutorialDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_Window = null;
	[SerializeField]
	private UILabel m_Message = null;

	private bool mb_Opened = false;

	void Awake()
	{
		if( m_Window == null )
		{
			m_Window = gameObject;
		}
		if( m_Message == null )
		{
			m_Message = GetComponentInChildren<UILabel>();
		}
		if( !mb_Opened )
		{
			m_Window.SetActive( false );
		}
	}

	void OnDestroy()
	{
		m_Window = null;
		m_Message = null;
	}

	/// <summary>Shows the text of a key.</summary>
	public void OpenMessage( string msgKey )
	{
		OpenMessage_Direct( GameText.Get( msgKey ) );
	}

	/// <summary>Shows a text as it is.</summary>
	public void OpenMessage_Direct( string message )
	{
		if( m_Message != null )
		{
			m_Message.text = message;
		}
		m_Window.SetActive( true );
		mb_Opened = true;
	}

	/// <summary>Answers the message (sent by the OK button, or by the guided action); closes it.</summary>
	public void ClickOK()
	{
		if( !mb_Opened )
		{
			return;
		}
		mb_Opened = false;
		m_Window.SetActive( false );
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
	}

	/// <summary>True once the message has been answered (or none was opened).</summary>
	public bool IsClosed()
	{
		return !mb_Opened;
	}
}
