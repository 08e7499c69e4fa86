using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deals the panels of the select panel grid. Road shapes and unit classes are drawn from two
/// shuffled piles, each holding every shape (or class) once and refilled when empty, so every shape
/// and class comes up evenly and none repeats for long.
/// </summary>
public class PanelDeck
{
	private static PanelDeck s_Instance = null;

	public static PanelDeck Instance
	{
		get
		{
			if( s_Instance == null )
			{
				s_Instance = new PanelDeck();
			}
			return s_Instance;
		}
	}

	// 山札: 道の形とクラス
	private List<int> m_WayPile = new List<int>( 16 );
	private List<GlobalDefines.PANEL_ACTION_CLASS> m_ClassPile = new List<GlobalDefines.PANEL_ACTION_CLASS>( 8 );

	/// <summary>The classes dealt: every class but All ("no class").</summary>
	private static readonly GlobalDefines.PANEL_ACTION_CLASS[] CLASSES =
	{
		GlobalDefines.PANEL_ACTION_CLASS.Sword,
		GlobalDefines.PANEL_ACTION_CLASS.Lance,
		GlobalDefines.PANEL_ACTION_CLASS.Archer,
		GlobalDefines.PANEL_ACTION_CLASS.Magic,
		GlobalDefines.PANEL_ACTION_CLASS.Heal,
	};

	/// <summary>
	/// Deals the next panel, unlocked. In a tutorial quest not cleared yet, whose battles take a
	/// chain of every unlocked panel (SelectPanel), every panel is of the leader's class, so that
	/// chain costs no soul.
	/// </summary>
	public Panel PopPanel()
	{
		if( m_WayPile.Count == 0 )
		{
			for( int i = 0; i < PanelWay.WayIndexNum; ++i )
			{
				m_WayPile.Add( i );
			}
			Shuffle( m_WayPile );
		}
		if( m_ClassPile.Count == 0 )
		{
			m_ClassPile.AddRange( CLASSES );
			Shuffle( m_ClassPile );
		}

		int last = m_WayPile.Count - 1;
		int wayIndex = m_WayPile[last];
		m_WayPile.RemoveAt( last );

		last = m_ClassPile.Count - 1;
		GlobalDefines.PANEL_ACTION_CLASS actClass = m_ClassPile[last];
		m_ClassPile.RemoveAt( last );
		if( ClientData.m_SelectedQuest != null && ClientData.IsTutorialQuest() && !ClientData.GetQuestClearFlag( ClientData.m_SelectedQuest.flag_no ) && Party.GetLeaderUnit() != null )
		{
			actClass = (GlobalDefines.PANEL_ACTION_CLASS)(int)Party.GetLeaderUnit().CharaData.ActClass;
		}

		return new Panel( wayIndex, actClass );
	}

	private static void Shuffle<T>( List<T> list )
	{
		for( int i = list.Count - 1; i > 0; --i )
		{
			int j = Random.Range( 0, i + 1 );
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
