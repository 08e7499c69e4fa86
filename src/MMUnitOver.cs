/// <summary>
/// The check behind the unit-over screen: the player holds more units than the limit
/// (ComPlayerData.max_unit), so quests and gacha send them to sell or make room first.
/// </summary>
public static class MMUnitOver
{
	public static bool CheckUnitOver()
	{
		if( null == ClientData.m_PlayerUnits || null == ClientData.m_ComPlayerData )
		{
			return false;
		}
		return ClientData.m_PlayerUnits.Count > ClientData.m_ComPlayerData.max_unit;
	}
}
