using UnityEngine;

/// <summary>
/// The in-quest menu: its windows (the menu itself and what it opens) are shown one at a time.
/// IsCloseAll tells whether none is open; CloseDialog_ForMulti takes every one down at once (a
/// window's close button, and multiplay events that cannot wait for the player).
/// </summary>
public class BattleMenuManager : Singleton<BattleMenuManager>
{
	/// <summary>The menu's windows; the first is the menu itself.</summary>
	[SerializeField]
	private GameObject[] m_Windows = null;

	private int m_OpenIndex = -1;

	protected override void OnDestroy()
	{
		m_Windows = null;
		base.OnDestroy();
	}

	/// <summary>The quest screen's menu button: the menu.</summary>
	public void OnButtonMenu()
	{
		OpenWindow( 0 );
	}

	/// <summary>The menu's quest information button.</summary>
	public void OnButtonInformation()
	{
		OpenWindow( 1 );
	}

	/// <summary>Opens a window (0: the menu, 1: the quest information), closing the one open; selection waits meanwhile.</summary>
	private void OpenWindow( int index )
	{
		if( m_Windows == null || index < 0 || index >= m_Windows.Length )
		{
			return;
		}
		if( m_OpenIndex < 0 )
		{
			Singleton<SelectPanelManager>.Instance.DisableSelect( SelectPanelManager.DisableBit.System );
		}
		else
		{
			m_Windows[m_OpenIndex].SetActive( false );
		}
		m_OpenIndex = index;
		m_Windows[index].SetActive( true );
		// The quest information shows the quest's distance, name and challenges as they stand.
		UIQuestInformation info = m_Windows[index].GetComponent<UIQuestInformation>();
		if( info != null )
		{
			info.Init();
		}
	}

	/// <summary>True while no menu window is open.</summary>
	public bool IsCloseAll()
	{
		return m_OpenIndex < 0;
	}

	/// <summary>Closes whatever menu window is open.</summary>
	public void CloseDialog_ForMulti()
	{
		if( m_OpenIndex < 0 )
		{
			return;
		}
		if( m_Windows != null && m_OpenIndex < m_Windows.Length && m_Windows[m_OpenIndex] != null )
		{
			m_Windows[m_OpenIndex].SetActive( false );
		}
		m_OpenIndex = -1;
		Singleton<SelectPanelManager>.Instance.EnableSelect( SelectPanelManager.DisableBit.System );
	}
}
