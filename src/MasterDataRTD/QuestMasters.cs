namespace MasterDataRTD
{
	/// <summary>
	/// One row of the quest master: a quest's name, the area (or map event) it belongs to, its map, party size,
	/// fixed helper, challenges, special settings and the stamina ordering it spends.
	/// </summary>
	[System.Serializable]
	public class QuestMaster
	{
		public int		id;					// クエストID
		public string	name;				// 名前
		public uint		parent_area_id;		// 所属エリアID
		public int		flag_no;			// クリアフラグ番号
		public int		map;				// マップ番号(1から)
		public int		pt_num;				// パーティ人数
		public int		h_id;				// 固定ヘルパーのユニットID(0:なし)
		public int		h_lv;				// 固定ヘルパーのレベル
		public int		field_crash_id;		// フィールド崩壊ID(0:なし)
		public int		panel_sp;			// SPパネルの出現率
		public int		challenge_id_0;		// チャレンジID
		public int		challenge_id_1;		// チャレンジID
		public int		challenge_id_2;		// チャレンジID
		public int		ap;					// 消費スタミナ
		public uint		map_event_id;		// 所属マップイベントID(0:なし)
	}

	/// <summary>
	/// One row of the quest area master: an area of a field, where its icon sits and what it
	/// says while locked.
	/// </summary>
	[System.Serializable]
	public class QuestAreaMaster
	{
		public uint		id;					// エリアID
		public string	name;				// 名前
		public uint		parent_field_id;	// 所属フィールドID
		public int		difficulty;			// 難易度
		public int		icon_pos_x;			// アイコン位置X
		public int		icon_pos_y;			// アイコン位置Y
		public string	lock_dialog_msg;	// ロック中のメッセージ
	}

	/// <summary>
	/// One row of the quest field master: a field of a world and where its icon sits.
	/// </summary>
	[System.Serializable]
	public class QuestFieldMaster
	{
		public uint		id;					// フィールドID
		public string	name;				// 名前
		public uint		parent_world_id;	// 所属ワールドID
		public int		icon_pos_x;			// アイコン位置X
		public int		icon_pos_y;			// アイコン位置Y
	}

	/// <summary>
	/// One row of the quest world master: a world and its map texture.
	/// </summary>
	[System.Serializable]
	public class QuestWorldMaster
	{
		public uint		id;					// ワールドID
		public string	name;				// 名前
		public string	map_texture;		// マップテクスチャ名
	}

	/// <summary>
	/// One row of the map event master: an event placed on a field map (its field and where its
	/// icon sits, as an area's), its icon, dialog and how often it can be done.
	/// </summary>
	[System.Serializable]
	public class MapEventMaster
	{
		public uint		id;					// マップイベントID
		public uint		parent_field_id;	// 所属フィールドID
		public int		icon_pos_x;			// アイコン位置X
		public int		icon_pos_y;			// アイコン位置Y
		public int		event_type;			// イベントの種類(1:回数制限あり)
		public string	icon;				// アイコン名
		public int		icon_type;			// アイコンの色
		public string	dialog_banner;		// ダイアログのバナー名
		public string	dialog_text;		// ダイアログのテキスト
		public int		max_count;			// 最大回数
	}

	/// <summary>
	/// One row of the talk dialog header master: a conversation, the flag that records it was
	/// read, and when it plays (a UITalk.eTalkCondition and the id of its world, field, ...).
	/// </summary>
	[System.Serializable]
	public class TalkDialogHeaderMaster
	{
		public uint		id;					// 会話ID
		public int		flag_no;			// 既読フラグ番号
		public int		condition;			// 再生条件(UITalk.eTalkCondition)
		public uint		condition_id;		// 条件の対象ID(ワールドID・フィールドIDなど)
	}

	/// <summary>
	/// A guide character's icons for a talk line: four "kind,sprite" entries, empty to keep the
	/// current one.
	/// </summary>
	[System.Serializable]
	public class UnitTalkMaster
	{
		public string	i0;					// アイコン0
		public string	i1;					// アイコン1
		public string	i2;					// アイコン2
		public string	i3;					// アイコン3
	}

	/// <summary>
	/// One row of the quest challenge master: a challenge's condition type, parameters and text.
	/// </summary>
	[System.Serializable]
	public class QuestChallengeMaster
	{
		public int		id;					// チャレンジID
		public int		type;				// 条件の種類
		public int		param_0;			// パラメータ0
		public int		param_1;			// パラメータ1
		public string	text;				// 説明
	}

	/// <summary>
	/// One row of the quest challenge reward master: the reward for clearing a number of
	/// challenges in an area category.
	/// </summary>
	[System.Serializable]
	public class QuestChallengeRewardMaster
	{
		public int		id;					// 報酬ID
		public int		category;			// エリアカテゴリ
		public int		clear_num;			// 必要クリア数
		public int		present_type;		// 報酬の種類
		public int		present_param_0;	// 報酬パラメータ0
		public int		present_param_1;	// 報酬パラメータ1
	}
}
