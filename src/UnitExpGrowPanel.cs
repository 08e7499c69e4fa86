using UnityEngine;

/// <summary>
/// One unit's row of the result screen's exp panel (ResultUnitExpPanel holds them); it holds nothing
/// the game reads.
/// </summary>
public class UnitExpGrowPanel : MonoBehaviour
{
}
