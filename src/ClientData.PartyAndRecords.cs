/*
 * Keeps the client-side copy of the player's units, party slots, helpers, friends, presents and
 * action points in shared static ClientData fields, and looks records up in loaded master tables.
 * Server payloads arrive through the Copy methods, which stamp a receive time and replace the
 * cached lists. Party builders then resolve instance IDs from m_PartyInfo against m_PlayerUnits,
 * so unit data must be copied before a party is built. m_UnitParty holds one entry per slot, where
 * slot index equals member_id minus one. CreateBattleParty turns those entries into the
 * CharacterData array used in battle. Master lookups are linear scans that return the first
 * matching record.
 */
using CommunicationRTD;
using MasterDataRTD;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ClientData
{
    /// <summary>
    /// Sort comparison: a negative result puts a first. The flag numbers in the first table rank in
    /// their listed order, ahead of every other unit. For example, a with flag 538 and b with flag
    /// 314 returns 1 at j = 0, so b sorts first. Two units with the same listed flag fall through
    /// to the second stage. There, units whose ki is in the second table come before all others.
    /// Two such units are ordered by EXP, then ZUKAN. Units matching neither table use
    /// Compare_default.
    /// </summary>
    private static int Compare_yorishiro(MasterDataRTD.UnitData a, MasterDataRTD.UnitData b)
    {
        int[] a_yorishiroIDs = new int[3] { 314, 538, 224 };
        for (int j = 0; j < a_yorishiroIDs.Length; j++)
        {
            // When both share this flag, neither branch returns and the loop moves on; no later
            // entry can match either unit.
            if (a.master.flag_no == a_yorishiroIDs[j])
            {
                if (b.master.flag_no != a_yorishiroIDs[j])
                {
                    return -1;
                }
            }
            else if (b.master.flag_no == a_yorishiroIDs[j])
            {
                return 1;
            }

        }
        ClientData.COMPARE_TYPE[] args = new ClientData.COMPARE_TYPE[2] { ClientData.COMPARE_TYPE.EXP, ClientData.COMPARE_TYPE.ZUKAN };
        int[] a_ruliaIDs = new int[6] { 311, 312, 319, 320, 321, 322 };
        for (int j = 0; j < a_ruliaIDs.Length; j++)
        {
            if (a.master.ki == a_ruliaIDs[j])
            {
                // a is in the ki group, so the only question left is whether b is too. Both in the
                // group go to Compare_custom, otherwise a wins.
                for (int i = 0; i < a_ruliaIDs.Length; i++)
                {
                    if (b.master.ki == a_ruliaIDs[i])
                    {
                        return ClientData.Compare_custom(a, b, args);
                    }
                }
                return -1;
            }
            else if (b.master.ki == a_ruliaIDs[j])
            {
                for (int i = 0; i < a_ruliaIDs.Length; i++)
                {
                    if (a.master.ki == a_ruliaIDs[i])
                    {
                        return ClientData.Compare_custom(a, b, args);
                    }
                }
                return 1;
            }
        }
        return ClientData.Compare_default(a, b);
    }

    /// <summary>
    /// Assigns member_id (a 1-based slot number; 0 or less removes the unit) to the owned unit with
    /// instance_id and keeps m_UnitParty in step. targetIndex is the unit being moved.
    /// occupantIndex is an owned unit already holding that member_id. The function returns without
    /// changes when the unit is not owned. The autoSwap argument is not read.
    /// </summary>
    public static void SetUnitMemberID(ulong instance_id, int member_id, bool autoSwap)
	{
		int targetIndex = -1;
		int occupantIndex = -1;
		int index;
		for (index = 0; index < ClientData.m_PlayerUnits.Count; index++)
		{
			if (ClientData.m_PlayerUnits[index].instance_id == instance_id)
			{
				targetIndex = index;
			}
			if (member_id > 0 && ClientData.m_PlayerUnits[index].member_id == member_id)
			{
				occupantIndex = index;
			}
			// Stops scanning once both units are found. With member_id 0, occupantIndex never gets
			// set, so the scan runs to the end.
			if (occupantIndex != -1 && targetIndex != -1)
			{
				break;
			}
		}
		if (targetIndex == -1)
		{
			return;
		}
		// The target's new member_id is written before the party scan. The scan therefore skips
		// the target by instance_id when it looks for a slot held by another unit with the same
		// member_id.
		ClientData.m_PlayerUnits[targetIndex].member_id = member_id;
		int partyIndex = -1;
		int swapIndex = -1;
		for (int i = 0; i < ClientData.m_UnitParty.Count; i++)
		{
			if (ClientData.m_UnitParty[i] != null)
			{
				if (ClientData.m_UnitParty[i].unit != null)
				{
					if (instance_id == ClientData.m_UnitParty[i].unit.instance_id)
					{
						partyIndex = i;
					}
					// The occupant's member_id has not been cleared yet, so this finds the slot
					// the occupant sits in. That slot becomes the swap partner below.
					if (instance_id != ClientData.m_UnitParty[i].unit.instance_id && member_id == ClientData.m_UnitParty[i].unit.member_id)
					{
						swapIndex = i;
					}
				}
			}
		}
		if (member_id > 0)
		{
			// The target is not in the party yet. If another unit holds the number, that unit
			// loses it and the target replaces the unit object in the existing entry at slot
			// member_id - 1.
			if (partyIndex == -1)
			{
				if (occupantIndex != -1)
				{
					ClientData.m_PlayerUnits[occupantIndex].member_id = 0;
					ClientData.m_UnitParty[member_id - 1].unit = ClientData.m_PlayerUnits[targetIndex];
				}
				else
				{
					if (occupantIndex != -1)
					{
						ClientData.m_PlayerUnits[occupantIndex].member_id = 0;
						int slot;
						for (slot = 0; slot < ClientData.m_UnitParty.Count; slot++)
						{
							if (ClientData.m_UnitParty[slot] != null)
							{
								if (ClientData.m_UnitParty[slot].unit.instance_id == ClientData.m_PlayerUnits[occupantIndex].instance_id)
								{
									ClientData.m_UnitParty[slot] = null;
									break;
								}
							}
						}
					}
					// No occupant, so a fresh PLAYER entry is created in the requested slot.
					ClientData.UnitParty unitParty = new ClientData.UnitParty();
					unitParty.kind = ClientData.UnitParty.E_KIND.PLAYER;
					unitParty.unit = ClientData.m_PlayerUnits[targetIndex];
					ClientData.m_UnitParty[member_id - 1] = unitParty;
				}
			}
			else if (member_id == partyIndex + 1)
			{
				ClientData.m_UnitParty[member_id - 1].unit = ClientData.m_PlayerUnits[targetIndex];
			}
			else if (partyIndex == 5)
			{
				ClientData.m_UnitParty[partyIndex] = null;
				if (ClientData.m_UnitParty[member_id - 1] == null)
				{
					ClientData.UnitParty unitParty2 = new ClientData.UnitParty();
					unitParty2.kind = ClientData.UnitParty.E_KIND.PLAYER;
					unitParty2.unit = ClientData.m_PlayerUnits[targetIndex];
					ClientData.m_UnitParty[member_id - 1] = unitParty2;
				}
			}
			else
			{
				// Moving between slots. For example, target in slot 1 (member 2) asked for member
				// 4, with unit B in slot 3: swapIndex is 3. B moves to slot 1 and is renumbered to
				// member 2, and the target takes slot 3.
				if (swapIndex == -1)
				{
					swapIndex = member_id - 1;
				}
				if (ClientData.m_UnitParty[swapIndex] != null)
				{
					ClientData.m_UnitParty[partyIndex].unit = ClientData.m_UnitParty[swapIndex].unit;
					ClientData.m_UnitParty[partyIndex].unit.member_id = partyIndex + 1;
				}
				else
				{
					// The destination slot is empty. The target's old slot is cleared and a new
					// entry is made at the destination, so the units are moved rather than
					// swapped.
					ClientData.m_UnitParty[partyIndex] = null;
					ClientData.UnitParty unitParty3 = new ClientData.UnitParty();
					unitParty3.kind = ClientData.UnitParty.E_KIND.PLAYER;
					ClientData.m_UnitParty[swapIndex] = unitParty3;
				}
				ClientData.m_UnitParty[swapIndex].unit = ClientData.m_PlayerUnits[targetIndex];
			}
		}
		else if (!partyIndex.Equals(-1))
		{
			// A member_id of zero or less takes the unit out of its party slot, if it had one.
			ClientData.m_UnitParty[partyIndex] = null;
		}
	}

	/// <summary>
	/// Rebuilds m_UnitParty from the active party in m_PartyInfo with exactly five entries. Empty
	/// members are stored as null, so indexes still match slot numbers. The leader is refreshed
	/// afterward.
	/// </summary>
	public static void UpdateUnitParty()
	{
		MasterDataRTD.UnitData unitData = null;
		ClientData.m_UnitParty.Clear();
		for (int i = 0; i < 5; i++)
		{
			unitData = ClientData.GetUnitActiveParty(i);
			if (unitData == null)
			{
				ClientData.m_UnitParty.Add(null);
			}
			else
			{
                ClientData.UnitParty unitParty = new ClientData.UnitParty();
				unitParty.kind = ClientData.UnitParty.E_KIND.PLAYER;
				unitParty.unit = unitData;
                ClientData.m_UnitParty.Add(unitParty);
			}
		}
		unitData = null;
		ClientData.SetupLeader();
	}

	/// <summary>
	/// Builds a preview unit from a present. unit_id comes from present_param_0 only when
	/// present_type equals 4. Otherwise unit_id stays 0 and no master record is attached. The level
	/// is present_param_1 cast to ushort, so values above 65535 wrap.
	/// </summary>
	public static MasterDataRTD.UnitData CreateUnitFromPresent(CommunicationRTD.PresentData present)
	{
		MasterDataRTD.UnitData unitData = new MasterDataRTD.UnitData();
        if (present.present_type == 4)
		    unitData.unit_id = (int)present.present_param_0;
        else
            unitData.unit_id = 0;
		unitData.instance_id = 0uL;
		unitData.level = (ushort)present.present_param_1;
		unitData.total_exp = 0;
		unitData.member_id = 0;
		unitData.bonus_limit = 0;
		unitData.bonus_life = 0;
		unitData.bonus_attack = 0;
		unitData.bonus_heal = 0;
        if (unitData.unit_id != 0)
		    unitData.SetMasterRecord();
		return unitData;
	}

	/// <summary>
	/// Builds an unowned unit for a helper with instance_id 0. SetMasterRecord runs after unit_id
	/// and the bonuses are set, and isHelper marks the unit as outside m_PlayerUnits.
	/// </summary>
	public static MasterDataRTD.UnitData CreateUnitFromHelper(HelperData helper)
	{
		MasterDataRTD.UnitData unitData = new MasterDataRTD.UnitData();
		unitData.instance_id = 0uL;
		unitData.unit_id = helper.unit_id;
		unitData.level = (ushort)helper.unit_level;
		unitData.total_exp = 0;
		unitData.member_id = 0;
		unitData.bonus_limit = 0;
		unitData.bonus_life = helper.unit_bonus_life;
		unitData.bonus_attack = helper.unit_bonus_attack;
		unitData.bonus_heal = helper.unit_bonus_heal;
		unitData.SetFriendEquipAcceData(helper.equip_acce);
		unitData.SetMasterRecord();
		unitData.isHelper = true;
		return unitData;
	}

	public static void ClearBattleResult()
	{
		ClientData.m_Books = null;
		ClientData.m_BattleWin = false;
		ClientData.m_GotExp = 0u;
		ClientData.m_GotMoney = 0u;
		ClientData.m_GotSoul = 0u;
	}

	/// <summary>
	/// Converts m_UnitParty into six CharacterData slots for battle and resets the previous battle
	/// results first. Slots past the end of m_UnitParty, or with no unit, stay null. A five-entry
	/// party from UpdateUnitParty therefore leaves index 5 empty.
	/// </summary>
	public static void CreateBattleParty()
	{
		int partySize = 6;
		ClientData.ClearBattleResult();
		ClientData.m_BattleParty = new CharacterData[partySize];
		for (int i = 0; i < partySize; i++)
		{
			if(i >= ClientData.m_UnitParty.Count)
			{
                ClientData.m_BattleParty[i] = null;
			}
			else if (ClientData.m_UnitParty[i] == null || ClientData.m_UnitParty[i].unit == null)
			{
				ClientData.m_BattleParty[i] = null;
			}
			else
			{
				CharacterData characterData = new CharacterData();
				characterData.Init(ClientData.m_UnitParty[i].unit);
				ClientData.m_BattleParty[i] = characterData;
			}
		}
		ClientData.SetupLeader();
	}

	/// <summary>
	/// Counts only PLAYER entries, so helper and friend slots are excluded.
	/// </summary>
	public static int PartyMenberCount()
	{
		int count = 0;
		int i;
		for (i = 0; i < ClientData.m_UnitParty.Count; i++)
		{
			if (ClientData.m_UnitParty[i] != null)
			{
				if (ClientData.m_UnitParty[i].unit != null)
				{
					if (ClientData.m_UnitParty[i].kind == ClientData.UnitParty.E_KIND.PLAYER)
					{
						count++;
					}
				}
			}
		}
		return count;
	}

    /// <summary>
    /// Sums master cost over the given slots and skips empty entries and units without a master
    /// record. The list is passed by ref but is never reassigned.
    /// </summary>
    public static int GetPartyCost(ref List<UnitParty> party)
    {
        int cost = 0;
        for (int i = 0; i < party.Count; i++)
        {
            if (party[i] != null && party[i].unit != null && party[i].unit.master != null)
            {
                cost += party[i].unit.master.cost;
            }
        }
        return cost;
    }

    /// <summary>
    /// Counts members whose flag_no is one of the four listed values. Members with no partySkill
    /// are not counted even when their flag matches.
    /// </summary>
    public static int GetMindNumber(ref List<UnitParty> party)
    {
        int count = 0;
        for (int i = 0; i < party.Count; i++)
        {
			if (party[i] != null && party[i].unit != null && party[i].unit.master != null && party[i].unit.partySkill != null)
            {
				if (party[i].unit.master.flag_no == 425 || party[i].unit.master.flag_no == 426 || party[i].unit.master.flag_no == 427 || party[i].unit.master.flag_no == 428)
				{
                    count += 1;
				}
			}
		}
        return count;
    }

    /// <summary>
    /// Counts members whose flag_no lies in the inclusive range 616 to 623 and whose partySkill is
    /// set.
    /// </summary>
    public static int GetAkibaNumber(ref List<UnitParty> party)
    {
        int count = 0;
        for (int i = 0; i < party.Count; i++)
        {
            if (party[i] != null && party[i].unit != null && party[i].unit.master != null && party[i].unit.partySkill != null)
            {
                if (party[i].unit.master.flag_no >= 616 && party[i].unit.master.flag_no <= 623)
                {
                    count += 1;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// Same count as above, limited to the first party_num entries. party_num must not exceed
    /// party.Count.
    /// </summary>
    public static int GetAkibaNumber(ref List<UnitParty> party, int party_num)
    {
        int count = 0;
        for (int i = 0; i < party_num; i++)
        {
            if (party[i] != null && party[i].unit != null && party[i].unit.master != null && party[i].unit.partySkill != null)
            {
                if (party[i].unit.master.flag_no >= 616 && party[i].unit.master.flag_no <= 623)
                {
                    count += 1;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Builds a six-slot m_UnitParty: five owned members from the active party, then the helper or
    /// a null in the sixth entry. The helper becomes FRIEND or HELPER depending on helper.friend.
    /// </summary>
    public static void CreateUnitPartyFromUnitList(HelperData helper)
	{
		MasterDataRTD.UnitData unitData = null;
		ClientData.m_UnitParty.Clear();
		int memberCount;
		int i;
		for (memberCount = 5, i = 0; i < memberCount; i++)
		{
			unitData = ClientData.GetUnitActiveParty(i);
			if (unitData == null)
			{
				ClientData.m_UnitParty.Add(null);
			}
			else
			{
				ClientData.UnitParty unitParty = new ClientData.UnitParty();
				unitParty.kind = ClientData.UnitParty.E_KIND.PLAYER;
				unitParty.unit = unitData;
				ClientData.m_UnitParty.Add(unitParty);
			}
		}
		if (helper != null)
		{
			ClientData.UnitParty unitParty2 = new ClientData.UnitParty();
			if (helper.friend)
			{
				unitParty2.kind = ClientData.UnitParty.E_KIND.FRIEND;
			}
			else
			{
				unitParty2.kind = ClientData.UnitParty.E_KIND.HELPER;
			}
			unitData = new MasterDataRTD.UnitData();
			unitData.instance_id = 0uL;
			unitData.unit_id = helper.unit_id;
			unitData.level = (ushort)helper.unit_level;
			unitData.total_exp = 0;
			unitData.bonus_limit = 0;
			unitData.bonus_life = helper.unit_bonus_life;
			unitData.bonus_attack = helper.unit_bonus_attack;
			unitData.bonus_heal = helper.unit_bonus_heal;
			// Count is 5 at this point, so the helper always gets member_id 6, whatever slot it
			// ends up in after the reorder.
			unitData.member_id = ClientData.m_UnitParty.Count + 1;
			unitData.SetFriendEquipAcceData(helper.equip_acce);
			unitData.SetMasterRecord();
			unitData.isHelper = true;
			unitParty2.unit = unitData;
			ClientData.m_UnitParty.Add(unitParty2);
		}
		else
		{
			ClientData.m_UnitParty.Add(null);
		}
		bool reorder = true;
		// The reorder runs only when the selected quest allows fewer members than
		// GlobalDefines.PartyMemberMax.
		if (ClientData.GetPartyMaxInSelectedQuest() == GlobalDefines.PartyMemberMax)
		{
			reorder = false;
		}
		if (reorder)
		{
			// A snapshot is needed because slot 3 is overwritten before its old value is moved to
			// slot 4. For example, [A,B,C,D,E,H] becomes [A,B,C,H,D,E].
			List<ClientData.UnitParty> list = new List<ClientData.UnitParty>(ClientData.m_UnitParty);
			ClientData.m_UnitParty[3] = list[5];	// マハの位置変更でヘルパー・フレンドも移動する必要あり
			ClientData.m_UnitParty[4] = list[3];
			ClientData.m_UnitParty[5] = list[4];
			list = null;
		}
	}

    /// <summary>
    /// Returns "N/A" when the area table is not loaded or no record has the id.
    /// </summary>
    public static string GetQuestAreaName(int id)
    {
        if (m_QuestAreaMaster == null)
        {
            return "N/A";
        }

        for (int i = 0; i < m_QuestAreaMaster.Length; i++)
        {
            if ((long)m_QuestAreaMaster[i].id == id)
            {
                return m_QuestAreaMaster[i].name;
            }
        }

        return "N/A";
    }

    /// <summary>
    /// Stores the full player data and hands its quest challenge states to the login data. Those
    /// fields are then cleared on the stored copy. The hand-off must come first, or the login data
    /// would receive nulls.
    /// </summary>
    public static void CopyComPlayerData(DateTime time, ComPlayerData data)
    {
        m_ComPlayerDataTime = time;
        m_ComPlayerData = data;

        CopyComPlayerDataForLoginData(data);

        m_ComPlayerData.quest_challenge_state = null;
        m_ComPlayerData.quest_challenge_reward_state = null;
	}

	/// <summary>
	/// Refreshes only the listed fields of the existing m_ComPlayerData from an auth result; all
	/// other fields keep their earlier values. A null result changes nothing, not even the
	/// timestamp.
	/// </summary>
	public static void CopyComPlayerData(DateTime time, ref CommunicationRTD.AuthResult data)
	{
		if (data != null)
		{
			m_ComPlayerDataTime = time;
			m_ComPlayerData.user_id = data.user_id;
			m_ComPlayerData.user_name = data.user_name;
			m_ComPlayerData.action_point = data.action_point;
			m_ComPlayerData.max_action_point = data.max_action_point;
			m_ComPlayerData.action_point_recover = data.action_point_recover;
			m_ComPlayerData.game_money = data.game_money;
			m_ComPlayerData.total_paid_point = data.total_paid_point;
			m_ComPlayerData.paid_point = data.paid_point;
			m_ComPlayerData.free_paid_point = data.free_paid_point;
			m_ComPlayerData.friend_point = data.friend_point;
			m_ComPlayerData.rank = data.rank;
			m_ComPlayerData.exp = data.exp;
			m_ComPlayerData.max_unit = data.max_unit;
			m_ComPlayerData.max_cost = data.max_cost;
			m_ComPlayerData.max_friend = data.max_friend;
			m_ComPlayerData.login_days = data.login_days;
			m_ComPlayerData.sequence_login_days = data.sequence_login_days;
			m_ComPlayerData.tutorial_flags = data.tutorial_flags;
			m_ComPlayerData.quest_clear_flags = data.quest_clear_flags;
			m_ComPlayerData.quest_new_flags = data.quest_new_flags;			
		}
	}

    /// <summary>
    /// Does nothing until m_PlayerLogin exists.
    /// </summary>
    public static void CopyComPlayerDataForLoginData(ComPlayerData data)
    {
        if (m_PlayerLogin != null)
        {
            m_PlayerLogin.quest_challenge_state = data.quest_challenge_state;
            m_PlayerLogin.quest_challenge_reward_state = data.quest_challenge_reward_state;		
        }
    }

	/// <summary>
	/// Points m_PlayerLeaderUnit at the owned unit whose instance_id matches the party leader. If
	/// there is no match, the previous leader reference is kept.
	/// </summary>
	public static void SetupLeader()
	{
		if (ClientData.m_PlayerUnits != null)
		{
			for (int i = 0; i < ClientData.m_PlayerUnits.Count; i++)
			{
				if (ClientData.m_PlayerUnits[i] != null && ClientData.m_PlayerUnits[i].instance_id == ClientData.m_PartyInfo.GetLeaderInstanceID())
				{
					ClientData.m_PlayerLeaderUnit = ClientData.m_PlayerUnits[i];
					return;
				}
			}
		}
	}

	/// <summary>
	/// Replaces the owned unit list and reuses it when it already exists. The list starts with room
	/// for 1400 units. Each unit gets its master record attached and the leader is reassigned while
	/// copying. The list is then re-sorted by the current sort kind, so its order differs from the
	/// order the server sent.
	/// </summary>
	public static void CopyUnitData(DateTime time, MasterDataRTD.UnitData[] units)
	{
		ClientData.m_UnitDataTime = time;
		if (ClientData.m_PlayerUnits == null)
		{
			ClientData.m_PlayerUnits = new List<MasterDataRTD.UnitData>(1400);
		}
		else
		{
			ClientData.m_PlayerUnits.Clear();
		}
		ClientData.m_PlayerLeaderUnit = null;
		ulong leaderInstanceID = ClientData.m_PartyInfo.GetLeaderInstanceID();
		for (int i = 0; i < units.Length; i++)
		{
			ClientData.m_PlayerUnits.Add(units[i]);
			ClientData.m_PlayerUnits[i].SetMasterRecord();
			if (ClientData.m_PlayerUnits[i].instance_id == leaderInstanceID)
			{
				ClientData.m_PlayerLeaderUnit = ClientData.m_PlayerUnits[i];
			}
		}
		ClientData.SortUnit(ClientData.m_UnitSortKind);
	}

	public static MasterDataRTD.UnitData GetUnitData(ulong instance_id)
	{
		if (ClientData.m_PlayerUnits == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_PlayerUnits.Count; i++)
		{
			if (ClientData.m_PlayerUnits[i].instance_id == instance_id)
			{
				return ClientData.m_PlayerUnits[i];
			}
		}
		return null;
	}

	/// <summary>
	/// With isMoreHighLv false, returns the first owned unit with flagID. Otherwise returns the
	/// highest-level match; because the comparison is strict, the earliest unit wins a tie.
	/// </summary>
	public static MasterDataRTD.UnitData GetUnitData(int flagID, bool isMoreHighLv = false)
	{
		if (ClientData.m_PlayerUnits == null)
		{
			return null;
		}
		MasterDataRTD.UnitData unitData = null;
		for (int i = 0; i < ClientData.m_PlayerUnits.Count; i++)
		{
			if (ClientData.m_PlayerUnits[i] != null)
			{
				if (ClientData.m_PlayerUnits[i].master.flag_no == flagID)
				{
					if (isMoreHighLv)
					{
						if (unitData != null)
						{
							if (unitData.level < ClientData.m_PlayerUnits[i].level)
							{
								unitData = ClientData.m_PlayerUnits[i];
							}
						}
						else
						{
							unitData = ClientData.m_PlayerUnits[i];
						}
					}
					else
					{
						unitData = ClientData.m_PlayerUnits[i];
						break;
					}
				}
			}
		}
		return unitData;
	}

	/// <summary>
	/// An id of -1 returns a shared dummy record with id -1. An id that is not in the table returns
	/// the first master record instead of null.
	/// </summary>
	public static MasterDataRTD.UnitMaster GetUnitMasterRecord(int id)
	{
		if (id == -1)
		{
			ClientData.dummyUnitMaster.id = -1;
			return ClientData.dummyUnitMaster;
		}
		if (ClientData.m_UnitMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_UnitMaster.Length; i++)
		{
			if (ClientData.m_UnitMaster[i].id == id)
			{
				return ClientData.m_UnitMaster[i];
			}
		}
		return ClientData.m_UnitMaster[0];
	}

    /// <summary>
    /// Unlike GetUnitMasterRecord, this tolerates a missing table and null entries, and returns
    /// null when the id is not found. The uint id is compared as int.
    /// </summary>
    public static MasterDataRTD.UnitMaster GetUnitMasterRecord2(uint id)
    {
        MasterDataRTD.UnitMaster ret = null;
        var len = m_UnitMaster == null ? 0 : m_UnitMaster.Length;

        for (int i = 0; i < len; ++i)
        {
            var p = m_UnitMaster[i];

            if (p == null)
            {
                continue;
            }

            if ((int)id == p.id)
            {
                ret = p;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Flag numbers of zero or less never match and return null.
    /// </summary>
    public static MasterDataRTD.UnitMaster GetUnitMasterRecordToFlagNo(int flagNo)
    {
        if (flagNo <= 0)
        {
            return null;
        }
        if (ClientData.m_UnitMaster == null)
        {
            return null;
        }
        for (int i = 0; i < ClientData.m_UnitMaster.Length; i++)
        {
            if (ClientData.m_UnitMaster[i].flag_no == flagNo)
            {
                return ClientData.m_UnitMaster[i];
            }
        }
        return null;
    }

    /// <summary>
    /// This lookup and the next three do not check for a missing table, so their tables must be
    /// loaded first.
    /// </summary>
    public static MasterDataRTD.EnemyUnitMaster GetEnemyUnitMasterRecord(int enemy_id)
	{
		for (int i = 0; i < ClientData.m_EnemyUnitMaster.Length; i++)
		{
			if (ClientData.m_EnemyUnitMaster[i].id == enemy_id)
			{
				return ClientData.m_EnemyUnitMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.EnemyTableMaster GetEnemyTableMasterRecord(int enemy_table_id)
	{
		for (int i = 0; i < ClientData.m_EnemyTableMaster.Length; i++)
		{
			if (ClientData.m_EnemyTableMaster[i].id == enemy_table_id)
			{
				return ClientData.m_EnemyTableMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.UnitMaster GetLeaderUnitMasterRecord()
	{
		if (ClientData.m_UnitMaster == null || ClientData.m_PlayerUnits == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_PlayerUnits.Count; i++)
		{
			if (ClientData.m_PlayerUnits[i].IsLeader())
			{
				return ClientData.GetUnitMasterRecord(ClientData.m_PlayerUnits[i].unit_id);
			}
		}
		return null;
	}

	public static MasterDataRTD.GlobalParamsMaster GetGlobalParamsMasterRecord(int id)
	{
		for (int i = 0; i < ClientData.m_GlobalParamsMaster.Length; i++)
		{
			if (ClientData.m_GlobalParamsMaster[i].id == id)
			{
				return ClientData.m_GlobalParamsMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.SpEventMaster GetSpEventMasterRecord(int event_id)
	{
		for (int i = 0; i < ClientData.m_SpEventMaster.Length; i++)
		{
			if (ClientData.m_SpEventMaster[i].sp_event_id == event_id)
			{
				return ClientData.m_SpEventMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Only day counts from 1 to 7 are looked up; anything else returns null.
	/// </summary>
	public static MasterDataRTD.SequenceLoginBonusMaster GetSequenceLoginBonusMaster(int numDays)
	{
		if (numDays <= 0 || numDays > 7)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_SequenceLoginBonusMaster.Length; i++)
		{
			if (ClientData.m_SequenceLoginBonusMaster[i].add_day == numDays)
			{
				return ClientData.m_SequenceLoginBonusMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first record of item_type that is currently open. A negative count_type matches
	/// any count_type, so -1 gives the first open record of that type.
	/// </summary>
	public static MasterDataRTD.GachaItemMaster GetGachaItemMasterRecord(int item_type, int count_type)
	{
		if (ClientData.m_GachaItemMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_GachaItemMaster.Length; i++)
		{
			if (ClientData.m_GachaItemMaster[i].item_type == item_type)
			{
				if (count_type < 0 || ClientData.m_GachaItemMaster[i].count_type == count_type)
				{
					if (ClientData.CheckGachaOpen(ClientData.m_GachaItemMaster[i]))
					{
						return ClientData.m_GachaItemMaster[i];
					}
				}
			}
		}
		return null;
	}

	public static MasterDataRTD.GachaItemMaster GetGachaItemMasterRecordByID(int item_id)
	{
		if (ClientData.m_GachaItemMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_GachaItemMaster.Length; i++)
		{
			if (ClientData.m_GachaItemMaster[i].id == item_id)
			{
				return ClientData.m_GachaItemMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.SpiritsCollectionMaster GetSpiritsCollectionMasterRecord(uint id)
	{
		if (ClientData.m_SpiritsCollectionMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_SpiritsCollectionMaster.Length; i++)
		{
			if (ClientData.m_SpiritsCollectionMaster[i].unit_id == id)
			{
				return ClientData.m_SpiritsCollectionMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.SpiritsTreeMaster GetSpiritsTreeMasterRecord(ushort level)
	{
		if (ClientData.m_SpiritsTreeMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_SpiritsTreeMaster.Length; i++)
		{
			if (ClientData.m_SpiritsTreeMaster[i].level == level)
			{
				return ClientData.m_SpiritsTreeMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.SpiritsActionMaster GetSpiritsActionMasterRecord(uint id)
	{
		if (ClientData.m_SpiritsActionMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_SpiritsActionMaster.Length; i++)
		{
			if (ClientData.m_SpiritsActionMaster[i].action_id == id)
			{
				return ClientData.m_SpiritsActionMaster[i];
			}
		}
		return null;
	}

	public static MasterDataRTD.SpiritsParamMaster GetSpiritsParamMasterRecord(ushort param)
	{
		if (ClientData.m_SpiritsParamMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_SpiritsParamMaster.Length; i++)
		{
			// Both bounds are inclusive, so a param equal to min or max matches.
			if (ClientData.m_SpiritsParamMaster[i].min <= param && ClientData.m_SpiritsParamMaster[i].max >= param)
			{
				return ClientData.m_SpiritsParamMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the record whose range contains param. If none does, returns the record whose
	/// nearest edge is closest. With ranges [10,20] and [30,40], param 27 is 7 and 3 away, so
	/// [30,40] is chosen. For param 25 both are 5 away, and the strict comparison keeps the earlier
	/// [10,20].
	/// </summary>
	public static MasterDataRTD.SpiritsParamMaster GetSpiritsParamMasterNearRecord(ushort param)
	{
		if (ClientData.m_SpiritsParamMaster == null)
		{
			return null;
		}
		MasterDataRTD.SpiritsParamMaster result = null;
		ushort minDistance = 65535;
		for (int i = 0; i < ClientData.m_SpiritsParamMaster.Length; i++)
		{
			if (ClientData.m_SpiritsParamMaster[i].min <= param && ClientData.m_SpiritsParamMaster[i].max >= param)
			{
				return ClientData.m_SpiritsParamMaster[i];
			}
			ushort distance = 0;
			if (ClientData.m_SpiritsParamMaster[i].min > param)
			{
				distance = (ushort)(ClientData.m_SpiritsParamMaster[i].min - param);
			}
			else if (ClientData.m_SpiritsParamMaster[i].max < param)
			{
				distance = (ushort)(param - ClientData.m_SpiritsParamMaster[i].max);
			}
			if (minDistance > distance)
			{
				result = ClientData.m_SpiritsParamMaster[i];
				minDistance = distance;
			}
		}
		return result;
	}

	public static MasterDataRTD.SpiritsNutsMaster GetSpiritsNutsMasterRecord(uint id)
	{
		if (ClientData.m_SpiritsNutsMaster == null)
		{
			return null;
		}
		for (int i = 0; i < ClientData.m_SpiritsNutsMaster.Length; i++)
		{
			if (ClientData.m_SpiritsNutsMaster[i].nuts_id == id)
			{
				return ClientData.m_SpiritsNutsMaster[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Resolves a queue position to its nuts record through the queue table's nuts_id. Returns null
	/// when either table is missing, the index is out of range, or the queue entry is null.
	/// </summary>
	public static MasterDataRTD.SpiritsNutsMaster GetSpiritsNutsMasterFromQueue(uint queue_index)
	{
		MasterDataRTD.SpiritsNutsMaster result = null;
		if (ClientData.m_SpiritsNutsMaster != null && ClientData.m_SpiritsNutsQueueMaster != null && queue_index >= 0u && queue_index < (uint)ClientData.m_SpiritsNutsQueueMaster.Length)
		{
			MasterDataRTD.SpiritsNutsQueueMaster spiritsNutsQueueMaster = ClientData.m_SpiritsNutsQueueMaster[(int)queue_index];
			if (spiritsNutsQueueMaster != null)
			{
				result = ClientData.GetSpiritsNutsMasterRecord(spiritsNutsQueueMaster.nuts_id);
			}
		}
		return result;
	}

	/// <summary>
	/// This lookup and the next two treat a missing table as empty and return null.
	/// </summary>
	public static MasterDataRTD.MultiQuestMaster GetMultiQuestMasterRecord(uint id)
	{
		MasterDataRTD.MultiQuestMaster result = null;
		int count = (ClientData.m_MultiQuestMaster == null) ? 0 : ClientData.m_MultiQuestMaster.Length;
		for (int i = 0; i < count; i++)
		{
			if (id == ClientData.m_MultiQuestMaster[i].id)
			{
				result = ClientData.m_MultiQuestMaster[i];
				break;
			}
		}
		return result;
	}

	public static MasterDataRTD.MultiContributionMaster GetMultiContributionMasterRecord(uint id)
	{
		MasterDataRTD.MultiContributionMaster result = null;
		int count = (ClientData.m_MultiContributionMaster == null) ? 0 : ClientData.m_MultiContributionMaster.Length;
		for (int i = 0; i < count; i++)
		{
			if (id == ClientData.m_MultiContributionMaster[i].id)
			{
				result = ClientData.m_MultiContributionMaster[i];
				break;
			}
		}
		return result;
	}

	public static MasterDataRTD.MultiRewardMaster GetMultiRewardMasterRecord(uint id)
	{
		MasterDataRTD.MultiRewardMaster result = null;
		int count = (ClientData.m_MultiRewardMaster == null) ? 0 : ClientData.m_MultiRewardMaster.Length;
		for (int i = 0; i < count; i++)
		{
			if (id == ClientData.m_MultiRewardMaster[i].id)
			{
				result = ClientData.m_MultiRewardMaster[i];
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// A date of 0 leaves that side of the window open, and both bounds are inclusive. A record
	/// with both dates 0 is always open.
	/// </summary>
	public static bool CheckGachaOpen(MasterDataRTD.GachaItemMaster master)
	{
		if (master.begin_date == 0 && master.end_date == 0)
		{
			return true;
		}
		if (master.begin_date != 0)
		{
			DateTime beginDate = Singleton<ResidentManager>.Instance.ConvertIntToDateTime(master.begin_date);
			if (ClientData.GetNowTimeUTC() < beginDate)
			{
				return false;
			}
		}
		if (master.end_date != 0)
		{
			DateTime endDate = Singleton<ResidentManager>.Instance.ConvertIntToDateTime(master.end_date);
			if (ClientData.GetNowTimeUTC() > endDate)
			{
				return false;
			}
		}
		return true;
	}

	public static MasterDataRTD.UnitData GetUnitActiveParty(int member_num)
	{
		MasterDataRTD.UnitData unitData = null;
		int partyNum = ClientData.m_PartyInfo.ActivePartyNum();
		unitData = ClientData.GetUnitPrty(partyNum, member_num);
		return unitData;
	}

	/// <summary>
	/// Looks up the instance ID stored for the given party and member, then scans every owned unit
	/// without breaking, so the last match is returned. Returns null when nothing matches.
	/// </summary>
	public static MasterDataRTD.UnitData GetUnitPrty(int party_num, int member_num)
	{
		MasterDataRTD.UnitData result = null;
		ulong instanceID = ClientData.m_PartyInfo.GetInstanceID(party_num, member_num);
		for (int i = 0; i < ClientData.m_PlayerUnits.Count; i++)
		{
			if (ClientData.m_PlayerUnits[i].instance_id == instanceID)
			{
				result = ClientData.m_PlayerUnits[i];
			}
		}
		return result;
	}

	public static void CopyHelperData(DateTime time, HelperData[] helpers)
	{
		ClientData.m_HelperDataTime = time;
		ClientData.m_Helpers = helpers;
	}

	/// <summary>
	/// Advances action points at one point per 300 seconds. It returns true only when this call
	/// added points. action_point_recover is treated as seconds since 1970 UTC, the start of the
	/// current recovery period. m_APRecoverRemainSecondAll holds the seconds until full, and
	/// m_APRecoverRemainSecond the seconds until the next point.
	/// </summary>
	public static bool RecoverPlayerAP()
	{
		DateTime now = DateTime.Now.ToUniversalTime();
		TimeSpan sinceEpoch = now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		bool resync = false;
		// A resync happens when the server sends a newer recovery time, or when AP dropped since
		// the last call because points were spent.
		if (ClientData.m_ComPlayerData.action_point_recover > ClientData.m_APRecoverSaverUpdate)
		{
			resync = true;
		}
		if (ClientData.m_ComPlayerData.action_point < ClientData.m_APRecoverCheckAP)
		{
			resync = true;
		}
		// The AP seen on this call is recorded before any local increase. Points added below
		// therefore never look like a drop on the next call.
		ClientData.m_APRecoverCheckAP = ClientData.m_ComPlayerData.action_point;
		if (resync)
		{
			ClientData.m_APRecoverBaseSecond = (double)ClientData.m_ComPlayerData.action_point_recover;
			ClientData.m_APRecoverSaverUpdate = (long)ClientData.m_ComPlayerData.action_point_recover;
			TimeSpan recoverTime = TimeSpan.FromSeconds((double)ClientData.m_ComPlayerData.action_point_recover);
			// Seconds until full is the missing points times 300, minus time already spent in the
			// current period. Max 50, AP 47 and a period that started 100 seconds ago give 900 -
			// 100 = 800.
			ClientData.m_APRecoverRemainSecondAll = (double)((ClientData.m_ComPlayerData.max_action_point - ClientData.m_ComPlayerData.action_point) * 300.0);
			ClientData.m_APRecoverRemainSecondAll -= sinceEpoch.TotalSeconds - recoverTime.TotalSeconds;
			if (ClientData.m_APRecoverRemainSecondAll < 0.0)
			{
				ClientData.m_APRecoverRemainSecondAll = 0.0;
			}
			ClientData.m_APBeforeTime = now;
		}
		// At or above max, AP is clamped and all timers reset, and the base moves to now so
		// recovery restarts cleanly once points are spent.
		if (ClientData.m_ComPlayerData.action_point >= ClientData.m_ComPlayerData.max_action_point)
		{
			if (ClientData.m_ComPlayerData.action_point > ClientData.m_ComPlayerData.max_action_point)
			{
				ClientData.m_ComPlayerData.action_point = ClientData.m_ComPlayerData.max_action_point;
			}
			ClientData.m_APRecoverRemainSecond = 0.0;
			ClientData.m_APRecoverRemainSecondAll = 0.0;
			ClientData.m_APRecoverBaseSecond = sinceEpoch.TotalSeconds;
			return false;
		}
		TimeSpan elapsed = now - ClientData.m_APBeforeTime;
		ClientData.m_APRecoverRemainSecondAll -= elapsed.TotalSeconds;
		if (ClientData.m_APRecoverRemainSecondAll < 0.0)
		{
			ClientData.m_APRecoverRemainSecondAll = 0.0;
		}
		ClientData.m_APBeforeTime = now;
		TimeSpan baseTime = TimeSpan.FromSeconds(ClientData.m_APRecoverBaseSecond);
		double elapsedSeconds = sinceEpoch.TotalSeconds - baseTime.TotalSeconds;
		// Whole periods since the base become points. The base keeps the leftover seconds, so
		// partial progress is not lost. For example, 650 seconds adds 2 points and leaves the base
		// 50 seconds in the past. m_APRecoverRemainSecond is not updated on this path.
		if (elapsedSeconds >= 300.0)
		{
			double remainder = elapsedSeconds % 300.0;
			ClientData.m_APRecoverBaseSecond = sinceEpoch.TotalSeconds - remainder;
			ClientData.m_ComPlayerData.action_point += (int)(elapsedSeconds / 300.0);
			if (ClientData.m_ComPlayerData.action_point > ClientData.m_ComPlayerData.max_action_point)
			{
				ClientData.m_ComPlayerData.action_point = ClientData.m_ComPlayerData.max_action_point;
			}
			return true;
		}
		// The seconds until the next point are the time until full modulo 300. 800 seconds gives 2
		// whole steps, leaving 200.
		TimeSpan remain = TimeSpan.FromSeconds(ClientData.m_APRecoverRemainSecondAll);
		double remainSeconds = remain.TotalSeconds;
		double interval = 300.0;
		int steps = (int)(remainSeconds / interval);
		TimeSpan whole = TimeSpan.FromSeconds((double)steps * interval);
		remain = remain.Subtract(whole);
		ClientData.m_APRecoverRemainSecond = remain.TotalSeconds;
		return false;
	}

	/// <summary>
	/// Sorts friend records into three lists by friend_status and builds a unit for each record.
	/// Statuses other than 0, 1 and 2 join no list but still get a unit. When m_Friends is null,
	/// only the timestamp is updated.
	/// </summary>
	public static void CopyFriendData(DateTime time, FriendData[] friends)
	{
		ClientData.m_FriendDataTime = time;
		if (ClientData.m_Friends == null)
		{
			return;
		}
		ClientData.m_Friends.Clear();
		ClientData.m_FriendsPost.Clear();
		ClientData.m_FriendsApply.Clear();
		for (int i = 0; i < friends.Length; i++)
		{
			switch (friends[i].friend_status)
			{
			case 0:
				ClientData.m_Friends.Add(friends[i]);
				break;
			case 1:
				ClientData.m_FriendsApply.Add(friends[i]);
				break;
			case 2:
				ClientData.m_FriendsPost.Add(friends[i]);
				break;
			}
			// Every record gets its own unit with level, bonuses and equipment. The master record
			// is attached last, after the unit's fields are filled.
			friends[i].unit = new MasterDataRTD.UnitData();
			friends[i].unit.SetLevelData(friends[i].unit_id, (int)friends[i].unit_level);
			friends[i].unit.bonus_life = friends[i].unit_bonus_life;
			friends[i].unit.bonus_attack = friends[i].unit_bonus_attack;
			friends[i].unit.bonus_heal = friends[i].unit_bonus_heal;
			friends[i].unit.SetFriendEquipAcceData(friends[i].equip_acce);
			friends[i].unit.SetMasterRecord();
		}
	}

	public static void ClearHelperInParty()
	{
	}

	/// <summary>
	/// Copies presents into the cached list, which starts with room for 200 entries. The list
	/// object is reused, so existing references to it see the new contents.
	/// </summary>
	public static void CopyPresentData(DateTime time, PresentData[] presents)
	{
		ClientData.m_PresentDataTime = time;
		if (ClientData.m_Presents == null)
		{
			ClientData.m_Presents = new List<PresentData>(200);
		}
		else
		{
			ClientData.m_Presents.Clear();
		}
		for (int i = 0; i < presents.Length; i++)
		{
			ClientData.m_Presents.Add(presents[i]);
		}
	}

	/// <summary>
	/// True once unit data has been received at least once. Unlike the friend check below, it never
	/// expires.
	/// </summary>
	public static bool IsNewestUnits()
	{
		if (ClientData.m_UnitDataTime == DateTime.MinValue)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Friend data counts as current for 300 seconds after it was received, measured with
	/// GetNowTime.
	/// </summary>
	public static bool IsNewestFriends()
	{
		if (ClientData.m_FriendDataTime == DateTime.MinValue)
		{
			return false;
		}
		if ((ClientData.GetNowTime() - ClientData.m_FriendDataTime).TotalSeconds >= 300.0)
		{
			return false;
		}
		return true;
	}

	public static bool TimeStampLogin
	{
		get
		{
			return ClientData.mb_ReLoginTimeStamp;
		}
	}
}
