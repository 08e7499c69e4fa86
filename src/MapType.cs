/// <summary>
/// Map kinds as the level panels test them, in LevelResources' map table terms. An invasion map is
/// the storm map, whose panels are drawn without the lit normals of the other maps.
/// </summary>
public static class MapType
{
	public const LevelResources.MapTable.E_MAP_TYPE MapType_Invasion = LevelResources.MapTable.E_MAP_TYPE.STORM;
}
