/// <summary>
/// The unit the unit detail screen shows: the list screens set it before changing to UNIT_DETAIL.
/// </summary>
public static class MMUnitDetail
{
	private static MasterDataRTD.UnitData s_UnitData = null;

	public static void SetUnitData( MasterDataRTD.UnitData unit )
	{
		s_UnitData = unit;
	}
}
