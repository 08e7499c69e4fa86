/*
 * Records, for each master DB kind, whether its data is loaded from JSON, and answers that
 * question through IsUseJSON. m_DataArray is a static table of DataSet entries, and IsUseJSON
 * scans it for the requested kind and returns that entry's flag. Every listed entry is currently
 * false, so listed kinds report false, while a kind missing from the table reports true.
 */
namespace MasterDataRTD
{
	public static class MasterDBFormat
	{
		// Data definition table.
		//
		// When a new DB loading form json is added, please add a new DB kind name and a format.
		//
		public static DataSet[] m_DataArray = new[] {
			new DataSet( MASTERDB.USER_RANK_MASTER,					false ),
			new DataSet( MASTERDB.UNIT_MASTER,						false ), 
			new DataSet( MASTERDB.PARTY_SKILL_MASTER,				false ),
			new DataSet( MASTERDB.PARTY_SKILL_RANK_MASTER,			false ),
			new DataSet( MASTERDB.ACTIVE_SKILL_MASTER,				false ),
			new DataSet( MASTERDB.ACTIVE_SKILL_RANK_MASTER,			false ),
			new DataSet( MASTERDB.ENEMY_UNIT_MASTER,				false ),
			new DataSet( MASTERDB.ENEMY_DROP_MASTER,				false ),
			new DataSet( MASTERDB.QUEST_MASTER,						false ),
			new DataSet( MASTERDB.GACHA_ITEM_MASTER,				false ),
			new DataSet( MASTERDB.GACHA_TABLE_MASTER,				false ),
			new DataSet( MASTERDB.SHOP_PRODUCT_MASTER,				false ),
			new DataSet( MASTERDB.SHOP_PRODUCT_MASTER_ANDROID,		false ),
			new DataSet( MASTERDB.LOGIN_BONUS_MASTER,				false ),
			new DataSet( MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,		false ),
			new DataSet( MASTERDB.LEVELDATA_LIST_MASTER,			false ),
			new DataSet( MASTERDB.GLOBAL_PARAM_MASTER,				false ),
			new DataSet( MASTERDB.QUEST_CHALLENGE_MASTER,			false ),
			new DataSet( MASTERDB.QUEST_CHALLENGE_REWARD_MASTER,	false ),
			new DataSet( MASTERDB.SP_EVENT_MASTER,					false ),
			new DataSet( MASTERDB.PANEL_SKILL_MASTER,				false ),
			new DataSet( MASTERDB.PANEL_SKILL_RANK_MASTER,			false ),
			new DataSet( MASTERDB.ACCESSORY_MASTER,					false ),
			new DataSet( MASTERDB.LIMIT_SKILL_MASTER,				false ),
			new DataSet( MASTERDB.LIMIT_SKILL_RANK_MASTER,			false ),
			new DataSet( MASTERDB.TALK_DIALOG_MASTER,				false ),
			new DataSet( MASTERDB.QUEST_AREA_MASTER,				false ),
			new DataSet( MASTERDB.QUEST_FIELD_MASTER,				false ),
			new DataSet( MASTERDB.QUEST_WORLD_MASTER,				false ),
			new DataSet( MASTERDB.MAP_EVENT_MASTER,					false ),
			new DataSet( MASTERDB.MAIN_ASSET_BUNDLE_MASTER,			false ),
			new DataSet( MASTERDB.QUEST_ASSET_BUNDLE_MASTER,		false ),
			new DataSet( MASTERDB.SPIRITS_TREE,						false ),
			new DataSet( MASTERDB.SPIRITS_TREE_NUTS,				false ),
			new DataSet( MASTERDB.SPIRITS_TREE_NUTS_POS,			false ),
			new DataSet( MASTERDB.SPIRITS_TREE_ADD,					false ),
			new DataSet( MASTERDB.SPIRITS_TREE_COLLECTION,			false ),
			new DataSet( MASTERDB.SPIRITS_TREE_ACTION,				false ),
			new DataSet( MASTERDB.SPIRITS_TREE_CHIBI_POS,			false ),
			new DataSet( MASTERDB.SPIRITS_TREE_PARAM,				false ),
			new DataSet( MASTERDB.SPIRITS_TREE_NUTS_QUEUE,			false ),
		};


		/// <summary>
		/// One table row pairing a DB kind with its JSON flag. Both fields are public and mutable,
		/// so changing an entry at runtime changes what IsUseJSON returns for that kind.
		/// </summary>
		public class DataSet
		{
			public MASTERDB		m_DBKind;
			public bool			m_UseJson;


			public DataSet( MASTERDB kind, bool useJson )
			{
				this.m_DBKind	= kind;
				this.m_UseJson	= useJson;
			}
		};


		public static bool IsUseJSON( MASTERDB kind )
		{
			// Defaults to true, so a kind with no entry in m_DataArray is treated as loaded from
			// JSON.
			var result = true;

			// Linear scan where the first match wins. If a kind were listed twice, the later entry
			// would be ignored.
			for( int i = 0, max = m_DataArray.Length; i < max; i++ ){
				if( m_DataArray[i].m_DBKind == kind ){
					// For example, IsUseJSON(MASTERDB.QUEST_MASTER) finds its entry here and
					// returns false.
					result			= m_DataArray[i].m_UseJson;
					break;
				}
			}

			return result;
		}
	}
}
