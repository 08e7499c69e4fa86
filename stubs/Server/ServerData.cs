// Stands in for the game's server: the data it ships (Data/, see Data/README.md). Masters are
// known by the game's MASTERDB numbering; each one's hash is the MD5 of its file (of the monthly
// login bonus, of its rows for the month the server started in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	sealed class ServerData
	{
		/// <summary>The master kinds in the game's MASTERDB order (the number is the index).</summary>
		public static readonly string[] MasterNames =
		{
			"USER_RANK_MASTER", "UNIT_MASTER", "PARTY_SKILL_MASTER", "PARTY_SKILL_RANK_MASTER",
			"ACTIVE_SKILL_MASTER", "ACTIVE_SKILL_RANK_MASTER", "ENEMY_UNIT_MASTER", "ENEMY_DROP_MASTER",
			"QUEST_MASTER", "GACHA_ITEM_MASTER", "GACHA_TABLE_MASTER", "SHOP_PRODUCT_MASTER",
			"SHOP_PRODUCT_MASTER_ANDROID", "LOGIN_BONUS_MASTER", "SEQUENCE_LOGIN_BONUS_MASTER",
			"LEVELDATA_LIST_MASTER", "GLOBAL_PARAM_MASTER", "QUEST_CHALLENGE_MASTER",
			"QUEST_CHALLENGE_REWARD_MASTER", "SP_EVENT_MASTER", "PANEL_SKILL_MASTER",
			"PANEL_SKILL_RANK_MASTER", "ACCESSORY_MASTER", "LIMIT_SKILL_MASTER", "LIMIT_SKILL_RANK_MASTER",
			"TALK_DIALOG_MASTER", "QUEST_AREA_MASTER", "QUEST_FIELD_MASTER", "QUEST_WORLD_MASTER",
			"MAP_EVENT_MASTER", "MAIN_ASSET_BUNDLE_MASTER", "QUEST_ASSET_BUNDLE_MASTER", "SPIRITS_TREE",
			"SPIRITS_TREE_NUTS", "SPIRITS_TREE_NUTS_POS", "SPIRITS_TREE_ADD", "SPIRITS_TREE_COLLECTION",
			"SPIRITS_TREE_ACTION", "SPIRITS_TREE_CHIBI_POS", "SPIRITS_TREE_PARAM", "SPIRITS_TREE_NUTS_QUEUE",
			"MULTI_QUEST_MASTER", "MULTI_CONTRIBUTION_MASTER", "MULTI_REWARD_MASTER",
		};

		sealed class Master
		{
			public JsonArray Rows;
			public string Hash;
		}

		readonly Dictionary<string, Master> m_Masters = new Dictionary<string, Master>();
		readonly Dictionary<int, JsonObject> m_Levels = new Dictionary<int, JsonObject>();
		readonly Dictionary<int, string> m_LevelHashes = new Dictionary<int, string>();

		/// <summary>The products on sale, as Data/Products.json lists them.</summary>
		public readonly JsonArray Products;

		readonly string m_Dir;

		public ServerData(string dir)
		{
			m_Dir = dir;
			if (!Directory.Exists(dir)) throw new DirectoryNotFoundException("the stand-in server's data is not at " + dir);
			foreach (string name in MasterNames)
			{
				string path = Path.Combine(dir, "Masters", name + ".json");
				byte[] bytes = File.Exists(path) ? File.ReadAllBytes(path) : Encoding.UTF8.GetBytes("[]");
				if (name == MonthlyBonus) bytes = ThisMonth(bytes, DateTime.Now);
				m_Masters[name] = new Master { Rows = (JsonArray)JsonNode.Parse(bytes), Hash = Md5(bytes) };
			}
			// A unit's icon is named "I" and its id (as UnitMaster.GetIconSpriteName names it) unless its row names one.
			foreach (JsonNode row in m_Masters["UNIT_MASTER"].Rows)
			{
				JsonObject unit = (JsonObject)row;
				if (string.IsNullOrEmpty(Json.Str(unit, "icon_name"))) unit["icon_name"] = "I" + Json.Int(unit, "id");
			}
			foreach (JsonNode level in (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "LevelData.json"))))
			{
				JsonObject o = (JsonObject)level;
				int id = Json.Int(o, "level_data_id");
				m_Levels[id] = o;
				m_LevelHashes[id] = Md5(Encoding.UTF8.GetBytes(o.ToJsonString()));
			}
			Products = (JsonArray)JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "Products.json")));
			// The shop product master (the quartz each product gives) is the products' own.
			JsonArray shop = new JsonArray();
			foreach (JsonNode p in Products)
			{
				JsonObject o = (JsonObject)p;
				shop.Add(new JsonObject
				{
					["id"] = shop.Count + 1,
					["product_id"] = Json.Str(o, "product_id"),
					["price"] = Json.Int(o, "price"),
					["point"] = Json.Int(o, "point"),
					["free_point"] = Json.Int(o, "free_point"),
				});
			}
			m_Masters["SHOP_PRODUCT_MASTER_ANDROID"] = new Master { Rows = shop, Hash = Md5(Encoding.UTF8.GetBytes(shop.ToJsonString())) };
		}

		const string MonthlyBonus = "LOGIN_BONUS_MASTER";

		/// <summary>
		/// The monthly login bonus as the server offers it this month: its file gives each row's day
		/// of the month, the game reads a date ("2013-6-8"); days past the month's end are left out.
		/// </summary>
		static byte[] ThisMonth(byte[] bytes, DateTime now)
		{
			JsonArray rows = new JsonArray();
			foreach (JsonNode n in (JsonArray)JsonNode.Parse(bytes))
			{
				JsonObject row = (JsonObject)n.DeepClone();
				int day = Json.Int(row, "day");
				if (day < 1 || day > DateTime.DaysInMonth(now.Year, now.Month)) continue;
				row["day"] = now.Year + "-" + now.Month + "-" + day;
				rows.Add(row);
			}
			return Encoding.UTF8.GetBytes(rows.ToJsonString());
		}

		static string Md5(byte[] bytes)
		{
			return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
		}

		/// <summary>The name of a MASTERDB number, or null for none.</summary>
		public static string MasterName(int type)
		{
			return type >= 0 && type < MasterNames.Length ? MasterNames[type] : null;
		}

		public string MasterHash(string name)
		{
			return m_Masters[name].Hash;
		}

		/// <summary>The rows of a master (not to be changed).</summary>
		public JsonArray Rows(string name)
		{
			return m_Masters[name].Rows;
		}

		/// <summary>The row of a master whose field has the value, or null.</summary>
		public JsonObject Find(string master, string field, long value)
		{
			foreach (JsonNode row in Rows(master))
			{
				JsonObject o = row as JsonObject;
				if (o != null && Json.Long(o, field, long.MinValue) == value) return o;
			}
			return null;
		}

		/// <summary>A copy of a quest's level data with its hash, or null when none is shipped.</summary>
		public JsonObject Level(int id)
		{
			JsonObject level;
			if (!m_Levels.TryGetValue(id, out level)) return null;
			JsonObject copy = (JsonObject)level.DeepClone();
			copy["hash"] = m_LevelHashes[id];
			return copy;
		}

		/// <summary>
		/// The quest's cell map, as the game ships it (Level/CellMap_&lt;quest&gt;.txt, else the default
		/// Level/CellMap.txt): rows of packed cell values; '#' lines are comments.
		/// </summary>
		public List<int[]> CellMap(int questId)
		{
			string path = Path.Combine(m_Dir, "Level", "CellMap_" + questId + ".txt");
			if (!File.Exists(path)) path = Path.Combine(m_Dir, "Level", "CellMap.txt");
			List<int[]> rows = new List<int[]>();
			foreach (string line in File.ReadAllLines(path))
			{
				string t = line.Trim();
				if (t.Length == 0 || t[0] == '#') continue;
				rows.Add(Array.ConvertAll(t.Split(','), v => { int n; int.TryParse(v.Trim(), out n); return n; }));
			}
			return rows;
		}

		public JsonObject Product(string productId)
		{
			foreach (JsonNode p in Products)
			{
				JsonObject o = p as JsonObject;
				if (o != null && Json.Str(o, "product_id") == productId) return o;
			}
			return null;
		}
	}
}
