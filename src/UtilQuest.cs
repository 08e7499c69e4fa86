using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quests open to the player, sorted into the map's tree: worlds hold fields, fields hold
/// areas, areas hold quests (by the masters' parent ids, each level in id order). An area counts
/// when it holds a quest, a field when it holds such an area, a world when it holds such a field.
/// QuestActiveCheckInitialize builds the lists; QuestActiveCheckUpdate builds them again at most
/// once every CHECK_INTERVAL seconds and says through m_QuestActiveListChanged whether the set of
/// open quests has changed, so the map screens can start over.
/// </summary>
public static class UtilQuest
{
	/// <summary>Seconds between two checks of the open quests.</summary>
	private const float CHECK_INTERVAL = 60f;

	public class WorldMasterParam
	{
		public MasterDataRTD.QuestWorldMaster master;
		public List<FieldMasterParam> childMaster = new List<FieldMasterParam>();
	}

	public class FieldMasterParam
	{
		public MasterDataRTD.QuestFieldMaster master;
		public List<AreaMasterParam> childMaster = new List<AreaMasterParam>();
	}

	public class AreaMasterParam
	{
		public MasterDataRTD.QuestAreaMaster master;
		public List<MasterDataRTD.QuestMaster> childMaster = new List<MasterDataRTD.QuestMaster>();
	}

	public static List<WorldMasterParam> m_ActiveWorldList = null;
	public static List<FieldMasterParam> m_ActiveFieldList = null;
	public static List<AreaMasterParam> m_ActiveAreaList = null;

	/// <summary>Set by QuestActiveCheckUpdate: whether the open quests differ from the last build.</summary>
	public static bool m_QuestActiveListChanged = false;

	private static float s_NextCheckTime = 0f;

	/// <summary>Builds the lists from the masters now.</summary>
	public static void QuestActiveCheckInitialize()
	{
		Build();
		m_QuestActiveListChanged = false;
		s_NextCheckTime = Time.realtimeSinceStartup + CHECK_INTERVAL;
	}

	/// <summary>
	/// False while the last check is still recent. Otherwise builds the lists again, sets
	/// m_QuestActiveListChanged and returns true.
	/// </summary>
	public static bool QuestActiveCheckUpdate()
	{
		if( null != m_ActiveAreaList && Time.realtimeSinceStartup < s_NextCheckTime )
		{
			return false;
		}
		s_NextCheckTime = Time.realtimeSinceStartup + CHECK_INTERVAL;

		List<int> before = GetQuestIds();
		Build();
		List<int> after = GetQuestIds();

		bool changed = ( before.Count != after.Count );
		for( int i = 0; !changed && i < before.Count; i++ )
		{
			changed = ( before[i] != after[i] );
		}
		m_QuestActiveListChanged = changed;
		return true;
	}

	public static WorldMasterParam GetWorldMasterParam( uint id )
	{
		if( null == m_ActiveWorldList )
		{
			Build();
		}
		for( int i = 0; i < m_ActiveWorldList.Count; i++ )
		{
			if( m_ActiveWorldList[i].master.id == id )
			{
				return m_ActiveWorldList[i];
			}
		}
		return null;
	}

	/// <summary>The open field of this id, or null (closed or unknown).</summary>
	public static FieldMasterParam GetFieldMasterParam( uint id )
	{
		if( null == m_ActiveFieldList )
		{
			Build();
		}
		for( int i = 0; i < m_ActiveFieldList.Count; i++ )
		{
			if( m_ActiveFieldList[i].master.id == id )
			{
				return m_ActiveFieldList[i];
			}
		}
		return null;
	}

	/// <summary>The open area of this id, or null (closed or unknown).</summary>
	public static AreaMasterParam GetAreaMasterParam( uint id )
	{
		if( null == m_ActiveAreaList )
		{
			Build();
		}
		for( int i = 0; i < m_ActiveAreaList.Count; i++ )
		{
			if( m_ActiveAreaList[i].master.id == id )
			{
				return m_ActiveAreaList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The time left before the quest closes, as shown on its area icon. The quest master gives a
	/// quest no closing time, so every quest stays open and the text is empty (nothing shown).
	/// </summary>
	public static string GetQuestRemainTimeText( int questId )
	{
		return string.Empty;
	}

	//------------------------------------------------------------

	private static void Build()
	{
		List<WorldMasterParam> worlds = new List<WorldMasterParam>();
		List<FieldMasterParam> fields = new List<FieldMasterParam>();
		List<AreaMasterParam> areas = new List<AreaMasterParam>();

		MasterDataRTD.QuestMaster[] quests = ClientData.m_QuestMaster;
		MasterDataRTD.QuestAreaMaster[] areaMasters = SortedById( ClientData.m_QuestAreaMaster );
		MasterDataRTD.QuestFieldMaster[] fieldMasters = ClientData.m_QuestFieldMaster;
		MasterDataRTD.QuestWorldMaster[] worldMasters = ClientData.m_QuestWorldMaster;

		for( int i = 0; null != areaMasters && i < areaMasters.Length; i++ )
		{
			AreaMasterParam area = new AreaMasterParam();
			area.master = areaMasters[i];
			for( int j = 0; null != quests && j < quests.Length; j++ )
			{
				if( null != quests[j] && quests[j].parent_area_id == area.master.id )
				{
					area.childMaster.Add( quests[j] );
				}
			}
			if( area.childMaster.Count > 0 )
			{
				area.childMaster.Sort( ( a, b ) => a.id.CompareTo( b.id ) );
				areas.Add( area );
			}
		}

		for( int i = 0; null != fieldMasters && i < fieldMasters.Length; i++ )
		{
			if( null == fieldMasters[i] )
			{
				continue;
			}
			FieldMasterParam field = new FieldMasterParam();
			field.master = fieldMasters[i];
			for( int j = 0; j < areas.Count; j++ )
			{
				if( areas[j].master.parent_field_id == field.master.id )
				{
					field.childMaster.Add( areas[j] );
				}
			}
			if( field.childMaster.Count > 0 )
			{
				fields.Add( field );
			}
		}
		fields.Sort( ( a, b ) => a.master.id.CompareTo( b.master.id ) );

		for( int i = 0; null != worldMasters && i < worldMasters.Length; i++ )
		{
			if( null == worldMasters[i] )
			{
				continue;
			}
			WorldMasterParam world = new WorldMasterParam();
			world.master = worldMasters[i];
			for( int j = 0; j < fields.Count; j++ )
			{
				if( fields[j].master.parent_world_id == world.master.id )
				{
					world.childMaster.Add( fields[j] );
				}
			}
			if( world.childMaster.Count > 0 )
			{
				worlds.Add( world );
			}
		}
		worlds.Sort( ( a, b ) => a.master.id.CompareTo( b.master.id ) );

		m_ActiveWorldList = worlds;
		m_ActiveFieldList = fields;
		m_ActiveAreaList = areas;
	}

	private static MasterDataRTD.QuestAreaMaster[] SortedById( MasterDataRTD.QuestAreaMaster[] masters )
	{
		if( null == masters )
		{
			return null;
		}
		List<MasterDataRTD.QuestAreaMaster> list = new List<MasterDataRTD.QuestAreaMaster>();
		for( int i = 0; i < masters.Length; i++ )
		{
			if( null != masters[i] )
			{
				list.Add( masters[i] );
			}
		}
		list.Sort( ( a, b ) => a.id.CompareTo( b.id ) );
		return list.ToArray();
	}

	/// <summary>The ids of every open quest, in list order.</summary>
	private static List<int> GetQuestIds()
	{
		List<int> ids = new List<int>();
		if( null == m_ActiveAreaList )
		{
			return ids;
		}
		for( int i = 0; i < m_ActiveAreaList.Count; i++ )
		{
			for( int j = 0; j < m_ActiveAreaList[i].childMaster.Count; j++ )
			{
				ids.Add( m_ActiveAreaList[i].childMaster[j].id );
			}
		}
		return ids;
	}
}
