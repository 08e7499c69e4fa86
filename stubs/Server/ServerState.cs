// Stands in for the game's server: what it keeps in memory while it runs. Users (made by
// create-user, found by their device's UUID), sessions (made by authorize), and per user the units
// and parties, presents, friends, quest orders, the bill waiting to be paid and the Yorishiro tree.
// The users and the moved devices are kept in a JSON file (as the real server keeps its players
// through a restart), written when they change and read when the server starts; sessions are not
// kept, so a client signs in again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServerStandIn
{
	sealed class Unit
	{
		public ulong InstanceId;
		public int UnitId;
		public int Level = 1;
		public int Exp;
		public int Favorite;
	}

	sealed class Present
	{
		public uint SendUserId;			// 0: the game
		public string SendUserName;
		public DateTime Date;
		public int Type;				// 1: free quartz, 2: money, 3: unit
		public uint Param0;
		public uint Param1;
	}

	sealed class QuestOrder
	{
		public int QuestId;
		public int HelperUserId;
		public int HelperUnitId;
		public DateTime Date;
	}

	sealed class Bill
	{
		public string ProductId;
		public DateTime Date;
	}

	sealed class TreeSpirit
	{
		public ulong InstanceId;
		public uint UnitId;
		public int PosId;
		public uint ActionId;
		public int Param;
		public bool IsDead;
	}

	sealed class TreeNuts
	{
		public uint NutsId;
		public int Num;
		public int PosId;
	}

	sealed class Tree
	{
		public int Level = 1;
		public uint Exp;
		public uint QueueIndex;
		public DateTime LastGrow = DateTime.MinValue;
		public List<TreeNuts> PutNuts = new List<TreeNuts>();
		public Dictionary<uint, int> HaveNuts = new Dictionary<uint, int>();
		public List<TreeSpirit> Spirits = new List<TreeSpirit>();
		public ulong NextSpiritId = 1;
	}

	sealed class User
	{
		public uint Id;
		public string Uuid;
		public string Name;
		public DateTime Created;
		public DateTime LastPlay;
		public int ActionPoint = 30;
		public int MaxActionPoint = 30;
		public long ApRecover;			// UNIX秒
		public int Money = 1000;
		public int PaidPoint;
		public int FreePoint = 5;
		public int PaymentTotal;
		public int FriendPoint;
		public int Rank = 1;
		public int Exp;
		public int MaxUnit = 100;
		public int MaxCost = 50;
		public int MaxFriend = 20;
		public int MaxAccessory = 50;
		public int LoginDays;
		public int SeqLoginDays;
		public DateTime LastLogin = DateTime.MinValue;
		public int TutorialFlags;
		public byte[] ClearFlags = new byte[1024];
		public byte[] NewFlags = new byte[1024];
		public Dictionary<int, int> RewardState = new Dictionary<int, int>();	// 報酬ID -> 1
		[JsonConverter(typeof(ChallengeConverter))]
		public Dictionary<(int Quest, int Challenge), int> Challenges = new Dictionary<(int, int), int>();	// -> 1: cleared
		public bool ReviewBonus;
		public string MovePassword;

		public List<Unit> Units = new List<Unit>();
		public ulong NextInstanceId = 1;
		public int ActiveParty;
		public List<ulong[]> Parties = new List<ulong[]>();
		public Dictionary<int, int[]> Collection = new Dictionary<int, int[]>();	// ユニットID -> {状態, 最高レベル}
		public List<Present> Presents = new List<Present>();
		public Dictionary<uint, int> Friends = new Dictionary<uint, int>();		// 相手 -> 0:フレンド 1:申請中 2:申請され中
		public Dictionary<uint, int> AreaNewFlags = new Dictionary<uint, int>();
		public Dictionary<uint, int> FieldNewFlags = new Dictionary<uint, int>();
		public Dictionary<uint, int> MapEventCount = new Dictionary<uint, int>();
		public List<QuestOrder> QuestOrders = new List<QuestOrder>();
		public Bill PendingBill;
		public Dictionary<string, int> Bought = new Dictionary<string, int>();	// 商品ID -> 購入回数
		public Tree Tree = new Tree();

		// The last request that went through, for one sent again.
		[JsonIgnore] public string LastToken;
		[JsonIgnore] public string LastPath;
		[JsonIgnore] public Reply LastReply;

		public int Quartz { get { return PaidPoint + FreePoint; } }

		/// <summary>Spends quartz, free first; false when there is not enough.</summary>
		public bool SpendQuartz(int n)
		{
			if (Quartz < n) return false;
			int free = Math.Min(FreePoint, n);
			FreePoint -= free;
			PaidPoint -= n - free;
			return true;
		}

		public Unit AddUnit(int unitId, int level)
		{
			Unit u = new Unit { InstanceId = NextInstanceId++, UnitId = unitId, Level = level };
			Units.Add(u);
			int[] c;
			if (!Collection.TryGetValue(unitId, out c)) Collection[unitId] = c = new int[] { 1, level };
			c[0] = 1;
			c[1] = Math.Max(c[1], level);
			if (Parties.Count == 0) Parties.Add(new ulong[5]);
			ulong[] party = Parties[ActiveParty];
			for (int i = 0; i < party.Length; i++)
			{
				if (party[i] == 0)
				{
					party[i] = u.InstanceId;
					break;
				}
			}
			return u;
		}

		/// <summary>The leader: the first slot of the party in use, else the first unit.</summary>
		public Unit Leader()
		{
			ulong id = Parties.Count > ActiveParty ? Parties[ActiveParty][0] : 0;
			foreach (Unit u in Units) if (u.InstanceId == id) return u;
			return Units.Count > 0 ? Units[0] : null;
		}
	}

	/// <summary>The challenges as [quest, challenge, state] rows.</summary>
	sealed class ChallengeConverter : JsonConverter<Dictionary<(int Quest, int Challenge), int>>
	{
		public override Dictionary<(int Quest, int Challenge), int> Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
		{
			Dictionary<(int, int), int> d = new Dictionary<(int, int), int>();
			foreach (int[] row in JsonSerializer.Deserialize<int[][]>(ref reader, options)) d[(row[0], row[1])] = row[2];
			return d;
		}

		public override void Write(Utf8JsonWriter writer, Dictionary<(int Quest, int Challenge), int> value, JsonSerializerOptions options)
		{
			List<int[]> rows = new List<int[]>();
			foreach (KeyValuePair<(int Quest, int Challenge), int> c in value) rows.Add(new[] { c.Key.Quest, c.Key.Challenge, c.Value });
			JsonSerializer.Serialize(writer, rows, options);
		}
	}

	sealed class Session
	{
		public uint UserId;
		public DateTime LastUse;
	}

	sealed class ServerState
	{
		public readonly Dictionary<uint, User> Users = new Dictionary<uint, User>();
		public readonly Dictionary<string, uint> ByUuid = new Dictionary<string, uint>();
		/// <summary>Devices whose save was moved away: their old UUID and the player.</summary>
		public readonly Dictionary<string, uint> MovedUuids = new Dictionary<string, uint>();
		readonly Dictionary<string, Session> m_Sessions = new Dictionary<string, Session>();
		uint m_NextUserId = 10000001;
		string m_Saved;

		/// <summary>What the file holds.</summary>
		sealed class Kept
		{
			public List<User> Users;
			public Dictionary<string, uint> MovedUuids;
			public uint NextUserId;
		}

		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

		/// <summary>Reads the users and moved devices a file holds (none when there is no file).</summary>
		public void Load(string path)
		{
			if (!File.Exists(path)) return;
			m_Saved = File.ReadAllText(path);
			Kept kept = JsonSerializer.Deserialize<Kept>(m_Saved, s_Json);
			foreach (User u in kept.Users)
			{
				Users[u.Id] = u;
				ByUuid[u.Uuid] = u.Id;
			}
			foreach (KeyValuePair<string, uint> kv in kept.MovedUuids) MovedUuids[kv.Key] = kv.Value;
			m_NextUserId = kept.NextUserId;
		}

		/// <summary>Writes the users and moved devices to the file when they changed since the last write.</summary>
		public void Save(string path)
		{
			string text = JsonSerializer.Serialize(new Kept { Users = new List<User>(Users.Values), MovedUuids = MovedUuids, NextUserId = m_NextUserId }, s_Json);
			if (text == m_Saved) return;
			File.WriteAllText(path, text);
			m_Saved = text;
		}

		public User CreateUser(string uuid, string name, DateTime now)
		{
			User u = new User { Id = m_NextUserId++, Uuid = uuid, Name = name, Created = now, LastPlay = now };
			u.ApRecover = ToUnix(now);
			Users[u.Id] = u;
			ByUuid[uuid] = u.Id;
			return u;
		}

		public User FindUser(uint id)
		{
			User u;
			return Users.TryGetValue(id, out u) ? u : null;
		}

		public string NewSession(User u, DateTime now)
		{
			string id = Guid.NewGuid().ToString("N");
			m_Sessions[id] = new Session { UserId = u.Id, LastUse = now };
			return id;
		}

		/// <summary>The session of a cookie while it is in use; null when unknown or expired.</summary>
		public Session FindSession(string id, DateTime now, int lifeSec)
		{
			Session s;
			if (id == null || !m_Sessions.TryGetValue(id, out s)) return null;
			if ((now - s.LastUse).TotalSeconds > lifeSec || !Users.ContainsKey(s.UserId))
			{
				m_Sessions.Remove(id);
				return null;
			}
			s.LastUse = now;
			return s;
		}

		public void DropSessions(uint userId)
		{
			List<string> gone = new List<string>();
			foreach (KeyValuePair<string, Session> kv in m_Sessions) if (kv.Value.UserId == userId) gone.Add(kv.Key);
			foreach (string id in gone) m_Sessions.Remove(id);
		}

		public static long ToUnix(DateTime t)
		{
			return (long)(t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}
