using UnityEngine;

/// <summary>A treasure chest standing on a map cell: its kind and its cell.</summary>
public class Treasure : MonoBehaviour
{
	/// <summary>Chest kinds. A map's treasure id names one of these; higher ids are random chests.</summary>
	public enum TreasureType
	{
		NONE	= 0,
		BRONZE	= 1,
		SILVER	= 2,
		GOLD	= 3,

		MAX
	}

	public TreasureType type = TreasureType.NONE;
	public int CellIndexX;
	public int CellIndexY;

	public void Init( TreasureType treasureType, int cellx, int celly )
	{
		type = treasureType;
		CellIndexX = cellx;
		CellIndexY = celly;
	}
}
