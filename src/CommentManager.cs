using UnityEngine;

/// <summary>
/// Shows the comments spoken in battle (the last quest's enemy speaks one when its attack logic
/// changes) from the text keys named like Message_Name. A comment stays up until the party next
/// moves on the field.
/// </summary>
public class CommentManager : Singleton<CommentManager>
{
	public enum Message_Name : int
	{
		LAST_QUEST_MSG_1 = 0,
		LAST_QUEST_MSG_2,
		LAST_QUEST_MSG_3,
		LAST_QUEST_MSG_4,
		LAST_QUEST_MSG_5,
		LAST_QUEST_MSG_6,
		LAST_QUEST_MSG_7,
		LAST_QUEST_MSG_8,
	}

	[SerializeField]
	private GameObject	m_Root	= null;		// comment window
	[SerializeField]
	private UILabel		m_Label	= null;		// comment text

	private bool		m_IsShowing	= false;

	protected override void Awake()
	{
		base.Awake();
		SetShow( false );
	}

	public void PlayMessage( Message_Name name )
	{
		string text = GameText.Get( name.ToString() );
		if( m_Label != null ) {
			m_Label.text = text;
		}
		Debug.Log( "Comment : " + text );
		SetShow( true );
	}

	/// <summary>
	/// The party moved on the field: a comment still up is closed.
	/// </summary>
	public void Action_MovePhase()
	{
		if( m_IsShowing ) {
			SetShow( false );
		}
	}

	private void SetShow( bool show )
	{
		m_IsShowing = show;
		if( m_Root != null && m_Root.activeSelf != show ) {
			m_Root.SetActive( show );
		}
	}
}
