using UnityEngine;

/// <summary>
/// The road of a field panel and of a map cell. For a panel it is the list of steps the party walks
/// (set from the panel's way index); for a cell it is WayBit, the sides of the cell its road joins,
/// which also picks the road model (WayModelManager indexes its models by this value).
/// Cells are addressed as X (row, up is -1) and Y (column, right is +1).
/// </summary>
[System.Serializable]
public struct PanelWay
{
	/// <summary>
	/// One bit per side of a cell. A step is one of Right, Up or Down; a cell's road is the side it
	/// was entered from or'ed with the side it is left by, e.g. Left|Up for a turn.
	/// </summary>
	[System.Flags]
	public enum WayType
	{
		WayTypeNone		= 0,
		WayTypeRight	= 1 << 0,
		WayTypeUp		= 1 << 1,
		WayTypeDown		= 1 << 2,
		WayTypeLeft		= 1 << 3,
	}

	/// <summary>
	/// Steps of each panel shape, indexed by way index in the order of SelectPanel's panel sprites
	/// ("panel_two" ... "panel_four_d_02"): a panel named "two" covers two cells (one step),
	/// "three" three cells and "four" four cells; the _01 shapes turn up and the _02 shapes down.
	/// </summary>
	private static readonly WayType[][] WAY_TABLE = new WayType[][]
	{
		new WayType[] { WayType.WayTypeRight },													// panel_two
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeRight },							// panel_three_a
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeUp },								// panel_three_b_01
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeDown },							// panel_three_b_02
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeRight, WayType.WayTypeRight },		// panel_four_a
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeUp, WayType.WayTypeRight },		// panel_four_c_01
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeDown, WayType.WayTypeRight },		// panel_four_c_02
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeRight, WayType.WayTypeUp },		// panel_four_b_01
		new WayType[] { WayType.WayTypeUp, WayType.WayTypeRight, WayType.WayTypeRight },		// panel_four_d_01
		new WayType[] { WayType.WayTypeRight, WayType.WayTypeRight, WayType.WayTypeDown },		// panel_four_b_02
		new WayType[] { WayType.WayTypeDown, WayType.WayTypeRight, WayType.WayTypeRight },		// panel_four_d_02
	};

	/// <summary>The number of panel shapes; way indexes run from 0 to this less one.</summary>
	public static int WayIndexNum
	{
		get { return WAY_TABLE.Length; }
	}

	/// <summary>The sides of a cell its road joins (None while the cell has no road).</summary>
	public WayType WayBit;

	// 歩く順の移動方向(パネル用)
	private WayType[] m_Steps;

	/// <summary>Sets the steps of the panel shape at the way index (clamped to the table).</summary>
	public void SetWayIndex( int wayIndex )
	{
		m_Steps = WAY_TABLE[Mathf.Clamp( wayIndex, 0, WAY_TABLE.Length - 1 )];
	}

	/// <summary>The number of steps (0 for a cell's road).</summary>
	public int StepNum
	{
		get { return ( m_Steps != null ) ? m_Steps.Length : 0; }
	}

	public void Clear()
	{
		WayBit = WayType.WayTypeNone;
		m_Steps = null;
	}

	public void Copy( PanelWay way )
	{
		this = way;
	}

	/// <summary>True while no road is on the cell.</summary>
	public bool IsEmpty()
	{
		return WayBit == WayType.WayTypeNone;
	}

	/// <summary>Replaces the road with the given side (the side the cell is entered from).</summary>
	public void SetFirstWay( WayType way )
	{
		WayBit = way;
	}

	/// <summary>Adds a side to the road (the side the cell is left by).</summary>
	public void AddFirstWay( WayType way )
	{
		WayBit |= way;
	}

	/// <summary>The step taken from the index-th cell of the panel; None past the last step.</summary>
	public WayType GetNextWay( int index )
	{
		if( m_Steps == null || index < 0 || index >= m_Steps.Length )
		{
			return WayType.WayTypeNone;
		}
		return m_Steps[index];
	}

	/// <summary>The side by which the cell reached with the index-th step is entered.</summary>
	public WayType GetConnectWay( int index )
	{
		return GetOppositeWay( GetNextWay( index ) );
	}

	/// <summary>The other side of a step: right and left, up and down.</summary>
	public static WayType GetOppositeWay( WayType way )
	{
		switch( way )
		{
		case WayType.WayTypeRight:	return WayType.WayTypeLeft;
		case WayType.WayTypeLeft:	return WayType.WayTypeRight;
		case WayType.WayTypeUp:		return WayType.WayTypeDown;
		case WayType.WayTypeDown:	return WayType.WayTypeUp;
		}
		return WayType.WayTypeNone;
	}

	/// <summary>The cell offset of a step: up is X-1, down X+1, right Y+1.</summary>
	public static void GetStepOffset( WayType way, out int dx, out int dy )
	{
		dx = 0;
		dy = 0;
		switch( way )
		{
		case WayType.WayTypeRight:	dy = 1;		break;
		case WayType.WayTypeLeft:	dy = -1;	break;
		case WayType.WayTypeUp:		dx = -1;	break;
		case WayType.WayTypeDown:	dx = 1;		break;
		}
	}
}
