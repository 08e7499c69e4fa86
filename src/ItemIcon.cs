using UnityEngine;

/// <summary>
/// An icon of a reward item. ItemKind numbers the kinds of reward as the present masters do
/// (present_type): quartz (crystal), money, energy, gacha coins and units.
/// </summary>
public class ItemIcon : MonoBehaviour
{
	public enum ItemKind
	{
		CRYSTAL		= 0,
		MONEY		= 1,
		ENERGY		= 2,
		GACHA_COIN	= 3,
		UNIT		= 4,
	}
}
