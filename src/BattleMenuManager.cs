using UnityEngine;

/// <summary>
/// The in-quest menu: its windows (the menu itself and what it opens) are shown one at a time.
/// IsCloseAll tells whether none is open; CloseDialog_ForMulti takes every one down at once, for
/// multiplay events that cannot wait for the player.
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
