using UnityEngine;

/// <summary>
/// The unit list shared by the unit screens: a scrolling list, or a paged one (page number and
/// back/next buttons) for long lists, each a draggable panel with a grid and a template button per
/// kind of entry. A screen picks the kind (UseOriginalButton) and the list (UsePagingList), then
/// fills the active grid from the active template, which itself is the first entry. Parts not set
/// in the scene are made in Awake (a unit button is a UnitPanel).
/// </summary>
public class MMUnitList : MonoBehaviour
{
	public enum USE_ORIGINAL_BUTTON
	{
		ORIGINAL_BUTTON_UNIT,
	}

	public GameObject m_ScrollRoot = null;
	public UIDraggablePanel m_ScrollPanel = null;
	public UIGrid m_ScrollGrid = null;
	/// <summary>Template buttons of the scrolling list, in the order of USE_ORIGINAL_BUTTON.</summary>
	public Transform[] m_ScrollButtons = null;

	public GameObject m_PagingRoot = null;
	public UIDraggablePanel m_PagingPanel = null;
	public UIGrid m_PagingGrid = null;
	/// <summary>Template buttons of the paged list, in the order of USE_ORIGINAL_BUTTON.</summary>
	public Transform[] m_PagingButtons = null;
	public UILabel m_PageLabel = null;
	public GameObject m_BackPageButton = null;
	public GameObject m_NextPageButton = null;

	private USE_ORIGINAL_BUTTON m_ButtonKind = USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT;
	private bool m_UsePaging = false;

	void Awake()
	{
		if( null == m_ScrollRoot )
		{
			m_ScrollRoot = MakeListRoot( "ScrollList", out m_ScrollPanel, out m_ScrollGrid, out m_ScrollButtons );
		}
		if( null == m_PagingRoot )
		{
			m_PagingRoot = MakeListRoot( "PagingList", out m_PagingPanel, out m_PagingGrid, out m_PagingButtons );
		}
		if( null == m_BackPageButton )
		{
			m_BackPageButton = MakeButton( "BackPage", m_PagingRoot.transform );
		}
		if( null == m_NextPageButton )
		{
			m_NextPageButton = MakeButton( "NextPage", m_PagingRoot.transform );
		}
		if( null == m_PageLabel )
		{
			GameObject label = new GameObject( "PageLabel" );
			label.transform.parent = m_PagingRoot.transform;
			m_PageLabel = label.AddComponent<UILabel>();
		}
		ShowActive();
	}

	private GameObject MakeListRoot( string rootName, out UIDraggablePanel panel, out UIGrid grid, out Transform[] buttons )
	{
		GameObject root = new GameObject( rootName );
		root.transform.parent = transform;
		panel = root.AddComponent<UIDraggablePanel>();
		GameObject gridObj = new GameObject( "Grid" );
		gridObj.transform.parent = root.transform;
		grid = gridObj.AddComponent<UIGrid>();
		// The template button is the unit panel itself: the screens tell the template from its
		// copies by the panel's own transform.
		GameObject unit = new GameObject( "UnitButton" );
		unit.transform.parent = gridObj.transform;
		unit.AddComponent<UnitPanel>();
		unit.AddComponent<BoxCollider>();
		buttons = new Transform[] { unit.transform };
		return root;
	}

	private static GameObject MakeButton( string buttonName, Transform parent )
	{
		GameObject go = new GameObject( buttonName );
		go.transform.parent = parent;
		go.AddComponent<BoxCollider>();
		go.AddComponent<UIButtonMessage>();
		return go;
	}

	/// <summary>Which kind of template the list is filled from.</summary>
	public void UseOriginalButton( USE_ORIGINAL_BUTTON kind )
	{
		m_ButtonKind = kind;
		ShowActive();
	}

	/// <summary>The paged list (true) or the scrolling one.</summary>
	public void UsePagingList( bool usePaging )
	{
		m_UsePaging = usePaging;
		ShowActive();
	}

	public bool GetUsePaging()
	{
		return m_UsePaging;
	}

	public UIDraggablePanel GetActiveDraggablePanel()
	{
		return m_UsePaging ? m_PagingPanel : m_ScrollPanel;
	}

	public UIGrid GetActiveGrid()
	{
		return m_UsePaging ? m_PagingGrid : m_ScrollGrid;
	}

	public Transform GetActiveOriginalButton()
	{
		Transform[] buttons = m_UsePaging ? m_PagingButtons : m_ScrollButtons;
		int index = (int)m_ButtonKind;
		return ( null != buttons && index < buttons.Length ) ? buttons[ index ] : null;
	}

	/// <summary>True while the active list still slides (after a drag or a page change).</summary>
	public bool NowAnimation()
	{
		UIDraggablePanel panel = GetActiveDraggablePanel();
		return null != panel && panel.currentMomentum.sqrMagnitude > 0.0001f;
	}

	/// <summary>Lays the active grid out again and puts the list back at its start.</summary>
	public void SetDraggablePanelPosAndRange()
	{
		UIGrid grid = GetActiveGrid();
		if( null != grid )
		{
			grid.Reposition();
		}
		UIDraggablePanel panel = GetActiveDraggablePanel();
		if( null != panel )
		{
			panel.ResetMomentum();
			panel.ResetPosition();
		}
	}

	/// <summary>Shows "page/pages" on the paged list.</summary>
	public void SetPageNumber( int page, int pageMax )
	{
		if( null != m_PageLabel )
		{
			m_PageLabel.text = page + "/" + pageMax;
		}
	}

	/// <summary>
	/// The page buttons send backFunc / nextFunc to target; enable lets them be pressed. A null
	/// target leaves them without a receiver.
	/// </summary>
	public void SetPagingCallback( GameObject target, string backFunc, string nextFunc, bool enable )
	{
		SetButtonMessage( m_BackPageButton, target, backFunc, enable );
		SetButtonMessage( m_NextPageButton, target, nextFunc, enable );
	}

	private static void SetButtonMessage( GameObject button, GameObject target, string func, bool enable )
	{
		if( null == button )
		{
			return;
		}
		UIButtonMessage message = button.GetComponent<UIButtonMessage>();
		if( null == message )
		{
			message = button.AddComponent<UIButtonMessage>();
		}
		message.target = target;
		message.functionName = func;
		Collider col = button.GetComponent<Collider>();
		if( null != col )
		{
			col.enabled = enable && null != target;
		}
	}

	/// <summary>Only the active list and, in it, only the chosen kind's template are shown.</summary>
	private void ShowActive()
	{
		if( null != m_ScrollRoot )
		{
			m_ScrollRoot.SetActive( !m_UsePaging );
		}
		if( null != m_PagingRoot )
		{
			m_PagingRoot.SetActive( m_UsePaging );
		}
		ShowKind( m_ScrollButtons );
		ShowKind( m_PagingButtons );
	}

	private void ShowKind( Transform[] buttons )
	{
		if( null == buttons )
		{
			return;
		}
		for( int i = 0; i < buttons.Length; i++ )
		{
			if( null != buttons[i] )
			{
				buttons[i].gameObject.SetActive( i == (int)m_ButtonKind );
			}
		}
	}
}
