using UnityEngine;

/// <summary>
/// The information window shown over the login screen: Init fills its title and text (an empty
/// string keeps what the window already shows) and opens it, SetY lines it up with the screen,
/// and its close button (OnClose) closes it; callers poll GetState for Close.
/// </summary>
public class TitleInfo : MonoBehaviour
{
	public enum E_STATE
	{
		Close,		// 閉じている
		Open,		// 表示中
	}

	[SerializeField] private UILabel	m_Title = null;		// 見出し
	[SerializeField] private UILabel	m_Text = null;		// 本文

	private E_STATE	m_State = E_STATE.Close;

	public void Init( string title, string text )
	{
		if( m_Title != null && !string.IsNullOrEmpty( title ) )
		{
			m_Title.text = title;
		}
		if( m_Text != null && !string.IsNullOrEmpty( text ) )
		{
			m_Text.text = text;
		}
		gameObject.SetActive( true );
		m_State = E_STATE.Open;
	}

	public E_STATE GetState()
	{
		return m_State;
	}

	/// <summary>Moves the window to this local height.</summary>
	public void SetY( float y )
	{
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
	}

	/// <summary>閉じるボタン (sent by the button's UIButtonMessage).</summary>
	public void OnClose()
	{
		if( m_State != E_STATE.Open )
		{
			return;
		}
		m_State = E_STATE.Close;
		gameObject.SetActive( false );
	}
}
