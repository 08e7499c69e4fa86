// Stands in for the game's server: the Yorishiro tree. Fruit grows on the free positions of
// SPIRITS_TREE_NUTS_POS, one each minute, in the order of SPIRITS_TREE_NUTS_QUEUE; picked fruit is
// held and counts as the tree's exp; the tree levels up by SPIRITS_TREE and holds as many spirits
// as SPIRITS_TREE_ADD allows, of the units in SPIRITS_TREE_COLLECTION. A request that does not fit
// the tree as kept here answers YORITREE_RETURN_TITLE (the scene goes back to the title). A grave
// leaves fruit 60000 at position 0, where the client hangs it.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		const int TreeGrowSec = 60;
		const int SpiritsParamMax = 100;
		const uint GraveNuts = 60000;	// the fruit a grave leaves, at GravePos, as the client hangs it
		const int GravePos = 0;

		void RegisterTreeRoutes()
		{
			Add("/rtd/tree_login.php", TreeLogin);
			Add("/rtd/tree_get_nuts.php", TreeGetNuts);
			Add("/rtd/tree_levelup.php", TreeLevelup);
			Add("/rtd/tree_add_spirits.php", TreeAddSpirits);
			Add("/rtd/tree_convert_spirits.php", TreeConvertSpirits);
			Add("/rtd/tree_spirits_command.php", TreeSpiritsCommand);
			Add("/rtd/tree_spirits_dead.php", TreeSpiritsDead);
		}

		static Answer TreeOut(string why)
		{
			return Fail(Code.YORITREE_RETURN_TITLE, why);
		}

		void Grow(Tree t, DateTime now)
		{
			JsonArray positions = m_Data.Rows("SPIRITS_TREE_NUTS_POS");
			JsonArray queue = m_Data.Rows("SPIRITS_TREE_NUTS_QUEUE");
			if (queue.Count == 0) return;
			int grow = t.LastGrow == DateTime.MinValue ? positions.Count : (int)((now - t.LastGrow).TotalSeconds / TreeGrowSec);
			if (grow <= 0) return;
			t.LastGrow = t.LastGrow == DateTime.MinValue ? now : t.LastGrow.AddSeconds(grow * TreeGrowSec);
			foreach (JsonNode n in positions)
			{
				if (grow <= 0) break;
				int pos = Json.Int(n as JsonObject, "pos_id");
				if (t.PutNuts.Exists(x => x.PosId == pos)) continue;
				uint nuts = (uint)Json.Long(queue[(int)(t.QueueIndex % (uint)queue.Count)] as JsonObject, "nuts_id");
				t.QueueIndex++;
				t.PutNuts.Add(new TreeNuts { NutsId = nuts, Num = 1, PosId = pos });
				grow--;
			}
		}

		static JsonObject NutsJson(uint id, int num, int pos)
		{
			return new JsonObject { ["nuts_id"] = id, ["num"] = num, ["pos_id"] = pos };
		}

		static Answer TreeAnswer(Tree t, ulong addedId = 0, uint convertedUnit = 0)
		{
			JsonArray put = new JsonArray();
			foreach (TreeNuts n in t.PutNuts) put.Add(NutsJson(n.NutsId, n.Num, n.PosId));
			JsonArray have = new JsonArray();
			foreach (KeyValuePair<uint, int> h in t.HaveNuts) have.Add(NutsJson(h.Key, h.Value, 0));
			JsonArray spirits = new JsonArray();
			foreach (TreeSpirit s in t.Spirits)
			{
				spirits.Add(new JsonObject
				{
					["instance_id"] = s.InstanceId,
					["unit_id"] = s.UnitId,
					["pos_id"] = s.PosId,
					["action_id"] = s.ActionId,
					["param"] = s.Param,
					["is_dead"] = s.IsDead,
				});
			}
			return Ok(new JsonObject
			{
				["tree_level"] = t.Level,
				["tree_exp"] = t.Exp,
				["nuts_queue_index"] = t.QueueIndex,
				["put_nuts"] = put,
				["have_nuts"] = have,
				["spirits"] = spirits,
				["add_spirits_instance_id"] = addedId,
				["convert_unit_id"] = convertedUnit,
			});
		}

		TreeSpirit FindSpirit(Tree t, ulong id)
		{
			return t.Spirits.Find(s => s.InstanceId == id);
		}

		Answer TreeLogin(Call call)
		{
			Grow(call.User.Tree, call.Now);
			return TreeAnswer(call.User.Tree);
		}

		/// <summary>Each picked fruit must hang where the client says; it is then held and adds exp.</summary>
		Answer TreeGetNuts(Call call)
		{
			Tree t = call.User.Tree;
			JsonArray nuts = Json.Arr(call.Req, "get_nuts");
			foreach (JsonNode n in nuts ?? new JsonArray())
			{
				JsonObject o = n as JsonObject;
				int pos = Json.Int(o, "pos_id");
				uint id = (uint)Json.Long(o, "nuts_id");
				int num = Json.Int(o, "num");
				TreeNuts on = t.PutNuts.Find(x => x.PosId == pos && x.NutsId == id);
				if (on == null || num <= 0 || num > on.Num) return TreeOut("no such fruit on the tree");
				on.Num -= num;
				if (on.Num == 0) t.PutNuts.Remove(on);
				int have;
				t.HaveNuts.TryGetValue(id, out have);
				t.HaveNuts[id] = have + num;
				t.Exp += (uint)num;
			}
			Grow(t, call.Now);
			return TreeAnswer(t);
		}

		Answer TreeLevelup(Call call)
		{
			Tree t = call.User.Tree;
			JsonObject next = m_Data.Find("SPIRITS_TREE", "level", t.Level + 1);
			if (next == null || t.Exp < (uint)Json.Long(next, "exp")) return TreeOut("the tree can't level up");
			t.Level++;
			return TreeAnswer(t);
		}

		int SpiritsMax(Tree t)
		{
			int max = 0, best = 0;
			foreach (JsonNode n in m_Data.Rows("SPIRITS_TREE_ADD"))
			{
				int level = Json.Int(n as JsonObject, "level");
				if (level <= t.Level && level >= best)
				{
					best = level;
					max = Json.Int(n as JsonObject, "max");
				}
			}
			return max;
		}

		Answer TreeAddSpirits(Call call)
		{
			Tree t = call.User.Tree;
			uint unit = (uint)Json.Long(call.Req, "spirits_add_id");
			if (m_Data.Find("SPIRITS_TREE_COLLECTION", "unit_id", unit) == null) return TreeOut("no such spirit: " + unit);
			if (t.Spirits.Count >= SpiritsMax(t)) return TreeOut("the tree is full");
			int pos = 0;
			foreach (JsonNode n in m_Data.Rows("SPIRITS_TREE_CHIBI_POS"))
			{
				int p = Json.Int(n as JsonObject, "pos_id");
				if (!t.Spirits.Exists(s => s.PosId == p))
				{
					pos = p;
					break;
				}
			}
			TreeSpirit added = new TreeSpirit { InstanceId = t.NextSpiritId++, UnitId = unit, PosId = pos };
			t.Spirits.Add(added);
			return TreeAnswer(t, added.InstanceId);
		}

		/// <summary>A spirit becomes another unit; a grave (unit 0) turns into a fruit hung on the tree: added to one of its kind at its place, else in place of what hangs there.</summary>
		Answer TreeConvertSpirits(Call call)
		{
			Tree t = call.User.Tree;
			TreeSpirit s = FindSpirit(t, (ulong)Json.Long(call.Req, "instance_id"));
			uint unit = (uint)Json.Long(call.Req, "unit_id");
			if (s == null) return TreeOut("no such spirit");
			if (unit == 0)
			{
				if (!s.IsDead) return TreeOut("only a grave turns into fruit");
				t.Spirits.Remove(s);
				TreeNuts on = t.PutNuts.Find(x => x.PosId == GravePos);
				if (on != null && on.NutsId == GraveNuts) on.Num++;
				else
				{
					t.PutNuts.Remove(on);
					t.PutNuts.Add(new TreeNuts { NutsId = GraveNuts, Num = 1, PosId = GravePos });
				}
				return TreeAnswer(t);
			}
			if (s.IsDead || m_Data.Find("SPIRITS_TREE_COLLECTION", "unit_id", unit) == null) return TreeOut("can't become unit " + unit);
			s.UnitId = unit;
			return TreeAnswer(t, 0, unit);
		}

		Answer TreeSpiritsCommand(Call call)
		{
			Tree t = call.User.Tree;
			TreeSpirit s = FindSpirit(t, (ulong)Json.Long(call.Req, "instance_id"));
			uint action = (uint)Json.Long(call.Req, "action_id");
			if (s == null || s.IsDead || m_Data.Find("SPIRITS_TREE_ACTION", "action_id", action) == null) return TreeOut("can't give that command");
			s.ActionId = action;
			s.Param = Math.Min(SpiritsParamMax, s.Param + 1);
			return TreeAnswer(t);
		}

		Answer TreeSpiritsDead(Call call)
		{
			Tree t = call.User.Tree;
			TreeSpirit s = FindSpirit(t, (ulong)Json.Long(call.Req, "instance_id"));
			if (s == null || s.IsDead) return TreeOut("no such spirit");
			s.IsDead = true;
			s.ActionId = 0;
			return TreeAnswer(t);
		}
	}
}
