using UnityEngine;
using Xunit;

/// <summary>The quest's enemy table, which comes with its level data, gives the map's enemy cells their enemies.</summary>
public class EnemyTableTests : EngineTest, System.IDisposable
{
	public void Dispose()
	{
		Resources.ClearRegistered();
		ClientData.m_SelectedQuest = null;
		ClientData.m_EnemyUnitMaster = null;
		ClientData.m_EnemyTableMaster = null;
		ClientData.m_EnemyTable = null;
		ClientData.m_EnemyArrange = null;
		ClientData.m_Enemies = null;
	}

	static MasterDataRTD.EnemyUnitMaster Enemy(int id) { return new MasterDataRTD.EnemyUnitMaster { id = id, name = "enemy " + id, model = "m" + id }; }

	[Fact]
	public void TheLevelDatasChosenEnemyTableArrangesTheMapsEnemyCells()
	{
		const int quest = 7431;
		ClientData.m_SelectedQuest = new MasterDataRTD.QuestMaster { id = quest, map = 1, flag_no = -1 };
		ClientData.m_LastGetEnemyInfo = null;
		ClientData.m_Enemies = null;
		ClientData.m_EnemyArrange = null;
		ClientData.m_EnemyUnitMaster = new[] { Enemy(2), Enemy(5) };
		// Column 1: enemy 2, column 2: enemy 5 (attribute 1 on both), column 3: boss line.
		Resources.Register("Level/CellMap_" + quest, new TextAsset("0,34,37,224\n"));
		// Table 7 places enemy 2, table 8 enemy 5; the level uses table 7.
		Resources.Register("LevelData/" + quest, new TextAsset("{ \"level_data_id\": " + quest + ", \"enemy_table_id\": 7, \"enemy_table_master\": ["
			+ " { \"id\": 8, \"enemies\": [ { \"enemy_id\": 5, \"lv_min\": 1, \"lv_max\": 1 } ], \"boss_list\": [] },"
			+ " { \"id\": 7, \"enemies\": [ { \"enemy_id\": 2, \"lv_min\": 3, \"lv_max\": 4 } ], \"boss_list\": [] } ],"
			+ " \"logic_group_data\": [], \"event_cutin_master\": [] }"));
		Make<LevelCellManager>("cells");
		Make<WayModelManager>("ways");
		Make<LevelPanelManager>("field");
		Engine.Step();

		MasterDataRTD.EnemyArrange placed = LevelCellManager.Instance.GetLevelCell(0, 1).Arrange;
		Assert.NotNull(placed);
		Assert.Equal(2, placed.enemy_id);
		Assert.Equal(4, placed.lv_max);
		Assert.Same(ClientData.GetEnemyData(2), placed.enemyData);
		Assert.Equal("m2", placed.enemyData.PrefabName);
		// Enemy 5 is only in the table the level does not use.
		Assert.Null(LevelCellManager.Instance.GetLevelCell(0, 2).Arrange);
	}
}
