/*
 * Static lookup tables map area icons and category banners to sprites: each table entry pairs a
 * sprite name with an atlasIndex, and the matching atlas-name array holds five names, which fits
 * the indices 0 through 4 that every entry uses. Entries are grouped by atlasIndex in ascending
 * order. Callers use the Num getters to bound a loop or an id, then fetch an entry and its atlas
 * name by position. The icon and banner lists start in the same order but drift apart partway
 * through, so one id does not name the same area in both. No getter checks its id.
 */
#define BUILD_TYPE_DEBUG

/**
 * @file MapAtlasData.cs
 * @brief マップのエリアアイコンとカテゴリバナーのテクスチャー情報
 * Date: 2012.3.17
 */

	
//----------------------------------------------------
//! マップアトラスの情報
//----------------------------------------------------
public class MapAtlasData
{
	/// <summary>
	/// Pairs a sprite name with the atlas it sits in; the static initializers build every instance
	/// once, and both fields stay public and writable.
	/// </summary>
	public class SpriteParam
	{
		/// <summary>
		/// Read as a position in the five-name atlas array of the same kind; every value in both
		/// tables lies in 0 to 4, inside that range.
		/// </summary>
		public int atlasIndex;
		public string sprite;
		
		//----------------------------------------------------
		//! コンストラクタ
		//----------------------------------------------------
		public SpriteParam( int index, string spriteName )
		{
			atlasIndex	= index;
			sprite		= spriteName;
		}
	}

	// エリアアイコンのアトラス配列
	private static readonly string[] IconAtlas =
	{	"MapIcon_001",

		"MapIcon_002",

		"MapIcon_003",

		"MapIcon_004",

		"MapIcon_005",
	};
	
	// エリアアイコンのスプライト配列
	private static readonly SpriteParam[] IconTable =
	{
		new SpriteParam(0, "areaicon_field"),
		new SpriteParam(0, "areaicon_beach"),
		new SpriteParam(0, "areaicon_highland"),
		new SpriteParam(0, "areaicon_mountain"),
		new SpriteParam(0, "areaicon_desert"),
		new SpriteParam(0, "areaicon_snow"),
		new SpriteParam(0, "areaicon_volcano"),
		new SpriteParam(0, "areaicon_cavern"),
		new SpriteParam(0, "areaicon_dungeon"),
		new SpriteParam(0, "areaicon_field_mono"),
		new SpriteParam(0, "areaicon_mountain_mono"),
		new SpriteParam(0, "areaicon_desert_mono"),
		new SpriteParam(0, "areaicon_snow_mono"),
		new SpriteParam(0, "areaicon_volcano_mono"),
		new SpriteParam(0, "areaicon_cavern_mono"),
		new SpriteParam(0, "areaicon_dungeon_mono"),

		new SpriteParam(1, "areaicon_ev_sakura"),
		new SpriteParam(1, "areaicon_akukan"),
		new SpriteParam(1, "areaicon_iseki"),
		new SpriteParam(1, "areaicon_tower"),
		new SpriteParam(1, "areaicon_mind"),
		new SpriteParam(1, "areaicon_wanokuni"),
		new SpriteParam(1, "areaicon_sea"),
		new SpriteParam(1, "areaicon_empire"),
		new SpriteParam(1, "areaicon_grave"),
		new SpriteParam(1, "areaicon_sen"),
		new SpriteParam(1, "areaicon_sky"),
		new SpriteParam(1, "areaicon_akb"),
		new SpriteParam(1, "areaicon_bd"),
		new SpriteParam(1, "areaicon_flame"),
		new SpriteParam(1, "areaicon_ice"),
		new SpriteParam(1, "areaicon_sr"),
		new SpriteParam(1, "areaicon_light"),

		new SpriteParam(2, "areaicon_abyss"),
		new SpriteParam(2, "areaicon_blank"),
		new SpriteParam(2, "areaicon_ruinfield"),
		new SpriteParam(2, "areaicon_forest"),
		new SpriteParam(2, "areaicon_bastion"),
		new SpriteParam(2, "areaicon_mso"),
		new SpriteParam(2, "areaicon_library"),
		new SpriteParam(2, "areaicon_bourg"),
		new SpriteParam(2, "areaicon_treasure"),
		new SpriteParam(2, "areaicon_seaunder"),
		new SpriteParam(2, "areaicon_ro"),
		new SpriteParam(2, "areaicon_ruinfactory"),
		new SpriteParam(2, "areaicon_field2"),
		new SpriteParam(2, "areaicon_mountain2"),
		new SpriteParam(2, "areaicon_ship"),
		new SpriteParam(2, "areaicon_bourg2"),

		new SpriteParam(3, "areaicon_black"),
		new SpriteParam(3, "areaicon_collapse"),
		new SpriteParam(3, "areaicon_starfield"),
		new SpriteParam(3, "areaicon_village"),
		new SpriteParam(3, "areaicon_castle"),
		new SpriteParam(3, "areaicon_next"),
		new SpriteParam(3, "areaicon_return"),
		new SpriteParam(3, "areaicon_1stevildoers"),
		new SpriteParam(3, "areaicon_construction"),
		new SpriteParam(3, "areaicon_dvg"),
		new SpriteParam(3, "areaicon_wtree"),
		new SpriteParam(3, "areaicon_nod"),
		new SpriteParam(3, "areaicon_sanrio"),
		new SpriteParam(3, "areaicon_dsg"),
		new SpriteParam(3, "areaicon_valley"),
		new SpriteParam(3, "areaicon_library2"),

		new SpriteParam(4, "areaicon_special"),
		new SpriteParam(4, "areaicon_event")
	};
	
	// カテゴリーバナーのアトラステーブル
	private static readonly string[] BannerAtlas =
	{
		"MapBanner_001",

		"MapBanner_002",

		"MapBanner_003",

		"MapBanner_004",

		"MapBanner_005",
	};


	// カテゴリーバナーのスプライト配列
	private static readonly SpriteParam[] BannerTable =
	{
		new SpriteParam(0, "banner_field"),
		new SpriteParam(0, "banner_beach"),
		new SpriteParam(0, "banner_highland"),
		new SpriteParam(0, "banner_mountain"),
		new SpriteParam(0, "banner_desert"),
		new SpriteParam(0, "banner_snow"),
		new SpriteParam(0, "banner_volcano"),
		new SpriteParam(0, "banner_cavern"),
		new SpriteParam(0, "banner_dungeon"),
		new SpriteParam(0, "banner_field_mono"),
		new SpriteParam(0, "banner_mountain_mono"),
		new SpriteParam(0, "banner_desert_mono"),
		new SpriteParam(0, "banner_snow_mono"),
		new SpriteParam(0, "banner_volcano_mono"),
		new SpriteParam(0, "banner_cavern_mono"),
		new SpriteParam(0, "banner_dungeon_mono"),
		new SpriteParam(0, "banner_ev_sakura"),
		new SpriteParam(0, "banner_akukan"),

		new SpriteParam(1, "banner_iseki"),
		new SpriteParam(1, "banner_tower"),
		new SpriteParam(1, "banner_mind"),
		new SpriteParam(1, "banner_wanokuni"),
		new SpriteParam(1, "banner_sea"),
		new SpriteParam(1, "banner_empire"),
		new SpriteParam(1, "banner_grave"),
		new SpriteParam(1, "banner_sen"),
		new SpriteParam(1, "banner_sky"),
		new SpriteParam(1, "banner_akb"),
		new SpriteParam(1, "banner_bd"),
		new SpriteParam(1, "banner_flame"),
		new SpriteParam(1, "banner_ice"),
		new SpriteParam(1, "banner_setsubun"),
		new SpriteParam(1, "banner_event"),
		new SpriteParam(1, "banner_sr"),
		new SpriteParam(1, "banner_light"),
		new SpriteParam(1, "banner_abyss"),

		new SpriteParam(2, "banner_blank"),
		new SpriteParam(2, "banner_ruinfield"),
		new SpriteParam(2, "banner_forest"),
		new SpriteParam(2, "banner_bastion"),
		new SpriteParam(2, "banner_mso"),
		new SpriteParam(2, "banner_library"),
		new SpriteParam(2, "banner_bourg"),
		new SpriteParam(2, "banner_treasure"),
		new SpriteParam(2, "banner_seaunder"),
		new SpriteParam(2, "banner_ro"),
		new SpriteParam(2, "banner_ruinfactory"),
		new SpriteParam(2, "banner_field2"),
		new SpriteParam(2, "banner_mountain2"),
		new SpriteParam(2, "banner_ship"),
		new SpriteParam(2, "banner_bourg2"),
		new SpriteParam(2, "banner_black"),
		new SpriteParam(2, "banner_collapse"),
		new SpriteParam(2, "banner_starfield"),

		new SpriteParam(3, "banner_event"),
		new SpriteParam(3, "banner_dvg"),
		new SpriteParam(3, "banner_wtree"),
		new SpriteParam(3, "banner_nod"),
		new SpriteParam(3, "banner_sanrio"),
		new SpriteParam(3, "banner_village"),
		new SpriteParam(3, "banner_dsg"),
		new SpriteParam(3, "banner_valley"),
		new SpriteParam(3, "banne_library2"),
		new SpriteParam(3, "banner_field3"),
		new SpriteParam(3, "banner_bourg3"),

		new SpriteParam(4, "banner_special")
	};
	
	// スプライトデータを返す
	public static int GetIconAtlasNum()
	{
		// Count of icon atlases, five here; valid ids for GetIconAtlasName run from 0 to this
		// value minus one.
		return IconAtlas.Length;
	}
		
	// スプライトデータを返す
	public static string GetIconAtlasName(int id)
	{
		// Indexes directly with no range check, so an id below 0 or at or above GetIconAtlasNum()
		// throws IndexOutOfRangeException.
		return IconAtlas[id];
	}
		
	// スプライトデータを返す
	public static int GetIconTableNum()
	{
		// Count of icon entries; an icon id is valid from 0 up to this value minus one.
		return IconTable.Length;
	}
		
	// スプライトデータを返す
	public static SpriteParam GetIconSpriteParam(int id)
	{
		// Returns the table's own shared instance rather than a copy, so changing its fields
		// alters the entry for every later caller; an id outside the table throws
		// IndexOutOfRangeException.
		return IconTable[id];
	}
		
	// スプライトデータを返す
	public static int GetBannerAtlasNum()
	{
		// Count of banner atlases, also five, kept apart from the icon atlas count.
		return BannerAtlas.Length;
	}
	
	// スプライトデータを返す
	public static string GetBannerAtlasName(int id)
	{
		// Same unchecked lookup as the icon version; any atlasIndex taken from BannerTable, 0 to
		// 4, always lands inside this array.
		return BannerAtlas[id];
	}
		
	// スプライトデータを返す
	public static int GetBannerTableNum()
	{
		// Count of banner entries; it differs from GetIconTableNum(), so loops over the two tables
		// need their own bounds.
		return BannerTable.Length;
	}
		
	// スプライトデータを返す
	public static SpriteParam GetBannerSpriteParam(int id)
	{
		// Like GetIconSpriteParam, returns the shared entry and throws on an id outside 0 to
		// GetBannerTableNum() - 1; an id taken from the icon table may point at a different name
		// here.
		return BannerTable[id];
	}
}
