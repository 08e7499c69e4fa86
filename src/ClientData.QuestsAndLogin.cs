using System;
using System.Collections.Generic;
using UnityEngine;

using MasterDataRTD;
using CommunicationRTD;

/// <summary>
/// ClientData's lookups in the master lists (quests, areas, talks, ranks, map events, enemies),
/// quest clear and tutorial flags, challenge rewards, login and login bonuses, quartz of the shop
/// products, party helpers and the storing of downloaded master data.
/// </summary>
public partial class ClientData
{
	// 通常クエストのパーティ人数(メンバー3 + ヘルパー)
	private const int PARTY_MAX_DEFAULT = 4;

	// v9.90.0 メインパート最終クエスト
	private const int LAST_QUEST_ID_V990 = 9900;

	// 旧チュートリアルの最初のクエスト(選んだユニット毎)
	private static readonly int[] OLD_TUTORIAL_1_QUEST_IDS = { 80003, 80006, 80007, 80008 };

	// 連続ログインボーナスの日数(1から7)
	private const int SEQ_LOGIN_BONUS_DAYS = 7;

	/// <summary>
	/// What one row of the sequential login bonus master gives (SequenceLoginBonusMaster.bonus_type).
	/// </summary>
	private enum SEQ_LOGIN_BONUS_TYPE
	{
		NONE = 0,
		LIFE,			// 体力
		ATTACK,			// 攻撃力
		HEAL,			// 回復力
		FRIEND_POINT,	// フレンドポイント
		STAMINA_HALF,	// スタミナ半分
		DOUBLE_MONEY,	// お金2倍
		DOUBLE_EXP,		// 経験値2倍
		DOUBLE_SOUL,	// 魂2倍
		DOUBLE_DROP,	// ドロップ2倍
	}

	// m_QuestDictAll を作った元のマスター
	private static MasterDataRTD.QuestMaster[] m_QuestDictSource = null;

	//============================================================
	// パーティ

	/// <summary>
	/// Runs the action for each of the first num slots of m_UnitParty that hold a unit with a
	/// master row.
	/// </summary>
	public static void ForEachUnit(Action action, int num)
	{
		if (action == null)
		{
			return;
		}
		int count = Math.Min(num, m_UnitParty.Count);
		for (int i = 0; i < count; i++)
		{
			UnitParty unitPt = m_UnitParty[i];
			if (unitPt == null || unitPt.unit == null || unitPt.unit.master == null)
			{
				continue;
			}
			action(unitPt);
		}
	}

	/// <summary>
	/// HP support in percent: the largest life rate of each destiny skill kind in the party (num of
	/// DEST_1ST_ADDUP, DEST_2ND_ADDUP and DEST_3RD_ADDUP) plus the login bonus life rate.
	/// </summary>
	public static int GetLifeSupport(List<UnitParty> party, int num)
	{
		if (party.Count < num)
		{
			num = party.Count;
		}
		int rate1st = 0;
		int rate2nd = 0;
		int rate3rd = 0;
		for (int i = 0; i < num; i++)
		{
			if (party[i] == null || party[i].unit == null || party[i].unit.master == null || party[i].unit.partySkill == null)
			{
				continue;
			}
			MasterDataRTD.PartySkillMaster skill = party[i].unit.partySkill;
			if (skill.type == (byte)PARTY_SKILL_TYPE.DEST_1ST_ADDUP)
			{
				rate1st = Math.Max(rate1st, skill.num);
			}
			else if (skill.type == (byte)PARTY_SKILL_TYPE.DEST_2ND_ADDUP)
			{
				rate2nd = Math.Max(rate2nd, skill.num);
			}
			else if (skill.type == (byte)PARTY_SKILL_TYPE.DEST_3RD_ADDUP)
			{
				rate3rd = Math.Max(rate3rd, skill.num);
			}
		}
		return rate1st + rate2nd + rate3rd + m_ExtLife.rate;
	}

	/// <summary>
	/// Party size of the selected quest, helper included (its pt_num, at most PartyMemberMax); 4
	/// when no quest is selected or it gives none.
	/// </summary>
	public static int GetPartyMaxInSelectedQuest()
	{
		if (m_SelectedQuest == null || m_SelectedQuest.pt_num <= 0)
		{
			return PARTY_MAX_DEFAULT;
		}
		return Math.Min(m_SelectedQuest.pt_num, GlobalDefines.PartyMemberMax);
	}

	/// <summary>
	/// The friend's or helper's unit in the party, or null.
	/// </summary>
	public static MasterDataRTD.UnitData GetFriendUnit()
	{
		for (int i = 0; i < m_UnitParty.Count; i++)
		{
			UnitParty unitPt = m_UnitParty[i];
			if (unitPt == null || unitPt.unit == null)
			{
				continue;
			}
			if (unitPt.kind == UnitParty.E_KIND.FRIEND || unitPt.kind == UnitParty.E_KIND.HELPER)
			{
				return unitPt.unit;
			}
		}
		return null;
	}

	/// <summary>
	/// A party info of one active party, before the server has sent one: the owned units (if any)
	/// sit in the slot of their member_id.
	/// </summary>
	public static void CreateDummyPartyInfo()
	{
		MasterDataRTD.PartyInfo info = new MasterDataRTD.PartyInfo();
		info.active_party = 0;
		info.party = new MasterDataRTD.PartyInfo.Party[1];
		info.party[0] = new MasterDataRTD.PartyInfo.Party();
		info.party[0].instanceIds = new ulong[GlobalDefines.PartyMemberMax - 1];
		if (m_PlayerUnits != null)
		{
			for (int i = 0; i < m_PlayerUnits.Count; i++)
			{
				MasterDataRTD.UnitData unit = m_PlayerUnits[i];
				if (unit != null && 1 <= unit.member_id && unit.member_id <= info.party[0].instanceIds.Length)
				{
					info.party[0].instanceIds[unit.member_id - 1] = unit.instance_id;
				}
			}
		}
		m_PartyInfo = info;
	}

	/// <summary>
	/// Takes off every accessory the unit wears and recomputes its stats.
	/// </summary>
	public static void UnEquipAllAccessory(ulong instance_id)
	{
		MasterDataRTD.UnitData unit = GetUnitData(instance_id);
		if (unit == null || unit.accessories == null)
		{
			return;
		}
		for (int i = 0; i < unit.accessories.Length; i++)
		{
			unit.accessories[i] = null;
		}
		unit.SetMasterRecord();
	}

	/// <summary>
	/// True when the user is on the friend list (not applying or applied to).
	/// </summary>
	public static bool IsFriend(uint user_id)
	{
		if (m_Friends == null)
		{
			return false;
		}
		for (int i = 0; i < m_Friends.Count; i++)
		{
			if (m_Friends[i] != null && m_Friends[i].user_id == user_id)
			{
				return true;
			}
		}
		return false;
	}

	//============================================================
	// マスター参照

	/// <summary>
	/// The whole quest master; an empty list before it is loaded.
	/// </summary>
	public static MasterDataRTD.QuestMaster[] GetQuestMaster()
	{
		if (m_QuestMaster == null)
		{
			return new MasterDataRTD.QuestMaster[0];
		}
		return m_QuestMaster;
	}

	/// <summary>
	/// The quest of an id, or null. The lookup table is rebuilt whenever m_QuestMaster is replaced.
	/// </summary>
	public static MasterDataRTD.QuestMaster GetQuestMaster(int id)
	{
		if (m_QuestMaster == null)
		{
			return null;
		}
		if (m_QuestDictAll == null || m_QuestDictSource != m_QuestMaster)
		{
			m_QuestDictAll = new Dictionary<int, MasterDataRTD.QuestMaster>(m_QuestMaster.Length);
			for (int i = 0; i < m_QuestMaster.Length; i++)
			{
				if (m_QuestMaster[i] != null && !m_QuestDictAll.ContainsKey(m_QuestMaster[i].id))
				{
					m_QuestDictAll.Add(m_QuestMaster[i].id, m_QuestMaster[i]);
				}
			}
			m_QuestDictSource = m_QuestMaster;
		}
		MasterDataRTD.QuestMaster quest;
		if (m_QuestDictAll.TryGetValue(id, out quest))
		{
			return quest;
		}
		return null;
	}

	public static MasterDataRTD.QuestAreaMaster GetQuestAreaMaster(uint id)
	{
		if (m_QuestAreaMaster == null)
		{
			return null;
		}
		for (int i = 0; i < m_QuestAreaMaster.Length; i++)
		{
			if (m_QuestAreaMaster[i] != null && m_QuestAreaMaster[i].id == id)
			{
				return m_QuestAreaMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.QuestFieldMaster GetQuestFieldMaster(uint id)
	{
		if (m_QuestFieldMaster == null)
		{
			return null;
		}
		for (int i = 0; i < m_QuestFieldMaster.Length; i++)
		{
			if (m_QuestFieldMaster[i] != null && m_QuestFieldMaster[i].id == id)
			{
				return m_QuestFieldMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.QuestWorldMaster GetQuestWorldMaster(uint id)
	{
		if (m_QuestWorldMaster == null)
		{
			return null;
		}
		for (int i = 0; i < m_QuestWorldMaster.Length; i++)
		{
			if (m_QuestWorldMaster[i] != null && m_QuestWorldMaster[i].id == id)
			{
				return m_QuestWorldMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.MapEventMaster GetMapEventMaster(uint id)
	{
		if (m_MapEventMaster == null)
		{
			return null;
		}
		for (int i = 0; i < m_MapEventMaster.Length; i++)
		{
			if (m_MapEventMaster[i] != null && m_MapEventMaster[i].id == id)
			{
				return m_MapEventMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// How many times the player has taken part in a map event; 0 when there is no record.
	/// </summary>
	public static int GetMapEventCount(uint id)
	{
		if (m_MapEventCount == null)
		{
			return 0;
		}
		for (int i = 0; i < m_MapEventCount.Length; i++)
		{
			if (m_MapEventCount[i] != null && m_MapEventCount[i].id == id)
			{
				return m_MapEventCount[i].count;
			}
		}
		return 0;
	}

	/// <summary>
	/// One more try of a map event (none for 0), as the server counts the order of its quest.
	/// </summary>
	public static void AddMapEventCount(uint id)
	{
		if (id == 0)
		{
			return;
		}
		List<MapEventCount> counts = new List<MapEventCount>(m_MapEventCount ?? new MapEventCount[0]);
		MapEventCount count = counts.Find(c => c != null && c.id == id);
		if (count == null)
		{
			count = new MapEventCount { id = id };
			counts.Add(count);
			m_MapEventCount = counts.ToArray();
		}
		count.count++;
	}

	public static MasterDataRTD.TalkDialogHeaderMaster GetTalkDialogHeaderMaster(uint id)
	{
		if (m_TalkDialogHeaderMaster == null)
		{
			return null;
		}
		for (int i = 0; i < m_TalkDialogHeaderMaster.Length; i++)
		{
			if (m_TalkDialogHeaderMaster[i] != null && m_TalkDialogHeaderMaster[i].id == id)
			{
				return m_TalkDialogHeaderMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Id of the first talk played on a condition for a target (a world or field id); 0 for none.
	/// </summary>
	public static uint GetTalkDialogHeaderMasterID(UITalk.eTalkCondition condition, uint id)
	{
		if (m_TalkDialogHeaderMaster == null)
		{
			return 0;
		}
		for (int i = 0; i < m_TalkDialogHeaderMaster.Length; i++)
		{
			MasterDataRTD.TalkDialogHeaderMaster master = m_TalkDialogHeaderMaster[i];
			if (master != null && master.condition == (int)condition && master.condition_id == id)
			{
				return master.id;
			}
		}
		return 0;
	}

	public static MasterDataRTD.UserRankMaster[] GetUserRankMaster()
	{
		return m_UserRankMaster;
	}

	/// <summary>
	/// The enemy of an enemy unit id, made from its master row once and kept in m_Enemies; null
	/// when there is no such row.
	/// </summary>
	public static EnemyData GetEnemyData(int enemy_id)
	{
		if (m_Enemies == null)
		{
			m_Enemies = new Dictionary<int, EnemyData>();
		}
		EnemyData enemyData;
		if (m_Enemies.TryGetValue(enemy_id, out enemyData))
		{
			return enemyData;
		}
		if (m_EnemyUnitMaster == null)
		{
			return null;
		}
		MasterDataRTD.EnemyUnitMaster master = GetEnemyUnitMasterRecord(enemy_id);
		if (master == null)
		{
			return null;
		}
		enemyData = new EnemyData(master);
		m_Enemies.Add(enemy_id, enemyData);
		return enemyData;
	}

	/// <summary>
	/// Asks for the icons of every unit in the unit master.
	/// </summary>
	public static void ReadyIcons()
	{
		if (m_UnitMaster == null)
		{
			return;
		}
		for (int i = 0; i < m_UnitMaster.Length; i++)
		{
			if (m_UnitMaster[i] != null)
			{
				m_UnitMaster[i].ReadyIcons();
			}
		}
	}

	//============================================================
	// クエスト選択・クリアフラグ

	/// <summary>
	/// Selects an area of the quest list (area master group).
	/// </summary>
	public static void SetQuestAreaID(uint id)
	{
		m_QuestAreaID = id;
		m_QuestGroupType = eQuestGroup.AREA_MASTER;
	}

	/// <summary>
	/// Selects a map event (map event master group).
	/// </summary>
	public static void SetMapEventID(uint id)
	{
		m_MapEventID = id;
		m_QuestGroupType = eQuestGroup.MAPEVENT_MASTER;
	}

	/// <summary>
	/// Clear flag of a flag number: bit flag_no%8 of byte flag_no/8 of the player's clear flags.
	/// </summary>
	public static bool GetQuestClearFlag(int flag_no)
	{
		if (m_ComPlayerData == null || m_ComPlayerData.quest_clear_flags == null || flag_no < 0)
		{
			return false;
		}
		int index = flag_no / 8;
		if (index >= m_ComPlayerData.quest_clear_flags.Length)
		{
			return false;
		}
		return (m_ComPlayerData.quest_clear_flags[index] & (1 << (flag_no % 8))) != 0;
	}

	/// <summary>
	/// True when the quest of an id has been cleared.
	/// </summary>
	public static bool GetClearQuest(int quest_id)
	{
		MasterDataRTD.QuestMaster quest = GetQuestMaster(quest_id);
		if (quest == null)
		{
			return false;
		}
		return GetQuestClearFlag(quest.flag_no);
	}

	/// <summary>
	/// True when the selected quest is one of the tutorial quests the app carries.
	/// </summary>
	public static bool IsTutorialQuest()
	{
		if (m_SelectedQuest == null)
		{
			return false;
		}
		return Array.IndexOf(GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID, m_SelectedQuest.id) >= 0;
	}

	/// <summary>
	/// True when the selected quest is a tutorial quest not yet cleared: only then its tutorial runs
	/// (a cleared one plays as an ordinary quest).
	/// </summary>
	public static bool IsUnclearedTutorialQuest()
	{
		return IsTutorialQuest() && !GetQuestClearFlag(m_SelectedQuest.flag_no);
	}

	public static bool IsLastQuest()
	{
		return m_SelectedQuest != null && m_SelectedQuest.id == LAST_QUEST_ID_V990;
	}

	/// <summary>
	/// Selects a tutorial quest. A party not set yet (no unit in the active party) is seated from
	/// the owned units first; a new user, who holds none yet, gets the party of the starter chosen.
	/// </summary>
	public static void LD_SetupTutorialQuest(int quest_id)
	{
		m_SelectedQuest = GetQuestMaster(quest_id);
		m_SelectedMultiQuest = null;
		m_QuestGroupType = eQuestGroup.AREA_MASTER;
		if (m_SelectedQuest == null)
		{
			Debug.LogError(">Tutorial quest not found : " + quest_id);
		}

		bool emptyParty = true;
		if (m_PartyInfo != null)
		{
			for (int i = 0; i < GlobalDefines.PartyMemberMax - 1; i++)
			{
				if (m_PartyInfo.GetInstanceID(m_PartyInfo.ActivePartyNum(), i) != 0)
				{
					emptyParty = false;
					break;
				}
			}
		}
		if (emptyParty)
		{
			if (m_PlayerUnits == null || m_PlayerUnits.Count == 0)
			{
				SetFirstPlayerUnits();
			}
			CreateDummyPartyInfo();
		}
	}

	/// <summary>
	/// The units of the starter chosen in the tutorial (its index kept as FIRST_UNIT_ID, its party
	/// in firstPlayerUnit) as the player's, at instance ids and party places 1 to 3.
	/// </summary>
	private static void SetFirstPlayerUnits()
	{
		FirstPlayerUnit first = firstPlayerUnit[MySharedPreferencesCall.getInt("FIRST_UNIT_ID")];
		m_PlayerUnits = new List<MasterDataRTD.UnitData>();
		for (int i = 0; i < first.ids.Length; i++)
		{
			MasterDataRTD.UnitData unit = new MasterDataRTD.UnitData();
			unit.SetLevelData(first.ids[i], first.levels[i]);
			unit.instance_id = (ulong)(i + 1);
			unit.member_id = i + 1;
			m_PlayerUnits.Add(unit);
		}
	}

	//============================================================
	// チュートリアル

	private static int TutoBit(GlobalDefines.E_TUTO_NEW_500 step)
	{
		return 1 << (int)step;
	}

	private static bool IsTutoFlag(GlobalDefines.E_TUTO_NEW_500 step)
	{
		return m_ComPlayerData != null && (m_ComPlayerData.tutorial_flags & TutoBit(step)) != 0;
	}

	/// <summary>
	/// The tutorial is over: finished on this device, or marked complete in the player's flags.
	/// </summary>
	public static bool IsTutorialCompleat()
	{
		if (SaveDataManager.m_Tutorial == GlobalDefines.PREFS_TUTO_COMP)
		{
			return true;
		}
		return IsTutoFlag(GlobalDefines.E_TUTO_NEW_500.COMPLEAT);
	}

	/// <summary>
	/// Marks a step of the new user tutorial as done in the player's tutorial flags.
	/// </summary>
	public static void SetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500 step)
	{
		if (m_ComPlayerData == null)
		{
			return;
		}
		m_ComPlayerData.tutorial_flags |= TutoBit(step);
	}

	public static bool IsTutoEvoEnd()
	{
		return IsTutoFlag(GlobalDefines.E_TUTO_NEW_500.UNIT_EVO);
	}

	/// <summary>
	/// The rare gacha of the tutorial is done: marked in the flags, or a unit has been drawn.
	/// </summary>
	public static bool IsNewTutoGachaEnd()
	{
		if (IsTutoFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA))
		{
			return true;
		}
		return m_GachaUnit != null || (m_GachaGetUnits != null && m_GachaGetUnits.Length > 0);
	}

	/// <summary>
	/// True when the first quest of the old tutorial (one per starter unit) has been cleared.
	/// </summary>
	public static bool IsCleared_OLD_Tutorial_1()
	{
		for (int i = 0; i < OLD_TUTORIAL_1_QUEST_IDS.Length; i++)
		{
			if (GetClearQuest(OLD_TUTORIAL_1_QUEST_IDS[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A user of the old tutorial: one who already cleared its first quest.
	/// </summary>
	public static bool IsOldUser()
	{
		return IsCleared_OLD_Tutorial_1();
	}

	//============================================================
	// チャレンジ報酬

	private static bool IsChallengeRewardReceived(int reward_id)
	{
		if (m_PlayerLogin == null || m_PlayerLogin.quest_challenge_reward_state == null)
		{
			return false;
		}
		QuestChallengeRewardState[] states = m_PlayerLogin.quest_challenge_reward_state;
		for (int i = 0; i < states.Length; i++)
		{
			if (states[i] != null && states[i].reward_id == reward_id)
			{
				return states[i].state == 1;
			}
		}
		return false;
	}

	/// <summary>
	/// The rewards of an area category, fewest clears needed first.
	/// </summary>
	private static List<MasterDataRTD.QuestChallengeRewardMaster> GetAreaRewardList(int category)
	{
		List<MasterDataRTD.QuestChallengeRewardMaster> list = new List<MasterDataRTD.QuestChallengeRewardMaster>();
		if (m_QuestChallengeRewardMaster == null)
		{
			return list;
		}
		for (int i = 0; i < m_QuestChallengeRewardMaster.Length; i++)
		{
			if (m_QuestChallengeRewardMaster[i] != null && m_QuestChallengeRewardMaster[i].category == category)
			{
				list.Add(m_QuestChallengeRewardMaster[i]);
			}
		}
		list.Sort(delegate(MasterDataRTD.QuestChallengeRewardMaster a, MasterDataRTD.QuestChallengeRewardMaster b)
		{
			if (a.clear_num != b.clear_num)
			{
				return a.clear_num.CompareTo(b.clear_num);
			}
			return a.id.CompareTo(b.id);
		});
		return list;
	}

	/// <summary>
	/// True when the area category has challenge rewards.
	/// </summary>
	public static bool GetCategoryReward(int category)
	{
		return GetAreaRewardList(category).Count > 0;
	}

	/// <summary>
	/// The first reward of the category that clear_total already reaches and that has not been
	/// received; null when none is waiting.
	/// </summary>
	public static MasterDataRTD.QuestChallengeRewardMaster GetNextAreaRewardMaster(int clear_total, int category)
	{
		List<MasterDataRTD.QuestChallengeRewardMaster> list = GetAreaRewardList(category);
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].clear_num <= clear_total && !IsChallengeRewardReceived(list[i].id))
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The next reward of the category not received yet; null when all have been received.
	/// </summary>
	public static MasterDataRTD.QuestChallengeRewardMaster GetNextAreaRewardMaster(int category)
	{
		List<MasterDataRTD.QuestChallengeRewardMaster> list = GetAreaRewardList(category);
		for (int i = 0; i < list.Count; i++)
		{
			if (!IsChallengeRewardReceived(list[i].id))
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True when the category has rewards and every one has been received.
	/// </summary>
	public static bool GetAreaPresentComplete(int category)
	{
		List<MasterDataRTD.QuestChallengeRewardMaster> list = GetAreaRewardList(category);
		if (list.Count == 0)
		{
			return false;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (!IsChallengeRewardReceived(list[i].id))
			{
				return false;
			}
		}
		return true;
	}

	//============================================================
	// ショップ

	/// <summary>
	/// The shop master row of the product at an index of the store's sale list, or null.
	/// </summary>
	private static MasterDataRTD.ShopProductMaster GetShopProductMaster(int request_id)
	{
		if (m_ShopProductMaster == null || request_id < 0)
		{
			return null;
		}
		List<ProductData> products = Singleton<StoreManager>.Instance.saleProductList;
		if (products == null || request_id >= products.Count || products[request_id] == null)
		{
			return null;
		}
		string productId = products[request_id].product_id;
		for (int i = 0; i < m_ShopProductMaster.Length; i++)
		{
			if (m_ShopProductMaster[i] != null && m_ShopProductMaster[i].product_id == productId)
			{
				return m_ShopProductMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Paid quartz the product at an index of the sale list gives; 0 when unknown.
	/// </summary>
	public static int GetQuartzNum(int request_id)
	{
		MasterDataRTD.ShopProductMaster master = GetShopProductMaster(request_id);
		return (master != null) ? master.point : 0;
	}

	/// <summary>
	/// Free (bonus) quartz the product at an index of the sale list gives; 0 when unknown.
	/// </summary>
	public static int GetFreeQuartzNum(int request_id)
	{
		MasterDataRTD.ShopProductMaster master = GetShopProductMaster(request_id);
		return (master != null) ? master.free_point : 0;
	}

	//============================================================
	// ログイン・ログインボーナス

	// 日付のタイムスタンプ(1970/1/1からの秒、サーバーのローカル時刻のまま)
	private static int ToTimeStamp(DateTime time)
	{
		return (int)(time - new DateTime(1970, 1, 1)).TotalSeconds;
	}

	/// <summary>
	/// A login is needed when asked for, when there is no login data, or (with the time stamp
	/// check) when the server's day has gone past the day of the last login.
	/// </summary>
	public static bool IsNeedLogin()
	{
		if (mb_RequestLogin || m_PlayerLogin == null)
		{
			return true;
		}
		return IsLoginDayPassed();
	}

	private static bool IsLoginDayPassed()
	{
		if (!mb_LoginTimestampCheck || string.IsNullOrEmpty(m_PlayerLogin.sv_local_now_date))
		{
			return false;
		}
		return ToTimeStamp(GetNowTime_from_Login()) >= ToTimeStamp(GetLoginTime().Date.AddDays(1));
	}

	/// <summary>
	/// As the login is sent: one that only the day change asks for is remembered as a time stamp
	/// login.
	/// </summary>
	public static void SetTimeStampLogin()
	{
		if (mb_RequestLogin || m_PlayerLogin == null || !IsLoginDayPassed())
		{
			return;
		}
		m_PreTommorowTimeStamp = ToTimeStamp(GetLoginTime().Date.AddDays(1));
		mb_ReLoginTimeStamp = true;
	}

	/// <summary>
	/// After a time stamp login: true when the new login is on a later day than the one that
	/// asked for it (or there is no date to tell), which ends the time stamp login; false when the
	/// server's day did not move.
	/// </summary>
	public static bool IsUpdateTomorrowTimeStamp()
	{
		if (m_PlayerLogin == null || string.IsNullOrEmpty(m_PlayerLogin.sv_local_now_date))
		{
			return true;
		}
		int tomorrow = ToTimeStamp(GetLoginTime().Date.AddDays(1));
		if (tomorrow > m_PreTommorowTimeStamp)
		{
			m_PreTommorowTimeStamp = tomorrow;
			mb_ReLoginTimeStamp = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Today's row of the monthly login bonus master (the login month, day = login days), or null.
	/// </summary>
	public static MasterDataRTD.MonthlyLoginBonusMaster GetLoginBonusMaster()
	{
		if (m_MonthlyLoginBonusMaster == null || m_PlayerLogin == null)
		{
			return null;
		}
		for (int i = 0; i < m_MonthlyLoginBonusMaster.Length; i++)
		{
			MasterDataRTD.MonthlyLoginBonusMaster master = m_MonthlyLoginBonusMaster[i];
			if (master == null || string.IsNullOrEmpty(master.day))
			{
				continue;
			}
			// "day":"2013-06-8"
			string[] parts = master.day.Split('-');
			int month;
			int day;
			if (parts.Length < 3 || !Int32.TryParse(parts[1], out month) || !Int32.TryParse(parts[2], out day))
			{
				continue;
			}
			if (month == m_PlayerLoginTime.Month && day == m_PlayerLogin.login_days)
			{
				return master;
			}
		}
		return null;
	}

	/// <summary>
	/// Sets the bonuses of the sequential login day (the streak, 1 to 7) from the rows of that
	/// day: fixed and rate bonuses to life, attack, heal and friend points, and the half stamina
	/// and double money, exp, soul and drop flags. Everything not given is reset.
	/// </summary>
	public static void SetUpSeqLoginBonus()
	{
		m_ExtLife.InitPram();
		m_ExtAttack.InitPram();
		m_ExtHeal.InitPram();
		m_ExtFriendPt.InitPram();
		m_StaminaHalf = false;
		m_DoubleMoney = false;
		m_DoubleExp = false;
		m_DoubleSoul = false;
		m_DoubleDrop = false;

		if (m_SequenceLoginBonusMaster == null || m_ComPlayerData == null)
		{
			return;
		}
		int day = Mathf.Clamp(m_ComPlayerData.sequence_login_days, 1, SEQ_LOGIN_BONUS_DAYS);
		for (int i = 0; i < m_SequenceLoginBonusMaster.Length; i++)
		{
			MasterDataRTD.SequenceLoginBonusMaster master = m_SequenceLoginBonusMaster[i];
			if (master == null || master.add_day != day)
			{
				continue;
			}
			switch ((SEQ_LOGIN_BONUS_TYPE)master.bonus_type)
			{
			case SEQ_LOGIN_BONUS_TYPE.LIFE:
				m_ExtLife.fix += master.fix;
				m_ExtLife.rate += master.rate;
				break;
			case SEQ_LOGIN_BONUS_TYPE.ATTACK:
				m_ExtAttack.fix += master.fix;
				m_ExtAttack.rate += master.rate;
				break;
			case SEQ_LOGIN_BONUS_TYPE.HEAL:
				m_ExtHeal.fix += master.fix;
				m_ExtHeal.rate += master.rate;
				break;
			case SEQ_LOGIN_BONUS_TYPE.FRIEND_POINT:
				m_ExtFriendPt.fix += master.fix;
				m_ExtFriendPt.rate += master.rate;
				break;
			case SEQ_LOGIN_BONUS_TYPE.STAMINA_HALF:
				m_StaminaHalf = true;
				break;
			case SEQ_LOGIN_BONUS_TYPE.DOUBLE_MONEY:
				m_DoubleMoney = true;
				break;
			case SEQ_LOGIN_BONUS_TYPE.DOUBLE_EXP:
				m_DoubleExp = true;
				break;
			case SEQ_LOGIN_BONUS_TYPE.DOUBLE_SOUL:
				m_DoubleSoul = true;
				break;
			case SEQ_LOGIN_BONUS_TYPE.DOUBLE_DROP:
				m_DoubleDrop = true;
				break;
			}
		}
	}

	//============================================================
	// マスターデータ保存

	/// <summary>
	/// Writes data with MessagePack (the form sm_MsgPack reads) to a file, making its folder.
	/// </summary>
	public static void StoreDataToPC_MsgPack(object data, string path)
	{
		if (data == null)
		{
			return;
		}
		MessagePack.MessagePackSerializerOptions options = MessagePack.MessagePackSerializerOptions.Standard.WithResolver(MessagePack.Resolvers.ContractlessStandardResolverAllowPrivate.Instance);
		byte[] bytes = MessagePack.MessagePackSerializer.Serialize(data.GetType(), data, options);
		string folder = System.IO.Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(folder))
		{
			System.IO.Directory.CreateDirectory(folder);
		}
		System.IO.File.WriteAllBytes(path, bytes);
	}

	/// <summary>
	/// Stores a downloaded master of a kind: reads the answer (JSON or MessagePack, as
	/// MasterDBFormat says), puts a changed table in its master list and hands the answer and its
	/// hash to SaveDataManager to keep. With updatePlayerData the owned units and friends' units
	/// are linked to the new master rows. False when the answer cannot be read or the kind has no
	/// master list.
	/// </summary>
	public static bool SaveMasterData(MasterDataRTD.MASTERDB kind, string result, byte[] resultBytes, bool updatePlayerData = false)
	{
		bool useJson = MasterDBFormat.IsUseJSON(kind);
		if (useJson ? string.IsNullOrEmpty(result) : (resultBytes == null || resultBytes.Length == 0))
		{
			Debug.LogError(">SaveMasterData: no data : " + kind);
			return false;
		}

		string hash;
		if (!ReadMasterOfKind(kind, result, resultBytes, null, out hash))
		{
			return false;
		}

		byte[] keep = useJson ? System.Text.Encoding.UTF8.GetBytes(result) : resultBytes;
		SaveDataManager.SaveMasterDB(kind, hash, keep);

		if (updatePlayerData)
		{
			UpdateUnitMasterRecords();
		}
		return true;
	}

	/// <summary>
	/// Reads a master this machine kept (the answer SaveMasterData handed to SaveDataManager) back
	/// into its list when the list is empty, as in a later run. True when the list holds the master;
	/// false when it is empty and the file is missing or cannot be read.
	/// </summary>
	public static bool LoadKeptMaster(MasterDataRTD.MASTERDB kind, string keptPath)
	{
		string hash;
		return ReadMasterOfKind(kind, null, null, keptPath, out hash);
	}

	/// <summary>
	/// Fills each master still empty after those kept on this machine from the one the app ships
	/// (Resources/DataBaseBin/&lt;kind&gt;_Msg, as DownLoadMasterDB writes them), so the title and the
	/// first tutorial quest have masters before any download.
	/// </summary>
	public static void LoadShippedMasters()
	{
		foreach (MASTERDB kind in DownLoadMasterDB.m_masters)
		{
			TextAsset shipped = Resources.Load("DataBaseBin/" + kind + "_Msg", typeof(TextAsset)) as TextAsset;
			if (shipped == null || shipped.bytes.Length == 0)
			{
				continue;
			}
			// A master kept on this machine is read back first.
			SaveDataManager.GetMasterHash(kind);
			if (!IsLoadedMasterDB(kind))
			{
				string hash;
				ReadMasterOfKind(kind, null, shipped.bytes, null, out hash);
			}
		}
	}

	/// <summary>
	/// Reads a master answer into the list of its kind (see ReadMaster). False when it cannot be
	/// read or the kind has no master list.
	/// </summary>
	private static bool ReadMasterOfKind(MasterDataRTD.MASTERDB kind, string result, byte[] resultBytes, string keptPath, out string hash)
	{
		hash = null;
		bool ok;
		try
		{
			switch (kind)
			{
			case MASTERDB.USER_RANK_MASTER:					ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_UserRankMaster, out hash); break;
			case MASTERDB.UNIT_MASTER:						ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_UnitMaster, out hash); break;
			case MASTERDB.PARTY_SKILL_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_PartySkillMaster, out hash); break;
			case MASTERDB.PARTY_SKILL_RANK_MASTER:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_PartySkillRankMaster, out hash); break;
			case MASTERDB.ACTIVE_SKILL_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_ActiveSkillMaster, out hash); break;
			case MASTERDB.ACTIVE_SKILL_RANK_MASTER:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_ActiveSkillRankMaster, out hash); break;
			case MASTERDB.ENEMY_UNIT_MASTER:
				MasterDataRTD.EnemyUnitMaster[] enemyMaster = m_EnemyUnitMaster;
				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_EnemyUnitMaster, out hash);
				// 敵データは新しいマスターから作り直す
				if (m_EnemyUnitMaster != enemyMaster)
				{
					m_Enemies = null;
				}
				break;
			case MASTERDB.QUEST_MASTER:						ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestMaster, out hash); break;
			case MASTERDB.GACHA_ITEM_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_GachaItemMaster, out hash); break;
			case MASTERDB.SHOP_PRODUCT_MASTER:
			case MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:		ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_ShopProductMaster, out hash); break;
			case MASTERDB.LOGIN_BONUS_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_MonthlyLoginBonusMaster, out hash); break;
			case MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:		ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SequenceLoginBonusMaster, out hash); break;
			case MASTERDB.GLOBAL_PARAM_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_GlobalParamsMaster, out hash); break;
			case MASTERDB.QUEST_CHALLENGE_MASTER:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestChallengeMaster, out hash); break;
			case MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:	ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestChallengeRewardMaster, out hash); break;
			case MASTERDB.SP_EVENT_MASTER:					ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpEventMaster, out hash); break;
			case MASTERDB.PANEL_SKILL_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_PanelSkillMaster, out hash); break;
			case MASTERDB.PANEL_SKILL_RANK_MASTER:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_PanelSkillRankMaster, out hash); break;
			case MASTERDB.ACCESSORY_MASTER:					ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_AccessoryMaster, out hash); break;
			case MASTERDB.LIMIT_SKILL_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_LimitSkillMaster, out hash); break;
			case MASTERDB.LIMIT_SKILL_RANK_MASTER:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_LimitSkillRankMaster, out hash); break;
			case MASTERDB.TALK_DIALOG_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_TalkDialogHeaderMaster, out hash); break;
			case MASTERDB.QUEST_AREA_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestAreaMaster, out hash); break;
			case MASTERDB.QUEST_FIELD_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestFieldMaster, out hash); break;
			case MASTERDB.QUEST_WORLD_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestWorldMaster, out hash); break;
			case MASTERDB.MAP_EVENT_MASTER:					ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_MapEventMaster, out hash); break;
			case MASTERDB.MAIN_ASSET_BUNDLE_MASTER:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_MainAssetBundleMaster, out hash); break;
			case MASTERDB.QUEST_ASSET_BUNDLE_MASTER:		ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_QuestAssetBundleMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE:						ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsTreeMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_NUTS:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsNutsMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_NUTS_POS:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsNutsPositionMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_ADD:					ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsAddMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_COLLECTION:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsCollectionMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_ACTION:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsActionMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_CHIBI_POS:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsPositionMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_PARAM:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsParamMaster, out hash); break;
			case MASTERDB.SPIRITS_TREE_NUTS_QUEUE:			ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_SpiritsNutsQueueMaster, out hash); break;
			case MASTERDB.MULTI_QUEST_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_MultiQuestMaster, out hash); break;
			case MASTERDB.MULTI_CONTRIBUTION_MASTER:		ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_MultiContributionMaster, out hash); break;
			case MASTERDB.MULTI_REWARD_MASTER:				ok = ReadMaster(kind, result, resultBytes, keptPath, ref m_MultiRewardMaster, out hash); break;
			default:
				Debug.LogError(">SaveMasterData: no master list : " + kind);
				return false;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(">SaveMasterData: cannot read " + kind + " : " + e.Message);
			return false;
		}
		return ok;
	}

	/// <summary>
	/// Reads one master answer: the entry of the kind (else the first one) replaces the list when
	/// it changed; its hash is given back either way. With keptPath the answer is the file kept
	/// there, read only while the list is empty.
	/// </summary>
	private static bool ReadMaster<T>(MasterDataRTD.MASTERDB kind, string result, byte[] resultBytes, string keptPath, ref T[] master, out string hash)
	{
		hash = null;
		if (keptPath != null)
		{
			if (master != null)
			{
				return true;
			}
			if (!System.IO.File.Exists(keptPath))
			{
				return false;
			}
			resultBytes = System.IO.File.ReadAllBytes(keptPath);
			result = System.Text.Encoding.UTF8.GetString(resultBytes);
		}
		ResponseGetMaster<T> response;
		if (MasterDBFormat.IsUseJSON(kind))
		{
			response = LitJson.JsonMapper.ToObject<ResponseGetMaster<T>>(result);
		}
		else
		{
			response = sm_MsgPack.Unpack<ResponseGetMaster<T>>(resultBytes);
		}
		if (response == null || response.result == null || response.result.Length == 0)
		{
			return false;
		}
		ResponseGetMaster<T>.MasterData entry = null;
		for (int i = 0; i < response.result.Length; i++)
		{
			if (response.result[i] != null && response.result[i].type == (int)kind)
			{
				entry = response.result[i];
				break;
			}
		}
		if (entry == null)
		{
			entry = response.result[0];
		}
		if (entry == null)
		{
			return false;
		}
		hash = entry.hash;
		if (entry.changed || master == null)
		{
			master = (entry.data_list != null) ? entry.data_list : new T[0];
		}
		return true;
	}

	/// <summary>
	/// Links the owned units and the friends' leader units to the current master rows again.
	/// </summary>
	public static void UpdateUnitMasterRecords()
	{
		if (m_PlayerUnits != null)
		{
			for (int i = 0; i < m_PlayerUnits.Count; i++)
			{
				if (m_PlayerUnits[i] != null)
				{
					m_PlayerUnits[i].SetMasterRecord();
				}
			}
		}
		List<FriendData>[] friendLists = { m_Friends, m_FriendsPost, m_FriendsApply };
		for (int j = 0; j < friendLists.Length; j++)
		{
			if (friendLists[j] == null)
			{
				continue;
			}
			for (int i = 0; i < friendLists[j].Count; i++)
			{
				if (friendLists[j][i] != null && friendLists[j][i].unit != null)
				{
					friendLists[j][i].unit.SetMasterRecord();
				}
			}
		}
		SetupLeader();
	}
}
