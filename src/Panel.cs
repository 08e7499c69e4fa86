/// <summary>
/// One field/battle panel: its road shape (way index and the steps it makes), the class of unit it
/// attacks with in battle, and the tutorial lock that keeps it unusable until a given turn.
/// </summary>
public class Panel
{
	/// <summary>Road shape, an index into PanelWay's shapes (the panel sprite).</summary>
	public int WayIndex;

	/// <summary>The steps of the road shape; set with SetWayIndex.</summary>
	public PanelWay Way;

	/// <summary>The unit class the panel stands for in battle.</summary>
	public GlobalDefines.PANEL_ACTION_CLASS CharacterClass;

	/// <summary>True while the panel cannot be used.</summary>
	public bool Lock;

	/// <summary>The tutorial turn from which the panel unlocks (0: never locked).</summary>
	public int LockCancelTurn;

	public Panel( int wayIndex, GlobalDefines.PANEL_ACTION_CLASS characterClass )
	{
		CharacterClass = characterClass;
		SetWayIndex( wayIndex );
	}

	/// <summary>Sets the road shape and the steps that go with it.</summary>
	public void SetWayIndex( int wayIndex )
	{
		WayIndex = wayIndex;
		Way.Clear();
		Way.SetWayIndex( wayIndex );
	}
}
