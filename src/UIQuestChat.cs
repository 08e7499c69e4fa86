using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stamp chat of a multiplayer quest: a chat button that opens and closes a window holding one
/// UIChatStamp per stamp of QuestChatManager. In single play it is set up disabled and stays shut.
/// </summary>
public class UIQuestChat : MonoBehaviour
{
	private const string	ANIM_OPEN	= "mlt_chat_in";
	private const string	ANIM_CLOSE	= "mlt_chat_out";

	[SerializeField]
	private GameObject		m_Window		= null;		// スタンプウィンドウ
	[SerializeField]
	private Animation		m_WindowAnim	= null;
	[SerializeField]
	private UIGrid			m_StampGrid		= null;
	[SerializeField]
	private UIChatStamp		m_StampBase		= null;		// 複製元のスタンプ

	private List<UIChatStamp>	m_Stamps	= null;
	private bool			m_IsEnable		= false;
	private bool			m_IsOpen		= false;
	private bool			m_IsClosing		= false;

	private void OnDestroy()
	{
		if( m_Stamps != null )
		{
			m_Stamps.Clear();
			m_Stamps = null;
		}
		m_Window		= null;
		m_WindowAnim	= null;
		m_StampGrid		= null;
		m_StampBase		= null;
	}

	/// <summary>
	/// Makes the stamps once when enabled, and starts shut either way.
	/// </summary>
	public void Setup( bool isEnable )
	{
		m_IsEnable = isEnable;
		if( isEnable )
		{
			CreateStamps();
		}
		Close( true );
	}

	/// <summary>
	/// チャットボタン: opens the window, or closes it when open.
	/// </summary>
	public void OnButtonChat()
	{
		if( m_IsEnable == false )
		{
			return;
		}
		if( m_IsOpen )
		{
			Close( false );
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		m_IsOpen	= true;
		m_IsClosing	= false;
		if( m_Window != null )
		{
			m_Window.SetActive( true );
		}
		if( m_WindowAnim != null )
		{
			m_WindowAnim.Play( ANIM_OPEN );
		}
	}

	/// <summary>
	/// Without immediately the window plays its closing animation first and counts as closed once
	/// that ends.
	/// </summary>
	public void Close( bool immediately )
	{
		m_IsOpen = false;
		if( immediately || m_WindowAnim == null || m_Window == null || m_Window.activeSelf == false )
		{
			if( m_WindowAnim != null )
			{
				m_WindowAnim.Stop();
			}
			if( m_Window != null )
			{
				m_Window.SetActive( false );
			}
			m_IsClosing = false;
			return;
		}
		m_WindowAnim.Play( ANIM_CLOSE );
		m_IsClosing = true;
	}

	public bool IsClose()
	{
		return ( m_IsOpen == false && m_IsClosing == false );
	}

	private void Update()
	{
		if( m_IsClosing && ( m_WindowAnim == null || m_WindowAnim.isPlaying == false ) )
		{
			if( m_Window != null )
			{
				m_Window.SetActive( false );
			}
			m_IsClosing = false;
		}
	}

	/// <summary>
	/// One copy of the base stamp per stamp id, laid out by the grid; the base itself is hidden.
	/// </summary>
	private void CreateStamps()
	{
		if( m_Stamps != null || m_StampBase == null )
		{
			return;
		}
		QuestChatManager chatManager = Singleton<QuestChatManager>.Instance;
		int stampMax = chatManager.GetChatItemMax();
		m_Stamps = new List<UIChatStamp>( stampMax );

		Transform parent = ( m_StampGrid != null ) ? m_StampGrid.transform : m_StampBase.transform.parent;
		for( int id = 1; id <= stampMax; id++ )
		{
			QuestChatManager.ChatItemMaster item = chatManager.GetChatItemMaster( id );
			if( item == null )
			{
				continue;
			}
			UIChatStamp stamp = Object.Instantiate<UIChatStamp>( m_StampBase, parent );
			stamp.gameObject.SetActive( true );
			stamp.Setup( item.itemId, Vector3.one );
			m_Stamps.Add( stamp );
		}
		m_StampBase.gameObject.SetActive( false );

		if( m_StampGrid != null )
		{
			m_StampGrid.Reposition();
		}
	}
}
