/// <summary>
/// Parameters of the events a quest cell (room) holds. ENEMY_TYPE names enemy kinds in the values
/// of EnemyData.ENEMY_TYPE, which Enemy.Type holds, so the two compare as ints.
/// </summary>
public static class RoomEventParameter
{
	public enum ENEMY_TYPE
	{
		BOSS	= (int)EnemyData.ENEMY_TYPE.LAST_BOSS,	// ボス
	}
}
