using System;
using System.Collections.Generic;
using MasterDataRTD;
using CommunicationRTD;
using MsgPack;
using MultiDefines;
#if !NG_P31_API_LIBARARY
using System.Security.Cryptography;
#endif

public partial class ClientData
{
    /// <summary>
    /// マルチクエスト内の結果のデータ
    /// </summary>
    public static List<MultiQuestResult> m_MultiResult = new List<MultiQuestResult>();

    // クライアント側が管理するデータ
    // クエスト画面のものとはまた別
    /// <summary>
    /// パーティー情報
    /// </summary>
    public static MasterDataRTD.PartyInfo m_PartyInfo = null;
    public static bool isDownload = false;
    public static string m_UneiInfo = "[FF00FF]TEST[-]0001";

    #region 個別リクエストした日時
    public static System.DateTime m_ComPlayerDataTime = System.DateTime.MinValue;
    public static System.DateTime m_UnitDataTime = System.DateTime.MinValue;
    public static System.DateTime m_FriendDataTime = System.DateTime.MinValue;
    public static System.DateTime m_PresentDataTime = System.DateTime.MinValue;
    public static System.DateTime m_HelperDataTime = System.DateTime.MinValue;
    #endregion

    /// <summary>
    /// ユーザー認証APIの結果から取ってくる
    /// </summary>
    public static CommunicationRTD.AuthResult m_AuthUserData = null;

    /// <summary>
    /// プレイヤーデータ
    /// </summary>
    public static CommunicationRTD.ComPlayerData m_ComPlayerData = new ComPlayerData();

    /// <summary>
    /// プレイヤーログイン情報
    /// </summary>
    public static CommunicationRTD.LoginData m_PlayerLogin = null;
    public static System.DateTime m_PlayerLoginTime;
    public static string m_CreateUserTime = null;
    public static MasterDataRTD.UnitData m_PlayerLeaderUnit = null;
    public static List<MasterDataRTD.UnitData> m_PlayerUnitsSort;
    public static List<MasterDataRTD.UnitData> m_PlayerUnits = null;

    /// <summary>
    /// フレンド
    /// </summary>
    public static List<CommunicationRTD.FriendData> m_Friends = new List<CommunicationRTD.FriendData>(300);
    public static List<CommunicationRTD.FriendData> m_FriendsPost = new List<CommunicationRTD.FriendData>(100);
    public static List<CommunicationRTD.FriendData> m_FriendsApply = new List<CommunicationRTD.FriendData>(100);

    /// <summary>
    /// プレゼント
    /// </summary>
    public static List<CommunicationRTD.PresentData> m_Presents = new List<CommunicationRTD.PresentData>(200);

    /// <summary>
    /// ヘルパー
    /// </summary>
    public static CommunicationRTD.HelperData[] m_Helpers = null;

    public static List<ClientData.UnitParty> m_UnitParty = new List<ClientData.UnitParty>(6);

    public static bool m_Battling = false;

    /// <summary>
    /// ヘルパー選択インデックス
    /// </summary>
    public static byte m_SelectedHelperIndex = MMHelper.FIX_HELPER_NONSELECT_INDEX;

    /// <summary>
    /// 検索したフレンドの結果
    /// </summary>
    public static CommunicationRTD.SearchedFriend m_SearchedFriend = null;

    /// <summary>
    /// マスターデータを更新する必要があるか
    /// </summary>
    public static bool mb_UpdateMaster = false;

    /// <summary>
    /// ログインが必要かどうかのフラグ
    /// </summary>
    public static bool mb_RequestLogin = false;

    /// <summary>
    /// ログインAPIをコールした日時をチェックするかどうかのフラグ
    /// </summary>
    public static bool mb_LoginTimestampCheck = true;

    /// <summary>
    /// 所持アクセサリー
    /// </summary>
    public static List<MasterDataRTD.AccessoryData> m_PlayerAccessories = null;
    public static List<MasterDataRTD.AccessoryData> m_PlayerAcceSort;

    /// <summary>
    /// クエスト開始ボタンを押して送られてきたパーティーの情報
    /// </summary>
    static public CharacterData[] m_BattleParty = null;
    static public ulong[] m_uBattleUnitInstanceIds = new ulong[GlobalDefines.PartyMemberMax];

    /// <summary>
    /// バトルに行く前のクエスト情報
    /// </summary>
    static public MasterDataRTD.QuestMaster m_SelectedQuest = null;
    static public MasterDataRTD.MultiQuestMaster m_SelectedMultiQuest = null;
    static public MasterDataRTD.EnemyTableMaster m_EnemyTable = null;
    static public MasterDataRTD.EnemyArrangeTable m_EnemyArrange = null;

    #region 「宝石をもらえる確率」「経験値もらえる確率」「きせき確率」まとめ
    public static bool m_StaminaHalf = false;

    /// <summary>
    /// きせきの正の値(金)
    /// </summary>
    public static bool m_DoubleMoney = false;

    /// <summary>
    /// きせきの正の値(経験値)
    /// </summary>
    public static bool m_DoubleExp = false;

    public static bool m_DoubleSoul = false;

    /// <summary>
    /// きせきの正の値(ドロップ)
    /// </summary>
    public static bool m_DoubleDrop = false;

    public static ClientData.SeqLoginBonus m_ExtLife = new ClientData.SeqLoginBonus();

    public static ClientData.SeqLoginBonus m_ExtAttack = new ClientData.SeqLoginBonus();

    public static ClientData.SeqLoginBonus m_ExtHeal = new ClientData.SeqLoginBonus();

    public static ClientData.SeqLoginBonus m_ExtFriendPt = new ClientData.SeqLoginBonus();
    #endregion

    /// <summary>
    /// リストにあるユニット以外にお気に入りのユニットの損失分
    /// </summary>
    public static List<MasterDataRTD.UnitFlag> m_DiffUnitFavorite = new List<MasterDataRTD.UnitFlag>();

    /// <summary>
    /// 古文書取得
    /// </summary>
    public static List<DropBooks> m_Books = null;

    /// <summary>
    /// リザルト用データ
    /// </summary>
    public static bool m_BattleWin = false; // バトルに勝ったか
    public static uint m_GotExp = 0; // バトルで獲得した経験値
    public static uint m_GotMoney = 0; // バトルで獲得した金
    public static uint m_GotSoul = 0;  // バトルで獲得した魂
    public static int m_KillCount = 0; // 倒した敵の数

    /// <summary>
    /// チャレンジを受注対象のID
    /// </summary>
    public static List<int> m_ChallengeID = null;

    /// <summary>
    /// クエストチャレンジの状態
    /// </summary>
    public static CommunicationRTD.QuestChallengeState[] m_ChallengeState;

    /// <summary>
    /// 最終クリアクエストがデータベースにデータが存在するか
    /// </summary>
    public static bool m_LastQuestClear_V990 = false;

    /// <summary>
    /// 次のクエスト階層に移動するかどうか
    /// </summary>
    public static bool m_QuestNextHierarchy = false;

    /// <summary>
    /// クエスト階層
    /// </summary>
    public static int m_QuestHierarchy = 0;

    /// <summary>
    /// 結果用のキャラクター情報
    /// </summary>
    public static List<QuestResultData> m_QuestResult = null;

    /// <summary>
    /// 結果用のプレイヤー情報
    /// </summary>
    public static List<CommunicationRTD.ComPlayerDataQC> m_QuestResultPlayer = null; 

    /// <summary>
    /// 受け取っている最新の情報
    /// </summary>
    public static CommunicationRTD.EnemyInfo[] m_LastGetEnemyInfo = null;

    /// <summary>
    /// 撃破箇数.
    /// </summary>
    public static int m_DeathDropCount = 0;

    /// <summary>
    /// 状態が変わる会話フラグ
    /// 会話時のみ書き換えOK(リクエスト時に初期化)
    /// </summary>
    public static uint m_QuestClearTalkID = 0;

    /// <summary>
    /// 会話情報
    /// </summary>
    public static UITalkManager.TalkData m_TalkDataTemp = null;

    /// <summary>
    /// クエスト開始時の会話リクエストID
    /// </summary>
    public static uint m_RequestTalkID = 0;

    /// <summary>
    /// クエスト開始時のマップイベントリクエストID
    /// </summary>
    public static uint m_RequestMapEventID = 0;

    /// <summary>
    /// ワールドID
    /// </summary>
    public static uint m_QuestWorldID = 0;

    /// <summary>
    /// フィールドID
    /// </summary>
    public static uint m_QuestFieldID = 0;

    /// <summary>
    /// エリアID
    /// </summary>
    public static uint m_QuestAreaID = 0;

    /// <summary>
    /// マップイベントID
    /// </summary>
    public static uint m_MapEventID = 0;

    public static uint m_QuestMultiFieldID = 0;

    /// <summary>
    /// クエスト選択グループ(フィールドかエリアかの判断用)
    /// </summary>
    public static eQuestGroup m_QuestGroupType = eQuestGroup.AREA_MASTER;

    /// <summary>
    /// フィールド選択時のワールド状態継承
    /// </summary>
    public static bool m_useLastMapWorld = true;

    /// <summary>
    /// イベント選択時のフィールド状態継承
    /// </summary>
    public static bool m_useLastEventList = false;

    /// <summary>
    /// エリア開放フラグ
    /// </summary>
    public static bool m_IsEditAreaNewFlag = false;

    /// <summary>
    /// フィールド開放フラグ
    /// </summary>
    public static bool m_IsEditFieldNewFlag = false;

    // マルチ参加チケット受信までの残し秒
    private static int m_MultiTicketRecoverSec = 0;

    // ガチャ召喚で召喚したユニット
    public static MasterDataRTD.UnitData m_GachaUnit = null;

    // プレゼント受け取りで受け取ったユニット
    public static MasterDataRTD.UnitData m_PresentUnit = null;

    // ガチャ召喚で召喚したユニットの詳細データ
    public static MasterDataRTD.GachaGetUnitDatas[] m_GachaGetUnits = null;

    // ガチャバナーデータ
    public static MasterDataRTD.GachaBanner[] m_GachaBanner = null;

    /// <summary>
    /// 新規ユーザー選択キャラクター
    /// </summary>
    public static FirstPlayerUnit[] firstPlayerUnit
        = new FirstPlayerUnit[] { new FirstPlayerUnit(17270, 5, 11102, 5, 10030, 2),
                                              new FirstPlayerUnit(17264, 5, 11112, 5, 10033, 2),
                                              new FirstPlayerUnit(17273, 5, 11100, 5, 10021, 2),
                                              new FirstPlayerUnit(17267, 5, 11133, 5, 10000, 2) };

    /// <summary>
    /// icon_combination.pngが使用されているアセットバンドル
    /// </summary>
    public static UIAtlas m_IconAtlas1 = null;
    /// <summary>
    /// icon_ability_boost.pngが使用されているアセットバンドル
    /// </summary>
    public static UIAtlas m_IconAtlas2 = null;

    /// <summary>
    /// ユーザーランクマスター
    /// </summary>
    public static MasterDataRTD.UserRankMaster[] m_UserRankMaster = null;
    /// <summary>
    /// ユニットマスター
    /// </summary>
    public static MasterDataRTD.UnitMaster[] m_UnitMaster = null;

    /// <summary>
    /// パーティスキル
    /// </summary>
    public static MasterDataRTD.PartySkillMaster[] m_PartySkillMaster = null;
    public static MasterDataRTD.PartySkillRankMaster[] m_PartySkillRankMaster = null;

    /// <summary>
    /// アクティブスキル
    /// </summary>
    public static MasterDataRTD.ActiveSkillMaster[] m_ActiveSkillMaster = null;
    public static MasterDataRTD.ActiveSkillRankMaster[] m_ActiveSkillRankMaster = null;

    /// <summary>
    /// 敵キャラ
    /// </summary>
    public static MasterDataRTD.EnemyUnitMaster[] m_EnemyUnitMaster = null;
    public static MasterDataRTD.EnemyTableMaster[] m_EnemyTableMaster = null;

    /// <summary>
    /// クエストマスター
    /// </summary>
    public static MasterDataRTD.QuestMaster[] m_QuestMaster = null;
    static Dictionary<int, MasterDataRTD.QuestMaster> m_QuestDictAll = null;
    static Dictionary<int, List<MasterDataRTD.QuestMaster>> m_QuestDictByArea = null;

    /// <summary>
    /// 月間ログインボーナス
    /// </summary>
    public static MasterDataRTD.MonthlyLoginBonusMaster[] m_MonthlyLoginBonusMaster = null;

    /// <summary>
    /// 連続ログインボーナス
    /// </summary>
    public static MasterDataRTD.SequenceLoginBonusMaster[] m_SequenceLoginBonusMaster = null;

    /// <summary>
    /// 販売物のマスター
    /// </summary>
    public static MasterDataRTD.ShopProductMaster[] m_ShopProductMaster = null;

    /// <summary>
    /// グローバルパラメーター
    /// </summary>
    public static MasterDataRTD.GlobalParamsMaster[] m_GlobalParamsMaster = null;

    /// <summary>
    /// クエストチャレンジのマスター
    /// </summary>
    public static MasterDataRTD.QuestChallengeMaster[] m_QuestChallengeMaster = null;

    /// <summary>
    /// クエストチャレンジ報酬のマスター
    /// </summary>
    public static MasterDataRTD.QuestChallengeRewardMaster[] m_QuestChallengeRewardMaster = null;

    /// <summary>
    /// スペシャルイベントのマスター
    /// </summary>
    public static MasterDataRTD.SpEventMaster[] m_SpEventMaster = null;

    /// <summary>
    /// パネルスキルのマスター
    /// </summary>
    public static MasterDataRTD.PanelSkillMaster[] m_PanelSkillMaster = null;
    public static MasterDataRTD.PanelSkillRankMaster[] m_PanelSkillRankMaster = null;

    /// <summary>
    /// アクセサリーのマスター
    /// </summary>
    public static MasterDataRTD.AccessoryMaster[] m_AccessoryMaster = null;

    /// <summary>
    /// リミットスキルのマスター
    /// </summary>
    public static MasterDataRTD.LimitSkillMaster[] m_LimitSkillMaster = null;
    public static MasterDataRTD.LimitSkillRankMaster[] m_LimitSkillRankMaster = null;

    /// <summary>
    /// 会話のマスター
    /// </summary>
    public static MasterDataRTD.TalkDialogHeaderMaster[] m_TalkDialogHeaderMaster = null;

    /// <summary>
    /// エリアのマスター
    /// </summary>
    public static MasterDataRTD.QuestAreaMaster[] m_QuestAreaMaster = null;

    /// <summary>
    /// フィールドのマスター
    /// </summary>
    public static MasterDataRTD.QuestFieldMaster[] m_QuestFieldMaster = null;

    /// <summary>
    /// ワールドのマスター
    /// </summary>
    public static MasterDataRTD.QuestWorldMaster[] m_QuestWorldMaster = null;

    /// <summary>
    /// マップイベントのマスター
    /// </summary>
    public static MasterDataRTD.MapEventMaster[] m_MapEventMaster = null;

    /// <summary>
    /// ガチャアイテムのマスター
    /// </summary>
    public static MasterDataRTD.GachaItemMaster[] m_GachaItemMaster = null;

    /// <summary>
    /// メインアセットバンドルテーブルのマスター
    /// </summary>
    public static MasterDataRTD.AssetBundleMaster[] m_MainAssetBundleMaster = null;
    /// <summary>
    /// クエストアセットバンドルテーブルのマスター
    /// </summary>
    public static MasterDataRTD.AssetBundleMaster[] m_QuestAssetBundleMaster = null;

    /// <summary>
    /// プレイヤーのマップイベント進捗管理
    /// </summary>
    public static CommunicationRTD.MapEventCount[] m_MapEventCount = null;

    /// <summary>
    /// 【機能拡充】精霊の木
    /// </summary>
    public static MasterDataRTD.SpiritsTreeMaster[] m_SpiritsTreeMaster = null;
    public static MasterDataRTD.SpiritsNutsMaster[] m_SpiritsNutsMaster = null;
    public static MasterDataRTD.SpiritsNutsPositionMaster[] m_SpiritsNutsPositionMaster = null;
    public static MasterDataRTD.SpiritsAddMaster[] m_SpiritsAddMaster = null;
    public static MasterDataRTD.SpiritsCollectionMaster[] m_SpiritsCollectionMaster = null;
    public static MasterDataRTD.SpiritsActionMaster[] m_SpiritsActionMaster = null;
    public static MasterDataRTD.SpiritsPositionMaster[] m_SpiritsPositionMaster = null;
    public static MasterDataRTD.SpiritsParamMaster[] m_SpiritsParamMaster = null;
    public static MasterDataRTD.SpiritsNutsQueueMaster[] m_SpiritsNutsQueueMaster = null;

    /// <summary>
    /// 【機能拡充】マルチクエスト情報保持
    /// </summary>
    public static MasterDataRTD.MultiQuestMaster[] m_MultiQuestMaster = null;
    public static MasterDataRTD.MultiContributionMaster[] m_MultiContributionMaster = null;
    public static MasterDataRTD.MultiRewardMaster[] m_MultiRewardMaster = null;

    // お気に入りアクセサリー強化をしたかどうか
    public static bool sm_OpenedAccessory = false;

    /// <summary>
    /// 敵情報ポインタ
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, EnemyData> m_Enemies = null;

    /// <summary>
    /// MsgPack.Net
    /// </summary>
    public static ObjectPacker sm_MsgPack = new ObjectPacker();

    public static bool mb_AccessoryOpened = false;

    public static E_SORT m_UnitSortKind = E_SORT.DEFAULT;
    public static E_SORT m_FriendSortKind = E_SORT.DEFAULT;

    public static MasterDataRTD.UnitMaster dummyUnitMaster = new UnitMaster();

    public static int m_APRecoverCheckAP = 0;
    public static double m_APRecoverSaverUpdate = 0;
    public static double m_APRecoverBaseSecond = 0;
    public static double m_APRecoverRemainSecondAll = 0;
    public static double m_APRecoverRemainSecond = 0; // 最終的に使われる
    public static DateTime m_APBeforeTime = System.DateTime.Now.ToUniversalTime();
    static int m_PreTommorowTimeStamp = 0;
    static bool mb_ReLoginTimeStamp = false;

    public static CommunicationRTD.RequestClearQuest3.MultiChatInfo[] m_MultiKpi_Chat = null;

    /// <summary>
    /// エンハンスレベル
    /// </summary>
    public static int[] m_LifeAttrEnhance = null;
    public static int[] m_AttackAttrEnhance = null;
    static int[] m_LifeClassEnhance = null;
    static int[] m_AttackClassEnhance = null;

    static Action m_Action1 = null;
    static Action m_Action2 = null;
    static Action m_Action3 = null;
    static Action m_Action4 = null;

    /// <summary>
    /// チャレンジクエストのクリアフラグ
    /// </summary>
    /// <param name="challenge_ID"></param>
    /// <returns></returns>
    public static bool GetQuesutChallengeFlag( int challenge_ID )
    {
        if( m_ChallengeState == null ) return false;
        for(int index = 0; index < m_ChallengeState.Length; index++ )
            if( m_ChallengeState[ index ].challenge_id == challenge_ID )
            {
                if( m_ChallengeState[ index ].state == 1 )
                    return true;
                return false;
            }
        return false;
    }

    /// <summary>
    /// パーティスキルマスター取得
    /// </summary>
    /// <param name="id">スキルID</param>
    /// <returns></returns>
    public static MasterDataRTD.PartySkillMaster GetPartySkillMaster(int id)
    {
        if (id == 0)
            return (null);
        for (int count = 0; count < m_PartySkillMaster.Length; count++)
        {
            if (m_PartySkillMaster[count].id == id)
                return (m_PartySkillMaster[count]);
        }
        return (null);
    }

    /// <summary>
    /// パーティスキルマスター取得
    /// </summary>
    /// <param name="unitMaster"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static MasterDataRTD.PartySkillMaster GetPartySkillMaster(MasterDataRTD.UnitMaster unitMaster, int level)
    {
        if (unitMaster == null) return (null);

        if (unitMaster.p_skill_id == 0) return (null);

        MasterDataRTD.PartySkillRankMaster partySkillMasterData = null;
        if (m_PartySkillMaster == null)
            return (null);

        for (int count = 0; count < m_PartySkillRankMaster.Length; count++)
        {
            if (m_PartySkillRankMaster[count].id == unitMaster.p_skill_id)
            {
                partySkillMasterData = m_PartySkillRankMaster[count];
                break;
            }
        }
        if (partySkillMasterData == null)
            return (null);

        int ret_level = 0;
        if (1 <= level && level <= 9)
            ret_level = partySkillMasterData.skill_01_09;
        else if (10 <= level && level <= 19)
            ret_level = partySkillMasterData.skill_10_19;
        else if (20 <= level && level <= 29)
            ret_level = partySkillMasterData.skill_20_29;
        else if (30 <= level && level <= 39)
            ret_level = partySkillMasterData.skill_30_39;
        else if (40 <= level && level <= 49)
            ret_level = partySkillMasterData.skill_40_49;
        else if (50 <= level && level <= 59)
            ret_level = partySkillMasterData.skill_50_59;
        else if (60 <= level && level <= 69)
            ret_level = partySkillMasterData.skill_60_69;
        else if (70 <= level && level <= 79)
            ret_level = partySkillMasterData.skill_70_79;
        else if (80 <= level && level <= 89)
            ret_level = partySkillMasterData.skill_80_89;
        else if (90 <= level && level <= 99)
            ret_level = partySkillMasterData.skill_90_99;
        else if (level == 100)
            ret_level = partySkillMasterData.skill_100;

        if (ret_level == 0)
            return (null);

        for (int count = 0; count < m_PartySkillMaster.Length; count++)
        {
            if (m_PartySkillMaster[count].id == ret_level)
            {
                return (m_PartySkillMaster[count]);
            }
        }
        return (null);
    }

    /// <summary>
    /// アクティブスキルマスター取得
    /// </summary>
    /// <param name="id">スキルID</param>
    /// <returns></returns>
    public static MasterDataRTD.ActiveSkillMaster GetActiveSkillMaster(int id)
    {
        if (id == 0)
            return (null);
        for (int count = 0; count < m_ActiveSkillMaster.Length; count++)
        {
            if (m_ActiveSkillMaster[count].id == id)
                return (m_ActiveSkillMaster[count]);
        }
        return (null);
    }

    /// <summary>
    /// アクティブスキルマスター取得
    /// </summary>
    /// <param name="unitMaster"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static MasterDataRTD.ActiveSkillMaster GetActiveSkillMaster(MasterDataRTD.UnitMaster unitMaster, int level)
    {
        if (unitMaster == null) return (null);

        if (unitMaster.a_skill_id == 0) return (null);

        MasterDataRTD.ActiveSkillRankMaster activeSkillMasterData = null;
        if (m_ActiveSkillMaster == null)
            return (null);

        for (int count = 0; count < m_ActiveSkillRankMaster.Length; count++)
        {
            if (m_ActiveSkillRankMaster[count].id == unitMaster.a_skill_id)
            {
                activeSkillMasterData = m_ActiveSkillRankMaster[count];
                break;
            }
        }
        if (activeSkillMasterData == null)
            return (null);

        int ret_level = 0;
        if (1 <= level && level <= 9)
            ret_level = activeSkillMasterData.skill_01_09;
        else if (10 <= level && level <= 19)
            ret_level = activeSkillMasterData.skill_10_19;
        else if (20 <= level && level <= 29)
            ret_level = activeSkillMasterData.skill_20_29;
        else if (30 <= level && level <= 39)
            ret_level = activeSkillMasterData.skill_30_39;
        else if (40 <= level && level <= 49)
            ret_level = activeSkillMasterData.skill_40_49;
        else if (50 <= level && level <= 59)
            ret_level = activeSkillMasterData.skill_50_59;
        else if (60 <= level && level <= 69)
            ret_level = activeSkillMasterData.skill_60_69;
        else if (70 <= level && level <= 79)
            ret_level = activeSkillMasterData.skill_70_79;
        else if (80 <= level && level <= 89)
            ret_level = activeSkillMasterData.skill_80_89;
        else if (90 <= level && level <= 99)
            ret_level = activeSkillMasterData.skill_90_99;
        else if (level == 100)
            ret_level = activeSkillMasterData.skill_100;

        if (ret_level == 0)
            return (null);

        for (int count = 0; count < m_ActiveSkillMaster.Length; count++)
        {
            if (m_ActiveSkillMaster[count].id == ret_level)
            {
                return (m_ActiveSkillMaster[count]);
            }
        }
        return (null);
    }

    public static int GetActiveSkillMasterLevel(MasterDataRTD.UnitMaster unitMaster, int level)
    {
        if (unitMaster == null) return 0;

        if (unitMaster.a_skill_id == 0) return 0;

        MasterDataRTD.ActiveSkillRankMaster activeSkillMasterData = null;
        for (int count = 0; count < m_ActiveSkillRankMaster.Length; count++)
        {
            if (m_ActiveSkillRankMaster[count].id == unitMaster.a_skill_id)
            {
                activeSkillMasterData = m_ActiveSkillRankMaster[count];
                break;
            }
        }
        if (activeSkillMasterData == null)
            return 0;


        int ret_level = 0;
        if (1 <= level && level <= 9)
            ret_level = activeSkillMasterData.skill_01_09;
        else if (10 <= level && level <= 19)
            ret_level = activeSkillMasterData.skill_10_19;
        else if (20 <= level && level <= 29)
            ret_level = activeSkillMasterData.skill_20_29;
        else if (30 <= level && level <= 39)
            ret_level = activeSkillMasterData.skill_30_39;
        else if (40 <= level && level <= 49)
            ret_level = activeSkillMasterData.skill_40_49;
        else if (50 <= level && level <= 59)
            ret_level = activeSkillMasterData.skill_50_59;
        else if (60 <= level && level <= 69)
            ret_level = activeSkillMasterData.skill_60_69;
        else if (70 <= level && level <= 79)
            ret_level = activeSkillMasterData.skill_70_79;
        else if (80 <= level && level <= 89)
            ret_level = activeSkillMasterData.skill_80_89;
        else if (90 <= level && level <= 99)
            ret_level = activeSkillMasterData.skill_90_99;
        else if (level == 100)
            ret_level = activeSkillMasterData.skill_100;

        if (ret_level != 0)
            return 0;

        int ret_max = 0;
        if (activeSkillMasterData.skill_10_19 != 0) ret_max = 10;
        else if (activeSkillMasterData.skill_20_29 != 0) ret_max = 20;
        else if (activeSkillMasterData.skill_30_39 != 0) ret_max = 30;
        else if (activeSkillMasterData.skill_40_49 != 0) ret_max = 40;
        else if (activeSkillMasterData.skill_50_59 != 0) ret_max = 50;
        else if (activeSkillMasterData.skill_60_69 != 0) ret_max = 60;
        else if (activeSkillMasterData.skill_70_79 != 0) ret_max = 70;
        else if (activeSkillMasterData.skill_80_89 != 0) ret_max = 80;
        else if (activeSkillMasterData.skill_90_99 != 0) ret_max = 90;
        else if (activeSkillMasterData.skill_100 != 0) ret_max = 100;

        return ret_max;
    }
    public static int GetPartySkillMasterLevel(MasterDataRTD.UnitMaster unitMaster, int level)
    {
        if (unitMaster == null) return 0;

        if (unitMaster.p_skill_id == 0) return 0;

        MasterDataRTD.PartySkillRankMaster partySkillMasterData = null;
        for (int count = 0; count < m_PartySkillRankMaster.Length; count++)
        {
            if (m_PartySkillRankMaster[count].id == unitMaster.p_skill_id)
            {
                partySkillMasterData = m_PartySkillRankMaster[count];
                break;
            }
        }
        if (partySkillMasterData == null)
            return 0;


        int ret_level = 0;
        if (1 <= level && level <= 9)
            ret_level = partySkillMasterData.skill_01_09;
        else if (10 <= level && level <= 19)
            ret_level = partySkillMasterData.skill_10_19;
        else if (20 <= level && level <= 29)
            ret_level = partySkillMasterData.skill_20_29;
        else if (30 <= level && level <= 39)
            ret_level = partySkillMasterData.skill_30_39;
        else if (40 <= level && level <= 49)
            ret_level = partySkillMasterData.skill_40_49;
        else if (50 <= level && level <= 59)
            ret_level = partySkillMasterData.skill_50_59;
        else if (60 <= level && level <= 69)
            ret_level = partySkillMasterData.skill_60_69;
        else if (70 <= level && level <= 79)
            ret_level = partySkillMasterData.skill_70_79;
        else if (80 <= level && level <= 89)
            ret_level = partySkillMasterData.skill_80_89;
        else if (90 <= level && level <= 99)
            ret_level = partySkillMasterData.skill_90_99;
        else if (level == 100)
            ret_level = partySkillMasterData.skill_100;

        if (ret_level != 0)
            return 0;

        int ret_max = 0;
        if (partySkillMasterData.skill_10_19 != 0) ret_max = 10;
        else if (partySkillMasterData.skill_20_29 != 0) ret_max = 20;
        else if (partySkillMasterData.skill_30_39 != 0) ret_max = 30;
        else if (partySkillMasterData.skill_40_49 != 0) ret_max = 40;
        else if (partySkillMasterData.skill_50_59 != 0) ret_max = 50;
        else if (partySkillMasterData.skill_60_69 != 0) ret_max = 60;
        else if (partySkillMasterData.skill_70_79 != 0) ret_max = 70;
        else if (partySkillMasterData.skill_80_89 != 0) ret_max = 80;
        else if (partySkillMasterData.skill_90_99 != 0) ret_max = 90;
        else if (partySkillMasterData.skill_100 != 0) ret_max = 100;

        return ret_max;
    }

    public static int GetPanelSkillMasterLevel(MasterDataRTD.UnitMaster unitMaster, int level)
    {
        if (unitMaster == null) return 0;

        if (unitMaster.panel_skill_id == 0) return 0;

        MasterDataRTD.PanelSkillRankMaster panelSkillMasterData = null;
        for (int count = 0; count < m_PanelSkillRankMaster.Length; count++)
        {
            if (m_PanelSkillRankMaster[count].id == unitMaster.panel_skill_id)
            {
                panelSkillMasterData = m_PanelSkillRankMaster[count];
                break;
            }
        }
        if (panelSkillMasterData == null)
            return 0;


        int ret_level = 0;
        if (1 <= level && level <= 9)
            ret_level = panelSkillMasterData.skill_01_09;
        else if (10 <= level && level <= 19)
            ret_level = panelSkillMasterData.skill_10_19;
        else if (20 <= level && level <= 29)
            ret_level = panelSkillMasterData.skill_20_29;
        else if (30 <= level && level <= 39)
            ret_level = panelSkillMasterData.skill_30_39;
        else if (40 <= level && level <= 49)
            ret_level = panelSkillMasterData.skill_40_49;
        else if (50 <= level && level <= 59)
            ret_level = panelSkillMasterData.skill_50_59;
        else if (60 <= level && level <= 69)
            ret_level = panelSkillMasterData.skill_60_69;
        else if (70 <= level && level <= 79)
            ret_level = panelSkillMasterData.skill_70_79;
        else if (80 <= level && level <= 89)
            ret_level = panelSkillMasterData.skill_80_89;
        else if (90 <= level && level <= 99)
            ret_level = panelSkillMasterData.skill_90_99;
        else if (level == 100)
            ret_level = panelSkillMasterData.skill_100;

        if (ret_level != 0)
            return 0;

        int ret_max = 0;
        if (panelSkillMasterData.skill_10_19 != 0) ret_max = 10;
        else if (panelSkillMasterData.skill_20_29 != 0) ret_max = 20;
        else if (panelSkillMasterData.skill_30_39 != 0) ret_max = 30;
        else if (panelSkillMasterData.skill_40_49 != 0) ret_max = 40;
        else if (panelSkillMasterData.skill_50_59 != 0) ret_max = 50;
        else if (panelSkillMasterData.skill_60_69 != 0) ret_max = 60;
        else if (panelSkillMasterData.skill_70_79 != 0) ret_max = 70;
        else if (panelSkillMasterData.skill_80_89 != 0) ret_max = 80;
        else if (panelSkillMasterData.skill_90_99 != 0) ret_max = 90;
        else if (panelSkillMasterData.skill_100 != 0) ret_max = 100;

        return ret_max;
    }

    /// <summary>
    /// パネルスキルマスター取得
    /// </summary>
    /// <param name="id">スキルID</param>
    /// <returns></returns>
    public static MasterDataRTD.PanelSkillMaster GetPanelSkillMaster(int id)
    {
        if (id == 0)
            return (null);
        for (int count = 0; count < m_PanelSkillMaster.Length; count++)
        {
            if (m_PanelSkillMaster[count].id == id)
                return (m_PanelSkillMaster[count]);
        }
        return (null);
    }

    /// <summary>
    /// パネルスキルマスター取得
    /// </summary>
    /// <param name="unitMaster"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public static MasterDataRTD.PanelSkillMaster GetPanelSkillMaster(MasterDataRTD.UnitMaster unitMaster, int level)
    {
        if (unitMaster == null) return (null);

        if (unitMaster.panel_skill_id == 0) return (null);

        if (m_PanelSkillMaster == null)
            return (null);

        MasterDataRTD.PanelSkillRankMaster panelSkillMasterData = null;
        for (int count = 0; count < m_PanelSkillRankMaster.Length; count++)
        {
            if (m_PanelSkillRankMaster[count].id == unitMaster.panel_skill_id)
            {
                panelSkillMasterData = m_PanelSkillRankMaster[count];
                break;
            }
        }
        if (panelSkillMasterData == null)
            return (null);

        int ret_level = 0;
        if (1 <= level && level <= 9)
            ret_level = panelSkillMasterData.skill_01_09;
        else if (10 <= level && level <= 19)
            ret_level = panelSkillMasterData.skill_10_19;
        else if (20 <= level && level <= 29)
            ret_level = panelSkillMasterData.skill_20_29;
        else if (30 <= level && level <= 39)
            ret_level = panelSkillMasterData.skill_30_39;
        else if (40 <= level && level <= 49)
            ret_level = panelSkillMasterData.skill_40_49;
        else if (50 <= level && level <= 59)
            ret_level = panelSkillMasterData.skill_50_59;
        else if (60 <= level && level <= 69)
            ret_level = panelSkillMasterData.skill_60_69;
        else if (70 <= level && level <= 79)
            ret_level = panelSkillMasterData.skill_70_79;
        else if (80 <= level && level <= 89)
            ret_level = panelSkillMasterData.skill_80_89;
        else if (90 <= level && level <= 99)
            ret_level = panelSkillMasterData.skill_90_99;
        else if (level == 100)
            ret_level = panelSkillMasterData.skill_100;

        if (ret_level == 0)
            return (null);

        for (int count = 0; count < m_PanelSkillMaster.Length; count++)
        {
            if (m_PanelSkillMaster[count].id == ret_level)
            {
                return (m_PanelSkillMaster[count]);
            }
        }
        return (null);
    }

}
