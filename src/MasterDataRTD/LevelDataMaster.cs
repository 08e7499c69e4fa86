using System.Collections.Generic;

namespace MasterDataRTD
{
	/// <summary>
	/// A quest's level data as the server sends it (with its id and hash): its enemy tables and the
	/// one the map uses, the enemies' attack logic groups and the event cut-ins shown while
	/// scrolling the map.
	/// </summary>
	[System.Serializable]
	public class LevelDataMaster
	{
		public int					level_data_id;		// レベルデーターID
		public string				hash;				// データのハッシュ値
		public int					enemy_table_id;		// 使用する敵テーブルID
		public EnemyTableMaster[]	enemy_table_master;	// 敵テーブル
		public LogicGroupData[]		logic_group_data;	// 敵の行動ロジック
		public EventCutinMaster[]	event_cutin_master;	// イベントカットイン

		/// <summary>
		/// Map row (event_y) to index in event_cutin_master, for every event cut-in; the first
		/// event wins when two share a row. Null when the level has no event cut-ins.
		/// </summary>
		public Dictionary<int, int> GetEventDataMatchTable()
		{
			if( event_cutin_master == null || event_cutin_master.Length == 0 ){
				return null;
			}
			Dictionary<int, int> table = new Dictionary<int, int>( event_cutin_master.Length );
			for( int i = 0; i < event_cutin_master.Length; i++ ){
				if( event_cutin_master[i] == null || table.ContainsKey( event_cutin_master[i].event_y ) ){
					continue;
				}
				table.Add( event_cutin_master[i].event_y, i );
			}
			return table;
		}
	}

	/// <summary>
	/// One enemy logic group: the logic entries an enemy with this group id runs.
	/// </summary>
	[System.Serializable]
	public class LogicGroupData
	{
		public uint			logic_group_id;	// ロジックグループID
		public LogicData[]	logic_data;		// ロジック
	}

	/// <summary>
	/// One logic entry: when it triggers (type and parameter), the cut-in it shows and the
	/// actions it gives the enemy.
	/// </summary>
	[System.Serializable]
	public class LogicData
	{
		public int			trigger_type;	// 発動条件の種類
		public int			trigger_param;	// 発動条件のパラメータ(体力%など)
		public uint			cutin_type;		// カットインの種類(0:なし)
		public ActionData[]	action_data;	// 行動
	}

	/// <summary>
	/// One action of a logic entry: the attack pattern and its two parameters.
	/// </summary>
	[System.Serializable]
	public class ActionData
	{
		public int		action_type;		// 攻撃パターン
		public uint		action_param_0;		// パラメータ0
		public uint		action_param_1;		// パラメータ1
	}

	/// <summary>
	/// An event cut-in of a level: the map row that starts it, its flags (bit 2 repeats, bit 4
	/// shows no banners) and the banners it shows.
	/// </summary>
	[System.Serializable]
	public class EventCutinMaster
	{
		/// <summary>
		/// One banner of an event cut-in: its icon, text and slot (0 picks one at random).
		/// </summary>
		[System.Serializable]
		public class CutinMaster
		{
			public string	icon;		// アイコン名
			public string	text;		// 表示テキスト
			public int		draw_pos;	// 表示位置(0:ランダム、1から)
		}

		public int				event_y;		// 発生する行
		public int				cutin_flag;		// フラグ
		public CutinMaster[]	cutin_master;	// 表示するカットイン
	}
}
