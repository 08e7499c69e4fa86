// Stands in for the game's server: the API of users, masters and level data, units, friends,
// presents and quests. Each handler reads its request's fields and the state, and answers with a
// code and a result in the shape the game's CommunicationRTD.Response* classes read.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public sealed partial class GameServer
	{
		const int SystemFlagMovedAway = 1;		// SYSTEM_FLAG.COM_SERIAL_USR
		const int NameMax = 12;
		const int ApRecoverSec = 300;
		const int FriendPointPerHelp = 10;	// to a player whose unit helped in another's quest

		void RegisterRoutes()
		{
			Add("/rtd/create_user.php", CreateUser, false);
			Add("/rtd/auth_user.php", AuthUser, false);
			Add("/rtd/login.php", Login);
			Add("/rtd/change_user_name.php", ChangeUserName);
			Add("/rtd/make_password.php", MakePassword);
			Add("/rtd/move_save_data.php", MoveSaveData);
			Add("/rtd/notify_tutorial_progress.php", NotifyTutorialProgress);

			Add("/rtd/get_master.php", GetMaster);
			Add("/rtd/get_level_data_master.php", GetLevelDataMaster);

			Add("/rtd/get_units.php", GetUnits);
			Add("/rtd/entry_tutorial_unit.php", EntryTutorialUnit);
			Add("/rtd/save_unit_favorite_flags.php", SaveUnitFavoriteFlags);
			Add("/rtd/get_unit_collection_flags.php", GetUnitCollectionFlags);

			Add("/rtd/get_friends.php", GetFriends);
			Add("/rtd/search_friend.php", SearchFriend);
			Add("/rtd/send_friend_request.php", SendFriendRequest);

			Add("/rtd/get_presents.php", GetPresents);
			Add("/rtd/post_review_present.php", PostReviewPresent);
			Add("/rtd/post_quest_challenge_reward.php", PostQuestChallengeReward);
			Add("/rtd/get_map_event_reward.php", GetMapEventReward);

			Add("/rtd/order_quest.php", OrderQuest);
			Add("/rtd/clear_quest3.php", ClearQuest);
			Add("/rtd/save_quest_new_flags.php", SaveQuestNewFlags);
			Add("/rtd/quest_area_new_flag.php", call => SaveNewFlags(call, "area_id", call.User.AreaNewFlags));
			Add("/rtd/quest_field_new_flag.php", call => SaveNewFlags(call, "field_id", call.User.FieldNewFlags));
			Add("/rtd/check_multiplay_maintenance.php", call => MultiMaintenance ? Fail(Code.MULTI_MAINTENANCE, "multiplay maintenance") : Ok(null));

			RegisterShopRoutes();
			RegisterTreeRoutes();
		}

		//****************************************
		// ユーザー
		//****************************************
		/// <summary>A name of 1 to 12 letters with no control or markup characters.</summary>
		static bool IsGoodName(string name)
		{
			if (string.IsNullOrWhiteSpace(name) || name.Length > NameMax) return false;
			foreach (char c in name)
			{
				if (char.IsControl(c) || char.IsSurrogate(c) || "<>&\"'\\[]".IndexOf(c) >= 0) return false;
			}
			return true;
		}

		Answer CreateUser(Call call)
		{
			string uuid = Json.Str(call.Req, "uuid");
			string name = Json.Str(call.Req, "user_name");
			int unitNo = Json.Int(call.Req, "unit_no");
			if (string.IsNullOrEmpty(uuid) || m_State.ByUuid.ContainsKey(uuid)) return Fail(Code.ERROR, "bad uuid");
			if (!IsGoodName(name)) return Fail(Code.NG_NAME, "the name can't be used");
			if (m_Data.Find("UNIT_MASTER", "id", unitNo) == null) return Fail(Code.ERROR, "no such unit: " + unitNo);

			User u = m_State.CreateUser(uuid, name.Trim(), call.Now);
			u.AddUnit(unitNo, 1);
			Answer a = Ok(PlayerJson(u, call.Now));
			a.Extra = new JsonObject { ["create_date"] = Json.Date(call.Now) };
			return a;
		}

		Answer AuthUser(Call call)
		{
			string uuid = Json.Str(call.Req, "uuid");
			uint id;
			bool movedAway = false;
			if (uuid == null || !m_State.ByUuid.TryGetValue(uuid, out id))
			{
				if (uuid == null || !m_State.MovedUuids.TryGetValue(uuid, out id)) return Fail(Code.INVAILD_USR, "unknown device");
				movedAway = true;
			}
			User u = m_State.Users[id];
			call.User = u;
			call.SessionId = m_State.NewSession(u, call.Now);
			u.LastPlay = call.Now;
			JsonObject player = PlayerJson(u, call.Now);
			if (movedAway) player["system_flag"] = SystemFlagMovedAway;
			return Ok(player);
		}

		Answer Login(Call call)
		{
			User u = call.User;
			// The helps since the last login: the other players' quest orders that named this player.
			int helps = 0;
			foreach (User other in m_State.Users.Values)
			{
				foreach (QuestOrder o in other.QuestOrders) if (o.HelperUserId == u.Id && o.Date > u.LastLogin) helps++;
			}
			int received = helps * FriendPointPerHelp;
			u.FriendPoint += received;
			DateTime today = call.Now.Date;
			bool newDay = u.LastLogin.Date < today;
			if (newDay)
			{
				u.SeqLoginDays = u.LastLogin.Date == today.AddDays(-1) ? u.SeqLoginDays + 1 : 1;
				u.LoginDays++;
			}
			u.LastLogin = call.Now;

			JsonArray collection = new JsonArray();
			foreach (KeyValuePair<int, int[]> c in u.Collection)
			{
				collection.Add(new JsonObject { ["unit_id"] = c.Key, ["status"] = c.Value[0], ["level"] = c.Value[1] });
			}
			return Ok(new JsonObject
			{
				["sv_local_now_date"] = Json.Date(call.Now),
				["login_days"] = u.LoginDays,
				["sequence_login_days"] = u.SeqLoginDays,
				["login_bonus"] = newDay,
				["review_bonus"] = u.ReviewBonus,
				["friend_point"] = u.FriendPoint,
				["received_friend_point"] = received,
				["help_count"] = helps,
				["quest_challenge_state"] = ChallengeJson(u),
				["quest_challenge_reward_state"] = RewardStateJson(u),
				["unit_collection"] = collection,
			});
		}

		Answer ChangeUserName(Call call)
		{
			string name = Json.Str(call.Req, "user_name");
			if (!IsGoodName(name)) return Fail(Code.NG_NAME, "the name can't be used");
			call.User.Name = name.Trim();
			return Ok(PlayerJson(call.User, call.Now));
		}

		Answer MakePassword(Call call)
		{
			const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 8; i++) sb.Append(chars[Random.Shared.Next(chars.Length)]);
			call.User.MovePassword = sb.ToString();
			return Ok(new JsonObject { ["password"] = call.User.MovePassword });
		}

		/// <summary>
		/// Moves the player of the id and password here: the player gets a new UUID for this
		/// device, and the old device learns on its next authorization that its save moved away.
		/// </summary>
		Answer MoveSaveData(Call call)
		{
			User target = m_State.FindUser((uint)Json.Long(call.Req, "move_user_id"));
			string password = Json.Str(call.Req, "password");
			if (target == null || target == call.User || target.MovePassword == null || target.MovePassword != password)
			{
				return Fail(Code.NO_USER, "no such user or wrong password");
			}
			m_State.ByUuid.Remove(target.Uuid);
			m_State.MovedUuids[target.Uuid] = target.Id;
			m_State.DropSessions(target.Id);
			target.Uuid = Guid.NewGuid().ToString();
			target.MovePassword = null;
			m_State.ByUuid[target.Uuid] = target.Id;
			return Ok(new JsonObject { ["user_id"] = target.Id, ["uuid"] = target.Uuid });
		}

		Answer NotifyTutorialProgress(Call call)
		{
			int progress = Json.Int(call.Req, "progress", -1);
			if (progress < 0 || progress > 30) return Fail(Code.ERROR, "bad progress");
			call.User.TutorialFlags |= 1 << progress;
			return Ok(PlayerJson(call.User, call.Now));
		}

		/// <summary>
		/// The player's status as ComPlayerData; stamina recovers one point each 300 s, and
		/// remaining_sec is the time to the next point (0 when full).
		/// </summary>
		JsonObject PlayerJson(User u, DateTime now)
		{
			long unix = ServerState.ToUnix(now);
			if (u.ActionPoint >= u.MaxActionPoint)
			{
				u.ApRecover = unix;
			}
			else
			{
				long steps = (unix - u.ApRecover) / ApRecoverSec;
				if (steps > 0)
				{
					u.ActionPoint = (int)Math.Min(u.MaxActionPoint, u.ActionPoint + steps);
					u.ApRecover = u.ActionPoint >= u.MaxActionPoint ? unix : u.ApRecover + steps * ApRecoverSec;
				}
			}
			int remaining = u.ActionPoint >= u.MaxActionPoint ? 0 : (int)(ApRecoverSec - (unix - u.ApRecover));

			int expCur = 0, expNext = 0;
			JsonObject rank = m_Data.Find("USER_RANK_MASTER", "rank", u.Rank);
			JsonObject next = m_Data.Find("USER_RANK_MASTER", "rank", u.Rank + 1);
			if (rank != null) expCur = u.Exp - Json.Int(rank, "exp");
			if (rank != null && next != null) expNext = Json.Int(next, "exp") - Json.Int(rank, "exp");

			return new JsonObject
			{
				["user_id"] = u.Id,
				["user_name"] = u.Name,
				["action_point"] = u.ActionPoint,
				["max_action_point"] = u.MaxActionPoint,
				["action_point_recover"] = u.ApRecover,
				["game_money"] = u.Money,
				["total_paid_point"] = u.Quartz,
				["paid_point"] = u.PaidPoint,
				["free_paid_point"] = u.FreePoint,
				["payment_total"] = u.PaymentTotal,
				["friend_point"] = u.FriendPoint,
				["rank"] = u.Rank,
				["exp"] = u.Exp,
				["exp_cur"] = expCur,
				["exp_next"] = expNext,
				["max_unit"] = u.MaxUnit,
				["max_cost"] = u.MaxCost,
				["max_friend"] = u.MaxFriend,
				["max_accessory"] = u.MaxAccessory,
				["login_days"] = u.LoginDays,
				["sequence_login_days"] = u.SeqLoginDays,
				["tutorial_flags"] = u.TutorialFlags,
				["quest_clear_flags"] = Json.Bytes(u.ClearFlags),
				["quest_new_flags"] = Json.Bytes(u.NewFlags),
				["quest_challenge_state"] = ChallengeJson(u),
				["quest_challenge_reward_state"] = RewardStateJson(u),
				["remaining_sec"] = remaining,
				["system_flag"] = 0,
			};
		}

		static JsonArray ChallengeJson(User u)
		{
			JsonArray a = new JsonArray();
			foreach (KeyValuePair<(int Quest, int Challenge), int> c in u.Challenges)
			{
				a.Add(new JsonObject { ["quest_id"] = c.Key.Quest, ["challenge_id"] = c.Key.Challenge, ["state"] = c.Value });
			}
			return a;
		}

		static JsonArray RewardStateJson(User u)
		{
			JsonArray a = new JsonArray();
			foreach (KeyValuePair<int, int> r in u.RewardState) a.Add(new JsonObject { ["reward_id"] = r.Key, ["state"] = r.Value });
			return a;
		}

		//****************************************
		// マスター
		//****************************************
		/// <summary>
		/// Each asked master: its hash and whether the client's differs, and (unless only the
		/// hashes were asked) its rows; JSON or MessagePack as response_use_json says.
		/// </summary>
		Answer GetMaster(Call call)
		{
			JsonArray list = Json.Arr(call.Req, "get_data_list");
			if (list == null) return Fail(Code.ERROR, "no get_data_list");
			bool hashOnly = Json.Str(call.Req, "compare_hash_only") == "true";
			JsonArray result = new JsonArray();
			foreach (JsonNode n in list)
			{
				JsonObject item = n as JsonObject;
				int type = Json.Int(item, "type", -1);
				string name = ServerData.MasterName(type);
				if (name == null) return Fail(Code.ERROR, "no such master: " + type);
				string hash = m_Data.MasterHash(name);
				JsonObject entry = new JsonObject
				{
					["type"] = type,
					["hash"] = hash,
					["changed"] = Json.Str(item, "hash") != hash,
				};
				if (!hashOnly) entry["data_list"] = m_Data.Rows(name).DeepClone();
				result.Add(entry);
			}
			call.UseMsgPack = Json.Str(call.Req, "response_use_json") == "false";
			return Ok(result);
		}

		Answer GetLevelDataMaster(Call call)
		{
			JsonObject list = Json.Obj(call.Req, "get_level_list");
			int id = Json.Int(list, "level_data_id", -1);
			JsonObject level = m_Data.Level(id);
			if (level == null) return Fail(Code.ERROR, "no level data: " + id);
			call.UseMsgPack = Json.Str(call.Req, "response_use_json") == "false";
			return Ok(level);
		}

		//****************************************
		// ユニット
		//****************************************
		Answer GetUnits(Call call)
		{
			User u = call.User;
			JsonArray units = new JsonArray();
			foreach (Unit x in u.Units)
			{
				int member = 0;
				if (u.Parties.Count > u.ActiveParty) member = Array.IndexOf(u.Parties[u.ActiveParty], x.InstanceId) + 1;
				units.Add(new JsonObject
				{
					["instance_id"] = x.InstanceId,
					["unit_id"] = x.UnitId,
					["member_id"] = member,
					["level"] = x.Level,
					["exp"] = x.Exp,
					["attribute_exp"] = 0,
					["bonus_limit"] = 0,
					["bonus_life"] = 0,
					["bonus_attack"] = 0,
					["bonus_heal"] = 0,
				});
			}
			JsonArray parties = new JsonArray();
			foreach (ulong[] p in u.Parties)
			{
				JsonArray ids = new JsonArray();
				foreach (ulong id in p) ids.Add(id);
				parties.Add(new JsonObject { ["instanceIds"] = ids });
			}
			return Ok(new JsonObject
			{
				["unit_list"] = units,
				["party_info"] = new JsonObject { ["active_party"] = u.ActiveParty, ["party"] = parties },
			});
		}

		Answer EntryTutorialUnit(Call call)
		{
			int unitId = Json.Int(call.Req, "unit_id");
			if (m_Data.Find("UNIT_MASTER", "id", unitId) == null) return Fail(Code.ERROR, "no such unit: " + unitId);
			call.User.AddUnit(unitId, 1);
			return Ok(PlayerJson(call.User, call.Now));
		}

		Answer SaveUnitFavoriteFlags(Call call)
		{
			JsonArray flags = Json.Arr(call.Req, "flags");
			if (flags == null) return Fail(Code.ERROR, "no flags");
			foreach (JsonNode n in flags)
			{
				ulong id = (ulong)Json.Long(n as JsonObject, "instance_id");
				foreach (Unit x in call.User.Units) if (x.InstanceId == id) x.Favorite = Json.Int(n as JsonObject, "flag");
			}
			return Ok(null);
		}

		Answer GetUnitCollectionFlags(Call call)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<int, int[]> c in call.User.Collection)
			{
				list.Add(new JsonObject { ["unit_id"] = c.Key, ["status"] = c.Value[0], ["level"] = c.Value[1] });
			}
			return Ok(new JsonObject { ["unit_collection"] = list });
		}

		//****************************************
		// フレンド
		//****************************************
		JsonObject FriendJson(User f, int status, DateTime now)
		{
			Unit leader = f.Leader();
			JsonObject o = new JsonObject
			{
				["user_id"] = f.Id,
				["user_name"] = f.Name,
				["rank"] = f.Rank,
				["last_play_date"] = Json.Date(f.LastPlay.ToUniversalTime()),
				["unit_id"] = leader == null ? 0 : leader.UnitId,
				["unit_level"] = leader == null ? 0 : leader.Level,
				["unit_bonus_life"] = 0,
				["unit_bonus_attack"] = 0,
				["unit_bonus_heal"] = 0,
				["equip_acce"] = new JsonArray(),
			};
			if (status >= 0)
			{
				o["friend_status"] = status;
				o["invite_flag"] = 0;
				o["update_date"] = Json.Date(now);
			}
			return o;
		}

		Answer GetFriends(Call call)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<uint, int> f in call.User.Friends)
			{
				User other = m_State.FindUser(f.Key);
				if (other != null) list.Add(FriendJson(other, f.Value, call.Now));
			}
			return Ok(list);
		}

		Answer SearchFriend(Call call)
		{
			User other = m_State.FindUser((uint)Json.Long(call.Req, "user_id"));
			if (other == null || other == call.User) return Fail(Code.NO_USER, "no such user");
			return Ok(FriendJson(other, -1, call.Now));
		}

		Answer SendFriendRequest(Call call)
		{
			User me = call.User;
			User other = m_State.FindUser((uint)Json.Long(call.Req, "user_id"));
			if (other == null || other == me) return Fail(Code.NO_USER, "no such user");
			if (me.Friends.ContainsKey(other.Id)) return Fail(Code.ALREADY_FRIEND, "already a friend or asked");
			if (me.Friends.Count >= me.MaxFriend || other.Friends.Count >= other.MaxFriend) return Fail(Code.FRIEND_OVER, "too many friends");
			me.Friends[other.Id] = 1;
			other.Friends[me.Id] = 2;
			return Ok(null);
		}

		//****************************************
		// プレゼント・報酬
		//****************************************
		Answer GetPresents(Call call)
		{
			JsonArray list = new JsonArray();
			foreach (Present p in call.User.Presents)
			{
				list.Add(new JsonObject
				{
					["send_user_id"] = p.SendUserId,
					["send_user_name"] = p.SendUserName,
					["date"] = Json.Date(p.Date),
					["open_limit"] = 0,
					["present_type"] = p.Type,
					["present_param_0"] = p.Param0,
					["present_param_1"] = p.Param1,
				});
			}
			return Ok(list);
		}

		static void Give(User u, int type, uint param0, uint param1, DateTime now)
		{
			u.Presents.Add(new Present { SendUserId = 0, SendUserName = "", Date = now, Type = type, Param0 = param0, Param1 = param1 });
		}

		/// <summary>Five quartz to the present box, once.</summary>
		Answer PostReviewPresent(Call call)
		{
			if (call.User.ReviewBonus) return Fail(Code.ERROR, "the review bonus was already given");
			call.User.ReviewBonus = true;
			Give(call.User, 1, 5, 0, call.Now);
			return Ok(PlayerJson(call.User, call.Now));
		}

		/// <summary>
		/// The reward of a challenge, once, to the present box; RESTART when the client's masters
		/// are older than the server's.
		/// </summary>
		Answer PostQuestChallengeReward(Call call)
		{
			JsonObject hashes = Json.Obj(call.Req, "hashes");
			if (hashes != null)
			{
				foreach (KeyValuePair<string, JsonNode> h in hashes)
				{
					int type;
					string name = int.TryParse(h.Key, out type) ? ServerData.MasterName(type) : null;
					if (name != null && Json.Str(hashes, h.Key) != m_Data.MasterHash(name)) return Fail(Code.RESTART, "masters changed");
				}
			}
			int rewardId = Json.Int(call.Req, "reward_id", -1);
			JsonObject reward = m_Data.Find("QUEST_CHALLENGE_REWARD_MASTER", "id", rewardId);
			if (reward == null) return Fail(Code.ERROR, "no such reward: " + rewardId);
			if (!call.User.RewardState.ContainsKey(rewardId))
			{
				call.User.RewardState[rewardId] = 1;
				Give(call.User, Json.Int(reward, "present_type"), (uint)Json.Long(reward, "present_param_0"), (uint)Json.Long(reward, "present_param_1"), call.Now);
			}
			return Ok(new JsonObject { ["quest_challenge_reward_state"] = RewardStateJson(call.User) });
		}

		/// <summary>The event's reward (its master's present) to the present box per visit, up to the event's limit.</summary>
		Answer GetMapEventReward(Call call)
		{
			uint id = (uint)Json.Long(call.Req, "map_event_id");
			JsonObject ev = m_Data.Find("MAP_EVENT_MASTER", "id", id);
			if (ev == null) return Fail(Code.ERROR, "no such map event: " + id);
			int count;
			call.User.MapEventCount.TryGetValue(id, out count);
			bool limited = Json.Int(ev, "event_type") == 1;
			if (!limited || count < Json.Int(ev, "max_count"))
			{
				call.User.MapEventCount[id] = count + 1;
				Give(call.User, Json.Int(ev, "present_type"), (uint)Json.Long(ev, "present_param_0"), (uint)Json.Long(ev, "present_param_1"), call.Now);
			}
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<uint, int> c in call.User.MapEventCount) list.Add(new JsonObject { ["id"] = c.Key, ["count"] = c.Value });
			return Ok(list);
		}

		//****************************************
		// クエスト
		//****************************************
		Answer OrderQuest(Call call)
		{
			int questId = Json.Int(call.Req, "quest_id");
			if (m_Data.Find("QUEST_MASTER", "id", questId) == null) return Fail(Code.ERROR, "no such quest: " + questId);
			int helper = Json.Int(call.Req, "helper_user_id");
			if (helper != 0 && m_State.FindUser((uint)helper) == null) return Fail(Code.NO_USER, "no such helper");
			// The quest's stamina (its row's ap; none given, none spent), after what has recovered.
			JsonObject quest = m_Data.Find("QUEST_MASTER", "id", questId);
			int ap = Json.Int(quest, "ap");
			PlayerJson(call.User, call.Now);
			if (call.User.ActionPoint < ap) return Fail(Code.ERROR, "not enough stamina");
			// A map event's quest (its row's map_event_id) spends one of the event's tries.
			uint ev = (uint)Json.Long(quest, "map_event_id");
			int tries;
			call.User.MapEventCount.TryGetValue(ev, out tries);
			JsonObject evRow = m_Data.Find("MAP_EVENT_MASTER", "id", ev);
			if (evRow != null && Json.Int(evRow, "event_type") == 1 && tries >= Json.Int(evRow, "max_count")) return Fail(Code.ERROR, "no tries left");
			if (ev != 0) call.User.MapEventCount[ev] = tries + 1;
			call.User.ActionPoint -= ap;
			call.User.QuestOrders.Add(new QuestOrder { QuestId = questId, HelperUserId = helper, HelperUnitId = Json.Int(call.Req, "helper_unit_id"), Date = call.Now });
			return Ok(new JsonObject
			{
				["enemy_info"] = EnemyInfo(questId),
				["player"] = PlayerJson(call.User, call.Now),
			});
		}

		/// <summary>
		/// A cleared quest, which must be the last one ordered: its clear flag (the quest's flag_no) is
		/// set, and the enemies its order placed give their masters' soul_pt as exp and gold_pt as
		/// money; the rank rises while the exp reaches the next rank's.
		/// </summary>
		Answer ClearQuest(Call call)
		{
			int questId = Json.Int(call.Req, "quest_id");
			JsonObject quest = m_Data.Find("QUEST_MASTER", "id", questId);
			List<QuestOrder> orders = call.User.QuestOrders;
			if (quest == null || orders.Count == 0 || orders[orders.Count - 1].QuestId != questId) return Fail(Code.ERROR, "quest not ordered: " + questId);
			int bit = Json.Int(quest, "flag_no");
			if (bit >= 0 && bit < call.User.ClearFlags.Length * 8) call.User.ClearFlags[bit >> 3] |= (byte)(1 << (bit & 7));
			int exp = 0, money = 0;
			foreach (JsonNode e in EnemyInfo(questId))
			{
				JsonObject cell = (JsonObject)e;
				JsonObject master = m_Data.Find("ENEMY_UNIT_MASTER", "id", m_Data.CellMap(questId)[Json.Int(cell, "x")][Json.Int(cell, "y")] & 31);
				exp += Json.Int(master, "soul_pt");
				money += Json.Int(master, "gold_pt");
			}
			// The challenges the play met, those of this quest.
			foreach (JsonNode c in Json.Arr(call.Req, "challenge_id") ?? new JsonArray())
			{
				int id = (int)c;
				if (id != 0 && (id == Json.Int(quest, "challenge_id_0") || id == Json.Int(quest, "challenge_id_1") || id == Json.Int(quest, "challenge_id_2"))) call.User.Challenges[(questId, id)] = 1;
			}
			call.User.Exp += exp;
			call.User.Money += money;
			for (JsonObject next; (next = m_Data.Find("USER_RANK_MASTER", "rank", call.User.Rank + 1)) != null && call.User.Exp >= Json.Int(next, "exp");) call.User.Rank++;
			return Ok(new JsonObject { ["get_exp"] = exp, ["get_money"] = money, ["player"] = PlayerJson(call.User, call.Now) });
		}

		/// <summary>
		/// The enemies a quest order places: each cell of the quest's map whose enemy (bits 0-4, 1-23)
		/// is in the enemy table its level data uses, shown, with the rewards its enemy master gives.
		/// </summary>
		JsonArray EnemyInfo(int questId)
		{
			JsonArray list = new JsonArray();
			JsonObject level = m_Data.Level(questId);
			if (level == null) return list;
			HashSet<int> placed = new HashSet<int>();
			foreach (JsonNode t in Json.Arr(level, "enemy_table_master") ?? new JsonArray())
			{
				if (Json.Int(t as JsonObject, "id") != Json.Int(level, "enemy_table_id")) continue;
				foreach (JsonNode e in Json.Arr(t as JsonObject, "enemies") ?? new JsonArray()) placed.Add(Json.Int(e as JsonObject, "enemy_id"));
			}
			List<int[]> map = m_Data.CellMap(questId);
			for (int x = 0; x < map.Count; x++)
			{
				for (int y = 0; y < map[x].Length; y++)
				{
					int enemy = map[x][y] & 31;
					if (enemy == 0 || enemy >= 24 || !placed.Contains(enemy)) continue;
					JsonObject master = m_Data.Find("ENEMY_UNIT_MASTER", "id", enemy) ?? new JsonObject();
					list.Add(new JsonObject
					{
						["x"] = x, ["y"] = y, ["flag"] = true,
						["unit_exp"] = Json.Int(master, "unit_exp"), ["unit_attack"] = Json.Int(master, "unit_attack"), ["unit_life"] = Json.Int(master, "unit_life"),
					});
				}
			}
			return list;
		}

		/// <summary>Each quest's NEW flag goes to its bit (the quest's flag_no) in quest_new_flags.</summary>
		Answer SaveQuestNewFlags(Call call)
		{
			JsonArray flags = Json.Arr(call.Req, "flags");
			if (flags == null) return Fail(Code.ERROR, "no flags");
			foreach (JsonNode n in flags)
			{
				JsonObject quest = m_Data.Find("QUEST_MASTER", "id", Json.Long(n as JsonObject, "quest_id"));
				if (quest == null) continue;
				int bit = Json.Int(quest, "flag_no");
				if (bit < 0 || bit >= call.User.NewFlags.Length * 8) continue;
				if (Json.Int(n as JsonObject, "flag") != 0) call.User.NewFlags[bit >> 3] |= (byte)(1 << (bit & 7));
				else call.User.NewFlags[bit >> 3] &= (byte)~(1 << (bit & 7));
			}
			return Ok(null);
		}

		static Answer SaveNewFlags(Call call, string idKey, Dictionary<uint, int> store)
		{
			JsonArray flags = Json.Arr(call.Req, "flags");
			if (flags == null) return Fail(Code.ERROR, "no flags");
			foreach (JsonNode n in flags) store[(uint)Json.Long(n as JsonObject, idKey)] = Json.Int(n as JsonObject, "flag");
			return Ok(null);
		}
	}
}
