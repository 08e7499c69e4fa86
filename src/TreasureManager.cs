using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places and removes the treasure chests on the map. A map's treasure id 1..3 gives that chest
/// kind; a higher id is a random chest and becomes one of those kinds when placed.
/// </summary>
public class TreasureManager : Singleton<TreasureManager>
{
	private const string TREASURE_PREFAB_PATH = "Prefab/Field/Treasure_";

	private List<Treasure> m_TreasureList = new List<Treasure>( 16 );

	protected override void OnDestroy()
	{
		m_TreasureList.Clear();
		base.OnDestroy();
	}

	/// <summary>Puts a chest of the map's treasure id on a cell.</summary>
	public Treasure AddTreasure( int treasureID, int cellx, int celly, Vector3 pos )
	{
		Treasure.TreasureType type = (Treasure.TreasureType)treasureID;
		if( treasureID <= (int)Treasure.TreasureType.NONE || treasureID >= (int)Treasure.TreasureType.MAX )
		{
			type = (Treasure.TreasureType)Random.Range( (int)Treasure.TreasureType.BRONZE, (int)Treasure.TreasureType.MAX );
		}

		GameObject obj = Instantiate( AssetLoader.Load( TREASURE_PREFAB_PATH + ( (int)type ).ToString( "00" ) ), pos, transform.rotation ) as GameObject;
		obj.transform.parent = transform;
		Treasure treasure = obj.GetComponent<Treasure>();
		if( treasure == null )
		{
			treasure = obj.AddComponent<Treasure>();
		}
		treasure.Init( type, cellx, celly );
		m_TreasureList.Add( treasure );
		return treasure;
	}

	/// <summary>Takes a chest off the map.</summary>
	public void RemoveTreasure( Treasure treasure )
	{
		if( treasure == null )
		{
			return;
		}
		m_TreasureList.Remove( treasure );
		Destroy( treasure.gameObject );
	}
}
