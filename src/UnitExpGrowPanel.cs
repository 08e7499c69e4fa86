using UnityEngine;

/// <summary>
/// One unit's row of the result screen's exp panel: the unit, the exp it got, its level and the
/// bar towards the next level; the result screen fills them.
/// </summary>
public class UnitExpGrowPanel : MonoBehaviour
{
	public UnitPanel m_UnitPanel = null;
	public UILabel m_ExpLabel = null;
	public UILabel m_LevelLabel = null;
	public UISlider m_ExpBar = null;
}
