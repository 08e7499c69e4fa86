/*
 * Static helpers of ClientData that look up limit skills in master tables, reset cached data,
 * report whether a master table is loaded, give clock values, and maintain the player's unit list.
 * Limit skill lookups first find the rank record whose id matches unitMaster.limit_skill_id, then
 * map the unit level to a ten-level band. Unit adds and deletes change m_PlayerUnits and, through
 * SaveDataManager, the party slots, new and favorite flags, accessories and collection record.
 * Each add or delete that gets past its early checks ends with SortUnit, which rebuilds
 * m_PlayerUnitsSort as a sorted copy. Each comparer SortUnit uses ends on instance_id, so ties
 * have a fixed order.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using MasterDataRTD;
using CommunicationRTD;
/// <summary>
/// クライアント基本情報.
/// </summary>
public partial class ClientData
{
    // Limitスキル関連------------------------------------------
    /// <summary>
    /// レベルで使用できるLimitスキルカテゴリIDを取得
    /// </summary>
    public static int GetLimitSkillMasterLevel(UnitMaster unitMaster, int level)
    {
        // A null unit and a unit whose limit_skill_id is 0 both return 0, the same value as a unit
        // with no matching band below.
        if(unitMaster == null) return 0;
        if(unitMaster.limit_skill_id == 0) return 0;

        LimitSkillRankMaster skillRankMaster = null;
        // Linear scan of the rank table for the record whose id equals the unit's limit_skill_id;
        // the first match wins and the loop stops there.
        for (int i = 0; i < m_LimitSkillRankMaster.Length; ++i)
        {
            if (m_LimitSkillRankMaster[i].id == unitMaster.limit_skill_id)
            {
                skillRankMaster = m_LimitSkillRankMaster[i];
                break;
            }
        }
        if (skillRankMaster == null) return 0;

        // Level bands are 1-9, 10-19, and so on up to 90-99, plus exactly 100; level 37 reads
        // skill_30_39, while 0, a negative level or a level above 100 matches no band and leaves
        // the id at 0.
        int limitSkillId = 0;
        // レベルに該当するスキルのIDを取得
        if (1 <= level && level <= 9) limitSkillId = skillRankMaster.skill_01_09;
        else if (10 <= level && level <= 19) limitSkillId = skillRankMaster.skill_10_19;
        else if (20 <= level && level <= 29) limitSkillId = skillRankMaster.skill_20_29;
        else if (30 <= level && level <= 39) limitSkillId = skillRankMaster.skill_30_39;
        else if (40 <= level && level <= 49) limitSkillId = skillRankMaster.skill_40_49;
        else if (50 <= level && level <= 59) limitSkillId = skillRankMaster.skill_50_59;
        else if (60 <= level && level <= 69) limitSkillId = skillRankMaster.skill_60_69;
        else if (70 <= level && level <= 79) limitSkillId = skillRankMaster.skill_70_79;
        else if (80 <= level && level <= 89) limitSkillId = skillRankMaster.skill_80_89;
        else if (90 <= level && level <= 99) limitSkillId = skillRankMaster.skill_90_99;
        else if (level == 100) limitSkillId = skillRankMaster.skill_100;
        if (limitSkillId != 0) return 0;

        int levelValue = 0;
        // The chain finds the first band from 10-19 upward whose skill id is nonzero and yields
        // that band's starting level; skill_01_09 is never read here. Example: skill_10_19 = 0 and
        // skill_20_29 = 12 give 20; if every band from 10 up is 0, the result is 0.
        if (skillRankMaster.skill_10_19 != 0) levelValue = 10;
        else if (skillRankMaster.skill_20_29 != 0) levelValue = 20;
        else if (skillRankMaster.skill_30_39 != 0) levelValue = 30;
        else if (skillRankMaster.skill_40_49 != 0) levelValue = 40;
        else if (skillRankMaster.skill_50_59 != 0) levelValue = 50;
        else if (skillRankMaster.skill_60_69 != 0) levelValue = 60;
        else if (skillRankMaster.skill_70_79 != 0) levelValue = 70;
        else if (skillRankMaster.skill_80_89 != 0) levelValue = 80;
        else if (skillRankMaster.skill_90_99 != 0) levelValue = 90;
        else if (skillRankMaster.skill_100 != 0) levelValue = 100;

        return levelValue;
    }


    /// <summary>
    /// ユニットに合ったにLimitスキルの設定データを取得
    /// </summary>
    public static LimitSkillMaster GetLimitSkillMaster(UnitMaster unitMaster, int level)
    {
        // Returns null if the unit is missing, has no limit skill, or the limit skill table has
        // not been loaded.
        if(unitMaster == null) return null;
        if(unitMaster.limit_skill_id == 0) return null;
        if(m_LimitSkillMaster == null) return null;

        // Same rank record lookup as in GetLimitSkillMasterLevel: the first record whose id
        // matches the unit's limit_skill_id.
        LimitSkillRankMaster skillRankMaster = null;
        for (int i = 0; i < m_LimitSkillRankMaster.Length; ++i)
        {
            if (m_LimitSkillRankMaster[i].id == unitMaster.limit_skill_id)
            {
                skillRankMaster = m_LimitSkillRankMaster[i];
                break;
            }
        }
        if (skillRankMaster == null) return null;

        // Same level-to-band mapping as above; a level outside 1-100 leaves the id at 0, which
        // returns null at the next check.
        int limitSkillId = 0;
        // レベルに該当するスキルのIDを取得
        if (1 <= level && level <= 9) limitSkillId = skillRankMaster.skill_01_09;
        else if (10 <= level && level <= 19) limitSkillId = skillRankMaster.skill_10_19;
        else if (20 <= level && level <= 29) limitSkillId = skillRankMaster.skill_20_29;
        else if (30 <= level && level <= 39) limitSkillId = skillRankMaster.skill_30_39;
        else if (40 <= level && level <= 49) limitSkillId = skillRankMaster.skill_40_49;
        else if (50 <= level && level <= 59) limitSkillId = skillRankMaster.skill_50_59;
        else if (60 <= level && level <= 69) limitSkillId = skillRankMaster.skill_60_69;
        else if (70 <= level && level <= 79) limitSkillId = skillRankMaster.skill_70_79;
        else if (80 <= level && level <= 89) limitSkillId = skillRankMaster.skill_80_89;
        else if (90 <= level && level <= 99) limitSkillId = skillRankMaster.skill_90_99;
        else if (level == 100) limitSkillId = skillRankMaster.skill_100;
        // A band whose skill id is 0 means the unit has no limit skill at this level.
        if (limitSkillId == 0) return null;

        // Returns the first limit skill record whose id matches the band's skill id, or null if
        // the table has none.
        for (int i = 0; i < m_LimitSkillMaster.Length; ++i)
        {
            if (m_LimitSkillMaster[i].id == limitSkillId)
            {
               return m_LimitSkillMaster[i];
            }
        }
        return null;
    }


    /// <summary>
    /// Limitスキルに対応するアクティブスキルを取得
    /// </summary>
    public static ActiveSkillMaster GetActiveSkillMaster(LimitSkillMaster lsMaster, LimitSkillManager.SkillIndex skillIndex)
    {
        // Stays null unless the active skill table is loaded and a record with the chosen id is
        // found.
        ActiveSkillMaster activeSkillMaster = null;

        int skillID = 0;
        // Only Skill0, Skill1 and Skill2 map to the record's three skill slots; any other index
        // leaves skillID at 0, so the result is a record with id 0 if one exists, otherwise null.
        switch (skillIndex)
        {
        case LimitSkillManager.SkillIndex.Skill0:
            skillID = lsMaster.skill_id_00;
            break;
        case LimitSkillManager.SkillIndex.Skill1:
            skillID = lsMaster.skill_id_01;
            break;
        case LimitSkillManager.SkillIndex.Skill2:
            skillID = lsMaster.skill_id_02;
            break;
        default:
            skillID = 0;
            break;
        }
        // When the active skill table is not loaded, no scan runs and null is returned.
        if (m_ActiveSkillMaster != null)
        {
	        for (int i = 0; i < m_ActiveSkillMaster.Length; ++i)
	        {
	            if (m_ActiveSkillMaster[i].id == skillID)
	            {
	                activeSkillMaster = m_ActiveSkillMaster[i];
	                break;
	            }
	        }
        }
        return activeSkillMaster;
    }

    /// <summary>
    /// データクリア
    /// </summary>
    public static void Clear()
    {
        // Only the five fetch timestamps are reset to DateTime.MinValue; the cached lists and
        // player data are left in place.
        m_ComPlayerDataTime = DateTime.MinValue;
        m_UnitDataTime = DateTime.MinValue;
        m_FriendDataTime = DateTime.MinValue;
        m_PresentDataTime = DateTime.MinValue;
        m_HelperDataTime = DateTime.MinValue;
    }

    /// <summary>
    /// リストデータクリア
    /// </summary>
    public static void ListDataClear()
    {
        // Friend and present collections are emptied through Clear, keeping the same objects,
        // while m_Helpers is set to null, so code that reads m_Helpers afterward must handle null;
        // m_ComPlayerDataTime and m_UnitDataTime are not touched.
        m_Friends.Clear();
        m_FriendsPost.Clear();
        m_FriendsApply.Clear();
        m_FriendDataTime = DateTime.MinValue;
        m_Presents.Clear();
        m_PresentDataTime = DateTime.MinValue;
        m_Helpers = null;
        m_HelperDataTime = DateTime.MinValue;
    }

    /// <summary>
    /// マスターデータ領域を解放する
    /// </summary>
    public static void ClearMasterData()
    {
        // Dropping each reference makes IsLoadedMasterDB report that table as not loaded until it
        // is loaded again; m_MapEventCount is reset alongside the map event table.
        m_UserRankMaster = null;
        m_UnitMaster = null;
        m_PartySkillMaster = null;
        m_PartySkillRankMaster = null;
        m_ActiveSkillMaster = null;
        m_ActiveSkillRankMaster = null;
        m_EnemyUnitMaster = null;
        m_EnemyTableMaster = null;
        m_QuestMaster = null;
        m_MonthlyLoginBonusMaster = null;
        m_SequenceLoginBonusMaster = null;
        m_ShopProductMaster = null;
        m_GlobalParamsMaster = null;
        m_QuestChallengeMaster = null;
        m_QuestChallengeRewardMaster = null;
        m_SpEventMaster = null;
        m_PanelSkillMaster = null;
        m_PanelSkillRankMaster = null;
        m_AccessoryMaster = null;
        m_LimitSkillMaster = null;
        m_LimitSkillRankMaster = null;
        m_TalkDialogHeaderMaster = null;
        m_QuestAreaMaster = null;
        m_QuestFieldMaster = null;
        m_QuestWorldMaster = null;
        m_MapEventMaster = null;
        m_MapEventCount = null;
        m_GachaItemMaster = null;
        m_MainAssetBundleMaster = null;
        m_QuestAssetBundleMaster = null;
    }

    /// <summary>
    /// マスターデータロード有無
    /// </summary>
    public static bool IsLoadedMasterDB(MASTERDB kind)
    {
        // Starts as false, so any kind without a matching case reports not loaded.
        bool bLoad = false;

        switch (kind)
        {
        case MASTERDB.QUEST_MASTER:
            bLoad = (m_QuestMaster != null);
            break;
        // Both shop product kinds check the same field, so once either is loaded both report
        // loaded.
        case MASTERDB.SHOP_PRODUCT_MASTER:
        case MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:
            bLoad = (m_ShopProductMaster != null);
            break;
        case MASTERDB.LOGIN_BONUS_MASTER:
            bLoad = (m_MonthlyLoginBonusMaster != null);
            break;
        case MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:
            bLoad = (m_SequenceLoginBonusMaster != null);
            break;
        case MASTERDB.QUEST_CHALLENGE_MASTER:
            bLoad = (m_QuestChallengeMaster != null);
            break;
        case MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:
            bLoad = (m_QuestChallengeRewardMaster != null);
            break;
        case MASTERDB.SP_EVENT_MASTER:
            bLoad = (m_SpEventMaster != null);
            break;
        case MASTERDB.QUEST_AREA_MASTER:
            bLoad = (null != m_QuestAreaMaster);
            break;
        case MASTERDB.QUEST_FIELD_MASTER:
            bLoad = (null != m_QuestFieldMaster);
            break;
        case MASTERDB.QUEST_WORLD_MASTER:
            bLoad = (null != m_QuestWorldMaster);
            break;
        case MASTERDB.GACHA_ITEM_MASTER:
            bLoad = (null != m_GachaItemMaster);
            break;
        // 降神士精霊の樹 ----------
        case MASTERDB.SPIRITS_TREE:
            // Each spirits tree kind checks its own table field.
            bLoad = (null != m_SpiritsTreeMaster);
            break;
        case MASTERDB.SPIRITS_TREE_NUTS:
            bLoad = (null != m_SpiritsNutsMaster);
            break;
        case MASTERDB.SPIRITS_TREE_NUTS_POS:
            bLoad = (null != m_SpiritsNutsPositionMaster);
            break;
        case MASTERDB.SPIRITS_TREE_ADD:
            bLoad = (null != m_SpiritsAddMaster);
            break;
        case MASTERDB.SPIRITS_TREE_COLLECTION:
            bLoad = (null != m_SpiritsCollectionMaster);
            break;
        case MASTERDB.SPIRITS_TREE_ACTION:
            bLoad = (null != m_SpiritsActionMaster);
            break;
        case MASTERDB.SPIRITS_TREE_CHIBI_POS:
            bLoad = (null != m_SpiritsPositionMaster);
            break;
        case MASTERDB.SPIRITS_TREE_PARAM:
            bLoad = (null != m_SpiritsParamMaster);
            break;
        case MASTERDB.SPIRITS_TREE_NUTS_QUEUE:
            bLoad = (null != m_SpiritsNutsQueueMaster);
            break;
        // -------------------------
        case MASTERDB.UNIT_MASTER:
            bLoad = (m_UnitMaster != null);
            break;
        case MASTERDB.PARTY_SKILL_MASTER:
            bLoad = (m_PartySkillMaster != null);
            break;
        case MASTERDB.PARTY_SKILL_RANK_MASTER:
            bLoad = (m_PartySkillRankMaster != null);
            break;
        case MASTERDB.ACTIVE_SKILL_MASTER:
            bLoad = (m_ActiveSkillMaster != null);
            break;
        case MASTERDB.ACTIVE_SKILL_RANK_MASTER:
            bLoad = (m_ActiveSkillRankMaster != null);
            break;
        case MASTERDB.ENEMY_UNIT_MASTER:
            bLoad = (m_EnemyUnitMaster != null);
            break;
        case MASTERDB.PANEL_SKILL_MASTER:
            bLoad = (m_PanelSkillMaster != null);
            break;
        case MASTERDB.PANEL_SKILL_RANK_MASTER:
            bLoad = (m_PanelSkillRankMaster != null);
            break;
        case MASTERDB.ACCESSORY_MASTER:
            bLoad = (m_AccessoryMaster != null);
            break;
        case MASTERDB.GLOBAL_PARAM_MASTER:
            bLoad = (m_GlobalParamsMaster != null);
            break;
        case MASTERDB.LIMIT_SKILL_MASTER:
            bLoad = (m_LimitSkillMaster != null);
            break;
        case MASTERDB.LIMIT_SKILL_RANK_MASTER:
            bLoad = (m_LimitSkillRankMaster != null);
            break;
        case MASTERDB.USER_RANK_MASTER:
            bLoad = (m_UserRankMaster != null);
            break;
        case MASTERDB.TALK_DIALOG_MASTER:
            bLoad = (null != m_TalkDialogHeaderMaster);
            break;
        case MASTERDB.MAP_EVENT_MASTER:
            bLoad = (null != m_MapEventMaster);
            break;
        case MASTERDB.MAIN_ASSET_BUNDLE_MASTER:
            bLoad = (null != m_MainAssetBundleMaster);
            break;
        case MASTERDB.QUEST_ASSET_BUNDLE_MASTER:
            bLoad = (null != m_QuestAssetBundleMaster);
            break;
        default:
            // Reached for any MASTERDB value not listed above; an error is logged and the method
            // returns false.
            Debug.LogError(">Undefined MAsterData.");
            break;
        }
        return bLoad;
    }

    /// <summary>
    /// 現在の端末時間を返す
    /// </summary>
    static public DateTime GetNowTime()
    {
        // Local time from the device clock, not from the server.
        return System.DateTime.Now;
    }

    /// <summary>
    /// 現在の曜日を取得
    /// </summary>
    public static DayOfWeek GetNowDayOfWeek()
    {
        // Takes the day from the login time rather than the device clock, so it stays the same
        // while the app runs unless the login data changes.
        return GetLoginTime().DayOfWeek;
    }

    /// <summary>
    /// 現在の端末時間(UTC)を返す
    /// </summary>
    static public DateTime GetNowTimeUTC()
    {
        // UTC time from the device clock.
        return System.DateTime.UtcNow;
    }

    /// <summary>
    /// ログイン時のサーバー時間を返す
    /// </summary>
    static public DateTime GetLoginTime()
    {
        DateTime LoginTime;
        // Uses the server's local date string from the login data; before any login data exists it
        // falls back to m_CreateUserTime.
        if (m_PlayerLogin != null)
        {
            // DateTime.Parse reads the string with the current culture and throws FormatException
            // if it cannot parse it, or ArgumentNullException if it is null.
            LoginTime = System.DateTime.Parse(m_PlayerLogin.sv_local_now_date);
        }
        else
        {
            LoginTime = System.DateTime.Parse(m_CreateUserTime);
        }
        return LoginTime;
    }

    /// <summary>
    /// ログイン時のサーバー時間にアプリ起動時間を足したものを返す
    /// </summary>
    static public DateTime GetNowTime_from_Login()
    {
        // Approximates the current server time by adding the seconds since the login to the login
        // time.
        DateTime LoginTime = GetLoginTime();

        // realtimeSinceStartup is a float count of seconds since the app started; the cast drops
        // the fraction, so 500.9 becomes 500.
        int diff_sec = (int)UnityEngine.Time.realtimeSinceStartup;
        if (Singleton<ComManager>.Instance != null)
        {
            // Subtracts the seconds ComManager reports since app start; with 500 s of uptime and
            // 120 reported, 380 s are added to the login time. When no ComManager instance exists,
            // the full uptime is added.
            diff_sec -= Singleton<ComManager>.Instance.GetPassedSecond_from_AppStart();
        }

        LoginTime = LoginTime.AddSeconds(diff_sec);
        return LoginTime;
    }

    /// <summary>
    /// Adds a batch of units received as UnitInfo; units must not be null because its Length is
    /// read. The list is created with room for 1400 entries so typical growth avoids resizing.
    /// </summary>
    static public void AddUnits(UnitInfo[] units)
    {

        if (m_PlayerUnits == null)
        {
            m_PlayerUnits = new List<UnitData>(1400);
        }
        for (int i = 0; i < units.Length; i++)
        {
            // Null entries in the batch are skipped.
            if (units[i] == null)
                continue;

            UnitData data = new UnitData();
            data.instance_id = units[i].instance_id;
            // The owner id is taken from m_ComPlayerData, which must already be set.
            data.user_id = m_ComPlayerData.user_id;
            data.unit_id = units[i].unit_id;
            data.member_id = units[i].member_id;
            data.level = units[i].level;
            data.total_exp = units[i].exp;
            data.bonus_limit = units[i].bonus_limit;
            data.bonus_life = units[i].bonus_life;
            data.bonus_attack = units[i].bonus_attack;
            data.bonus_heal = units[i].bonus_heal;

            data.attribute_exp = units[i].attribute_exp;

            // SetMasterRecord fills data.master; a unit whose master stays null is dropped and
            // gets no new flag, collection entry or library unlock.
            data.SetMasterRecord();
            if (data.master == null)
                continue;

            m_PlayerUnits.Add(data);

            // Each added unit is marked as new in the saved flag list.
            UnitFlag flag = new UnitFlag(units[i].instance_id, true);
            SaveDataManager.m_PlayerUnitNewFlag.Add(flag);

            // 図鑑更新
            if (m_PlayerLogin != null)
            {
                // The collection record is updated only when login data exists; the level is cast
                // to a byte for it.
                m_PlayerLogin.AddCollectData((uint)data.unit_id, (byte)data.level);
            }

            // Unlocks the unit library entry identified by the master record's flag_no.
            SaveDataManager.OpenUnitLibraryUnlock(data.master.flag_no);
        }

        // The new flags are saved once and the list is sorted once, after the whole batch.
        SaveDataManager.SavePlayerUnitNewFlag(true);

        SortUnit(m_UnitSortKind);
    }

    /// <summary>
    /// Single-unit form of AddUnits: returns the created UnitData, or null when info is null or no
    /// master record is found. Unlike AddUnits, it saves the new flag before updating the
    /// collection record.
    /// </summary>
    static public UnitData AddUnit(UnitInfo info)
    {
        if (info == null)
            return null;

        if (m_PlayerUnits == null)
        {
            m_PlayerUnits = new List<UnitData>(1400);
        }

        UnitData data = new UnitData();
        data.instance_id = info.instance_id;
        data.user_id = m_ComPlayerData.user_id;
        data.unit_id = info.unit_id;
        data.member_id = info.member_id;
        data.level = info.level;
        data.total_exp = info.exp;
        data.bonus_limit = info.bonus_limit;
        data.bonus_life = info.bonus_life;
        data.bonus_attack = info.bonus_attack;
        data.bonus_heal = info.bonus_heal;
        data.attribute_exp = info.attribute_exp;
        data.SetMasterRecord();
        if (data.master == null)
            return null;

        m_PlayerUnits.Add(data);
        UnitFlag flag = new UnitFlag(info.instance_id, true);
        SaveDataManager.m_PlayerUnitNewFlag.Add(flag);

        SaveDataManager.SavePlayerUnitNewFlag(true);

        // 図鑑更新
        if (m_PlayerLogin != null)
        {
            m_PlayerLogin.AddCollectData((uint)data.unit_id, (byte)data.level);
        }

        SaveDataManager.OpenUnitLibraryUnlock(data.master.flag_no);

        SortUnit(m_UnitSortKind);

        return data;
    }

    /// <summary>
    /// Adds a ready-made UnitData with no new flag, collection update or library unlock. It does
    /// not create m_PlayerUnits, so it returns null until the list exists.
    /// </summary>
    public static UnitData AddUnitData(UnitData data)
    {
        if (data == null || m_PlayerUnits == null)
        {
            return null;
        }
        data.SetMasterRecord();

        m_PlayerUnits.Add(data);

        SortUnit(m_UnitSortKind);

        return data;
    }

    /// <summary>
    /// Removes one unit by instance_id. delete_party controls both clearing its party slots and
    /// unequipping its accessories; the new and favorite flags are removed either way.
    /// </summary>
    public static void DeleteUnit(UInt64 instance_id, bool delete_party = true)
    {
        if (m_PlayerUnits == null || m_PlayerUnits.Count == 0)
        {
            return;
        }
        // PartyInfoからユニットを削除
        if (delete_party)
        {
            // Every party slot holding this unit is set to 0, so the party arrays keep their
            // length and the slot is left empty.
            for (int p = 0; p < m_PartyInfo.party.Length; ++p)
            {
                for (int u = 0; u < m_PartyInfo.party[p].instanceIds.Length; ++u)
                {
                    if (m_PartyInfo.party[p].instanceIds[u] == instance_id)
                    {
                        m_PartyInfo.party[p].instanceIds[u] = 0;
                    }
                }
            }
        }
        // Scans from the end; the break means only the first matching entry found is removed.
        for (int i = m_PlayerUnits.Count - 1; i >= 0; i--)
        {
            if (m_PlayerUnits[i] == null)
                continue;

            if (m_PlayerUnits[i].instance_id == instance_id)
            {
                // Entries in m_UnitParty that refer to this unit are set to null rather than
                // removed, so the other entries keep their indexes.
                for (int j = 0; j < m_UnitParty.Count; ++j)
                {
                    if (m_UnitParty[j] == null)
                        continue;

                    if (m_PlayerUnits[i].instance_id == m_UnitParty[j].unit.instance_id)
                    {
                        m_UnitParty[j] = null;
                    }
                }
                // The unit's new flag and favorite flag are removed.
                SaveDataManager.DeletePlayerUnitNewFlag(instance_id);
                SaveDataManager.RemovePlayerUnitFavoriteFlag(instance_id);
                if (delete_party)
                {
                    UnEquipAllAccessory(m_PlayerUnits[i].instance_id);
                }

                // Removes this entry from the list; the loop then ends.
                m_PlayerUnits.Remove(m_PlayerUnits[i]);

                break;
            }
        }
        // Commit runs even when no unit matched the id.
        MySharedPreferencesCall.Commit();

        SortUnit(m_UnitSortKind);
    }

    /// <summary>
    /// Batch form of DeleteUnit: for every non-null entry it clears party slots and always unequips
    /// accessories, then commits and sorts once at the end.
    /// </summary>
    public static void DeleteUnits(UnitData[] units)
    {
        if (m_PlayerUnits == null || m_PlayerUnits.Count == 0)
        {
            return;
        }
        for (int j = 0; j < units.Length; ++j)
        {
            if (units[j] != null)
            {
                for (int p = 0; p < m_PartyInfo.party.Length; ++p)
                {
                    for (int u = 0; u < m_PartyInfo.party[p].instanceIds.Length; ++u)
                    {
                        if (m_PartyInfo.party[p].instanceIds[u] == units[j].instance_id)
                        {
                            m_PartyInfo.party[p].instanceIds[u] = 0;
                        }
                    }
                }
            }
            // Null entries in units are skipped; each non-null entry removes at most one matching
            // unit.
            for (int i = m_PlayerUnits.Count - 1; i >= 0; i--)
            {
                if (m_PlayerUnits[i] == null || units[j] == null)
                    continue;

                if (m_PlayerUnits[i].instance_id == units[j].instance_id)
                {
                    for (int k = 0; k < m_UnitParty.Count; ++k)
                    {
                        if (m_UnitParty[k] == null)
                            continue;

                        if (units[j].instance_id == m_UnitParty[k].unit.instance_id)
                        {
                            m_UnitParty[k] = null;
                        }
                    }
                    SaveDataManager.DeletePlayerUnitNewFlag(units[j].instance_id);
                    SaveDataManager.RemovePlayerUnitFavoriteFlag(units[j].instance_id);

                    UnEquipAllAccessory(m_PlayerUnits[i].instance_id);
                    m_PlayerUnits.Remove(m_PlayerUnits[i]);
                    break;
                }
            }
        }
        MySharedPreferencesCall.Commit();

        SortUnit(m_UnitSortKind);
    }

    /// <summary>
    /// ユニットステータス整列
    /// </summary>
    public static void SortUnit(E_SORT kind)
    {
        // On a null or empty list the method returns before touching m_PlayerUnitsSort, so that
        // list keeps its previous contents.
        if (m_PlayerUnits == null || m_PlayerUnits.Count == 0)
        {
            return;
        }

        // ELEMENT is sorted as DEFAULT.
        if (kind == E_SORT.ELEMENT)
        {
            kind = E_SORT.DEFAULT;
        }

        // The sorted list is rebuilt on each call and holds the same UnitData references as
        // m_PlayerUnits; the order of m_PlayerUnits itself does not change.
        if (m_PlayerUnitsSort == null)
        {
            m_PlayerUnitsSort = new List<UnitData>(1400);
        }
        else
        {
            m_PlayerUnitsSort.Clear();
        }
        // MAX steps the stored kind forward and wraps it with modulo 15, so 14 becomes 15 and then
        // 0; the new kind is kept in m_UnitSortKind and used for this sort. A kind reached this
        // way does not go through the ELEMENT remap above.
        if (kind == E_SORT.MAX)
        {
            ++m_UnitSortKind;
            m_UnitSortKind = (E_SORT)((int)m_UnitSortKind % 15);
            kind = m_UnitSortKind;
        }
        for (int i = 0; i < m_PlayerUnits.Count; ++i)
        {
            m_PlayerUnitsSort.Add(m_PlayerUnits[i]);
        }

        // A kind with no case here leaves the copy in m_PlayerUnits order. List.Sort is not
        // stable, so the instance_id step at the end of each comparer is what fixes the order of
        // equal units.
        switch (kind)
        {
            case E_SORT.DEFAULT:
                m_PlayerUnitsSort.Sort(Compare_default);
                break;
            case E_SORT.DATE:
                m_PlayerUnitsSort.Sort(Compare_date);
                break;
            case E_SORT.HP:
                m_PlayerUnitsSort.Sort(Compare_hp);
                break;
            case E_SORT.STR:
                m_PlayerUnitsSort.Sort(Compare_str);
                break;
            case E_SORT.HEAL:
                m_PlayerUnitsSort.Sort(Compare_heal);
                break;
            case E_SORT.CLASS:
                m_PlayerUnitsSort.Sort(Compare_class);
                break;
            case E_SORT.LEVEL:
                m_PlayerUnitsSort.Sort(Compare_level);
                break;
            case E_SORT.RARE:
                m_PlayerUnitsSort.Sort(Compare_rare);
                break;
            case E_SORT.YORISHIRO_EXP:
                m_PlayerUnitsSort.Sort(Compare_yorishiro);
                break;
            case E_SORT.ZUKAN:
                m_PlayerUnitsSort.Sort(Compare_zukan);
                break;
        }
    }

    /// <summary>
    /// Sorts again with the kind stored in m_UnitSortKind.
    /// </summary>
    public static void UnitSortCurType()
    {
        SortUnit(m_UnitSortKind);
    }

    /// <summary>
    /// Orders units by instance_id, lowest first.
    /// </summary>
    static int Compare_date(UnitData a, UnitData b)
    {
        if (a.instance_id < b.instance_id)
        {
            return -1;
        }
        if (a.instance_id > b.instance_id)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Order: attribute ascending, then g_id descending, then level descending, then instance_id
    /// ascending. Example: with equal attributes, g_id 30 comes before g_id 25.
    /// </summary>
    static int Compare_common(UnitData a, UnitData b)
    {
        if (a.master.attribute < b.master.attribute)
        {
            return -1;
        }
        if (a.master.attribute > b.master.attribute)
        {
            return 1;
        }

        if (a.master.g_id < b.master.g_id)
        {
            return 1;
        }
        if (a.master.g_id > b.master.g_id)
        {
            return -1;
        }

        if (a.level < b.level)
        {
            return 1;
        }
        if (a.level > b.level)
        {
            return -1;
        }

        if (a.instance_id < b.instance_id)
        {
            return -1;
        }
        if (a.instance_id > b.instance_id)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Each unit's active-party position is made 1-based, and a result of 0 is treated as not in
    /// the party.
    /// </summary>
    static int PartyMemberCheck(ref UnitData a, ref UnitData b)
    {
        int party_check = 0;
        int aPartyNo = m_PartyInfo.GetActivePartyMemberID(a.instance_id) + 1;
        int bPartyNo = m_PartyInfo.GetActivePartyMemberID(b.instance_id) + 1;
        // Unless QUEST_CONFIRM_MODE_6 is set, positions above 3 also count as not in the party.
        if (! MMUnitPartyList.QUEST_CONFIRM_MODE_6)
        {
            if (aPartyNo > 3)
            {
                aPartyNo = 0;
            }
            if (bPartyNo > 3)
            {
                bPartyNo = 0;
            }
        }
        // Party members come before other units and are ordered by position: positions 1 and 3
        // give -2, so a comes first. With the mode off, positions 2 and 5 become 2 and 0, giving
        // -1. If neither unit is a member, the result is 0.
        if (aPartyNo != 0 || bPartyNo != 0)
        {
            if (aPartyNo == 0)
            {
                party_check = 1;
            }
            else if (bPartyNo == 0)
            {
                party_check = -1;
            }
            else
            {
                party_check = aPartyNo - bPartyNo;
            }
        }
        return party_check;
    }

    /// <summary>
    /// Puts active party members first, then falls back to the common order.
    /// </summary>
    static int Compare_default(UnitData a, UnitData b)
    {
        int party_check = PartyMemberCheck(ref a,ref b);
        if (party_check != 0) {
            return party_check;
        }
        return Compare_common(a, b);
    }

    /// <summary>
    /// Higher hp first; equal hp falls back to Compare_common.
    /// </summary>
    static int Compare_hp(UnitData a, UnitData b)
    {
        if (a.hp < b.hp)
        {
            return 1;
        }
        if (a.hp > b.hp)
        {
            return -1;
        }
        return Compare_common(a, b);
    }

    /// <summary>
    /// Higher attack first; equal attack falls back to Compare_common.
    /// </summary>
    static int Compare_str(UnitData a, UnitData b)
    {
        if (a.attack < b.attack)
        {
            return 1;
        }
        if (a.attack > b.attack)
        {
            return -1;
        }
        return Compare_common(a, b);
    }

    /// <summary>
    /// Higher heal first; equal heal falls back to Compare_common.
    /// </summary>
    static int Compare_heal(UnitData a, UnitData b)
    {
        if (a.heal < b.heal)
        {
            return 1;
        }
        if (a.heal > b.heal)
        {
            return -1;
        }
        return Compare_common(a, b);
    }

    // 図鑑へ並び変えてからの外部アクセス用
    public static int Compare_zukan(UnitData a, UnitData b)
    {
        // Orders by g_id ascending; for equal g_id, Compare_common's g_id step is also equal, so
        // attribute, level and instance_id decide.
        if (a.master.g_id < b.master.g_id)
        {
            return -1;
        }
        if (a.master.g_id > b.master.g_id)
        {
            return 1;
        }
        return Compare_common(a, b);
    }

    // カスタムソート
    static int Compare_custom(UnitData a, UnitData b, COMPARE_TYPE[] types)
    {
        // A null key list makes every pair compare equal.
        if (types == null)
            return 0;
        // Keys are applied in array order, and the first key that differs decides. Directions:
        // instance_id, g_id, attribute and style ascending; level, hp, attack, heal, category and
        // UnionPoint descending. A key with no case has no effect.
        for (int i = 0; i < types.Length; ++i)
        {
            switch (types[i])
            {
                case COMPARE_TYPE.INSTANCEID://個体ユニークID
                    {
                        if (a.instance_id < b.instance_id)
                        {
                            return -1;
                        }
                        if (a.instance_id > b.instance_id)
                        {
                            return 1;
                        }
                    }
                    break;
                case COMPARE_TYPE.ZUKAN://図鑑ＩＤ
                    {
                        if (a.master.g_id < b.master.g_id)
                        {
                            return -1;
                        }
                        if (a.master.g_id > b.master.g_id)
                        {
                            return 1;
                        }
                    }
                    break;
                case COMPARE_TYPE.LEVEL://レベル
                    {
                        if (a.level < b.level)
                        {
                            return 1;
                        }
                        if (a.level > b.level)
                        {
                            return -1;
                        }
                    }
                    break;
                case COMPARE_TYPE.ATTRIBUTE://属性
                    {
                        if (a.master.attribute < b.master.attribute)
                        {
                            return -1;
                        }
                        if (a.master.attribute > b.master.attribute)
                        {
                            return 1;
                        }
                    }
                    break;
                case COMPARE_TYPE.HP://生命力
                    {
                        if (a.hp < b.hp)
                        {
                            return 1;
                        }
                        if (a.hp > b.hp)
                        {
                            return -1;
                        }
                    }
                    break;
                case COMPARE_TYPE.ATTACK://力
                    {
                        if (a.attack < b.attack)
                        {
                            return 1;
                        }
                        if (a.attack > b.attack)
                        {
                            return -1;
                        }
                    }
                    break;
                case COMPARE_TYPE.HEAL://回復
                    {
                        if (a.heal < b.heal)
                        {
                            return 1;
                        }
                        if (a.heal > b.heal)
                        {
                            return -1;
                        }
                    }
                    break;
                case COMPARE_TYPE.CLASS://クラス
                    {
                        // CLASS compares master.style, lowest first.
                        if (a.master.style < b.master.style)
                        {
                            return -1;
                        }
                        if (a.master.style > b.master.style)
                        {
                            return 1;
                        }
                    }
                    break;
                case COMPARE_TYPE.RERA://レア度
                    {
                        // RERA compares master.category, highest first.
                        if (a.master.category < b.master.category)
                        {
                            return 1;
                        }
                        if (a.master.category > b.master.category)
                        {
                            return -1;
                        }
                    }
                    break;
                case COMPARE_TYPE.EXP://経験値
                    {
                        // UnionPoint is called twice for each unit per comparison.
                        if (a.UnionPoint() < b.UnionPoint())
                        {
                            return 1;
                        }
                        if (a.UnionPoint() > b.UnionPoint())
                        {
                            return -1;
                        }
                    }
                    break;
            }
        }
        return 0;
    }
    #region カスタムソートでのみ使用する比較処理

    // クラス優先=>属性=>レベル=>個体ユニークＩＤ
    static int Compare_class(UnitData a, UnitData b)
    {
        // Order: style ascending, attribute ascending, level descending, instance_id ascending.
        COMPARE_TYPE[] types = new COMPARE_TYPE[] { COMPARE_TYPE.CLASS, COMPARE_TYPE.ATTRIBUTE, COMPARE_TYPE.LEVEL, COMPARE_TYPE.INSTANCEID };
        return Compare_custom(a, b, types);
    }

    // レベル優先=>属性=>クラス=>個体ユニークＩＤ
    static int Compare_level(UnitData a, UnitData b)
    {
        // Order: level descending, attribute ascending, style ascending, instance_id ascending.
        COMPARE_TYPE[] types = new COMPARE_TYPE[] { COMPARE_TYPE.LEVEL, COMPARE_TYPE.ATTRIBUTE, COMPARE_TYPE.CLASS, COMPARE_TYPE.INSTANCEID };
        return Compare_custom(a, b, types);
    }

    // レア度優先=>個体ユニークＩＤ
    static int Compare_rare(UnitData a, UnitData b)
    {
        // Order: category descending, then instance_id ascending.
        COMPARE_TYPE[] types = new COMPARE_TYPE[] { COMPARE_TYPE.RERA, COMPARE_TYPE.INSTANCEID };
        return Compare_custom(a, b, types);
    }
    #endregion カスタムソートでのみ使用する比較処理

}
