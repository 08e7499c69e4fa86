namespace MasterDataRTD
{
	/// <summary>
	/// One row of the user rank master: a player rank and the total exp it takes.
	/// </summary>
	[System.Serializable]
	public class UserRankMaster
	{
		public int		rank;				// ランク
		public int		exp;				// 必要累計経験値
	}

	/// <summary>
	/// One row of the global parameter master: a numbered game-wide value.
	/// </summary>
	[System.Serializable]
	public class GlobalParamsMaster
	{
		public int		id;					// パラメータID
		public int		val;				// 値
	}

	/// <summary>
	/// One row of the monthly login bonus master: the day ("yyyy-m-d") and what is given.
	/// </summary>
	[System.Serializable]
	public class MonthlyLoginBonusMaster
	{
		public string	day;				// 日付
		public int		present_type;		// プレゼントの種類
		public int		present_param;		// プレゼントのパラメータ
	}

	/// <summary>
	/// One row of the sequential login bonus master: the consecutive day (1 to 7), its text and the
	/// bonus it gives that day (ClientData.SetUpSeqLoginBonus reads it).
	/// </summary>
	[System.Serializable]
	public class SequenceLoginBonusMaster
	{
		public int		add_day;			// 連続ログイン日数
		public string	text;				// 説明
		public int		bonus_type;			// ボーナスの種類(1:体力 2:攻撃力 3:回復力 4:フレンドポイント 5:スタミナ半分 6:お金2倍 7:経験値2倍 8:魂2倍 9:ドロップ2倍)
		public int		fix;				// 固定値
		public int		rate;				// 倍率(%)
	}

	/// <summary>
	/// One row of the special event master: an event id and when it runs (unix seconds, 0 for
	/// unbounded).
	/// </summary>
	[System.Serializable]
	public class SpEventMaster
	{
		public int		sp_event_id;		// イベントID
		public int		begin_date;			// 開始日時
		public int		end_date;			// 終了日時
	}

	/// <summary>
	/// One row of the gacha item master: a gacha kind and count type and when it is open (unix
	/// seconds, 0 for unbounded).
	/// </summary>
	[System.Serializable]
	public class GachaItemMaster
	{
		public int		id;					// ガチャID
		public int		item_type;			// ガチャの種類
		public int		count_type;			// 回数の種類
		public int		begin_date;			// 開始日時
		public int		end_date;			// 終了日時
	}

	/// <summary>
	/// A gacha banner: its id and the name of the banner texture to load.
	/// </summary>
	[System.Serializable]
	public class GachaBanner
	{
		public int		id;					// バナーID
		public string	banner_texture;		// バナーテクスチャ名
	}

	/// <summary>
	/// A unit a gacha draw gave: its instance id, unit id and level.
	/// </summary>
	[System.Serializable]
	public class GachaGetUnitDatas
	{
		public ulong	instance_id;		// 個体ユニークID
		public int		unit_id;			// ユニットID
		public int		level;				// レベル
	}

	/// <summary>
	/// One row of the shop product master: a store product id and what it gives.
	/// </summary>
	[System.Serializable]
	public class ShopProductMaster
	{
		public int		id;					// 商品ID
		public string	product_id;			// ストアの商品ID
		public int		price;				// 価格
		public int		point;				// 付与するクォーツ
		public int		free_point;			// おまけで付与する無償クォーツ
	}

	/// <summary>
	/// One row of an asset bundle master: a bundle's id, name and version, and the flag number of a
	/// unit or enemy whose model it holds (one row per model).
	/// </summary>
	[System.Serializable]
	public class AssetBundleMaster
	{
		public int		id;					// アセットバンドルID
		public string	name;				// アセットバンドル名
		public int		version;			// バージョン
		public int		flag_no;			// 入っているユニット・敵のフラグ番号
	}
}
