/*
 * Drives a one-shot download of the server's master data tables, writing each one to disk through
 * ClientData, then requests level data one id at a time. Update runs a state machine keyed on mode
 * numbers. It loads saved data, registers a UUID when none is stored, authorizes and logs in, then
 * walks m_masters with one request per table. Each reply goes through ConvertToMasterData, which
 * picks JSON or MessagePack per table, deserializes the reply into its typed response and forwards
 * the session id. For the quest table it also caches the quest array in static state that the
 * later level-data loop uses as a bound. Every request this class starts is polled with
 * ComManager.IsEnd in the next mode before another is issued, so it never has two in flight at
 * once.
 */
using CommunicationRTD;
using MasterDataRTD;
using UnityEngine;

/// <summary>
/// Runs from Unity's frame loop through UIBase; m_Mode and BaseUpdate are inherited from that base,
/// and once Update reaches mode 900 no shown mode leads out of it again.
/// </summary>
public class DownLoadMasterDB : UIBase

{
	/// <summary>
	/// Ordered list of the tables fetched in modes 100 and 101. m_count indexes into it, so tables
	/// are downloaded in exactly this order and the loop ends after the last of its 30 entries.
	/// Every entry has a matching case in ConvertToMasterData. An entry without a case would
	/// convert to null, and that table would be skipped with no file written.
	/// </summary>
	public static MasterDataRTD.MASTERDB[] m_masters = new MasterDataRTD.MASTERDB[] {
		MasterDataRTD.MASTERDB.USER_RANK_MASTER,
		MasterDataRTD.MASTERDB.UNIT_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER,
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER,
		MasterDataRTD.MASTERDB.QUEST_MASTER,
		MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER,
		MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,
		MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER,
		MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER,
		MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER,
		MasterDataRTD.MASTERDB.SP_EVENT_MASTER,
		MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER,
		MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.ACCESSORY_MASTER,
		MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER,
		MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER,
		MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER,
		MasterDataRTD.MASTERDB.QUEST_AREA_MASTER,
		MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER,
		MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER,
		MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER,
		MasterDataRTD.MASTERDB.MAP_EVENT_MASTER,
		MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER,
		MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER,
		MasterDataRTD.MASTERDB.MULTI_QUEST_MASTER,
		MasterDataRTD.MASTERDB.MULTI_CONTRIBUTION_MASTER,
		MasterDataRTD.MASTERDB.MULTI_REWARD_MASTER
	   };

	/// <summary>
	/// Index of the next table in m_masters; reset to 0 when login ends and advanced once per
	/// completed reply.
	/// </summary>
	private int m_count = 0;
	/// <summary>
	/// Quest array taken from the QUEST_MASTER reply inside ConvertToMasterData, which is static
	/// and so can only write static fields. Mode 601 reads its Length as a second bound for the
	/// level-data loop, so QUEST_MASTER must have been converted before that loop runs.
	/// </summary>
	static MasterDataRTD.QuestMaster[] m_QuestMaster = null;
	/// <summary>
	/// Index into GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID for the level-data requests made in
	/// modes 600 and 601.
	/// </summary>
	private int m_questCount;



	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	protected void Update()
	{
		// The whole state machine is skipped on frames where BaseUpdate returns false. Each case
		// below does one step and sets the next mode, so every transition takes effect on the
		// following frame at the earliest.
		if (!BaseUpdate()) return;

		switch (m_Mode) {
		case 0:
			string a = ComManager.HostName;
			if (a.Equals ("Intra")) {
			}

			// Saved data has to be loaded before the check below, because m_UUID is read from it
			// straight away.
			SaveDataManager.Load ();
			// With no stored UUID, an API token is created and a new UUID is requested, then mode
			// 1 waits for the reply. With a UUID already stored, the flow goes straight to
			// authorization in mode 10.
			if (SaveDataManager.m_UUID == SaveDataManager.UUID_NA) {
				ComManager.CreateAPIToken ();
				ComManager.CreateUUID ("CreateMDB", GlobalDefines.MainUnitNumber [0]);
				m_Mode = m_Mode + 1;
			} else {
				m_Mode = 10;
			}
			break;

		case 1:
			// Polls until the UUID request has ended; only a PROC_CODE.OK return code moves on to
			// authorization.
			if (ComManager.IsEnd ()) {
				if (ComManager.GetReturnCode () == PROC_CODE.OK) {
					m_Mode = 10;
				} else {
					// On a non-OK reply the same UUID request is issued again and the mode stays
					// 1. This repeats every time a request ends without OK, with no count or
					// limit.
					ComManager.CreateUUID ("CreateMDB", GlobalDefines.MainUnitNumber [0]);
				}
			}
			break;

		case 10:
			// Authorization runs as a coroutine. Mode 11 polls ComManager.IsEnd rather than the
			// coroutine, and moves on whatever the outcome, since no return code is checked after
			// authorization or after login.
			StartCoroutine (ComManager.Instance.AuthorizeUser (false));
			m_Mode++;
			break;

		case 11:
			if (ComManager.IsEnd ()) {
				m_Mode++;
			}
			break;

		case 12:
			// Login starts only after the authorization request has ended, because mode 12 is
			// reached from mode 11 alone.
			StartCoroutine (ComManager.Instance.Login ());
			m_Mode++;
			break;

		case 13:
			if (ComManager.IsEnd ()) {
				// m_count is reset here so the table loop always begins at the first entry of
				// m_masters.
				m_count = 0;
				m_Mode = 100;
			}
			break;

		case 100:
			// Requests one table. Mode 101 then reads the reply from ComManager.m_Result (text)
			// and m_ResultBytes (binary), and ConvertToMasterData uses whichever one the table's
			// format calls for.
			ComManager.GetMasterDB (m_masters [m_count], "0");
			m_Mode = m_Mode + 1;
			break;

		case 101:
			if (ComManager.IsEnd ()) {
				object devJson = null;
				// A null result writes nothing but still advances to the next table. It comes from
				// a missing payload or from an id with no case in ConvertToMasterData.
				devJson = ConvertToMasterData (m_masters [m_count], ComManager.m_Result, ComManager.m_ResultBytes);

				string folderPass = UnityEngine.Application.dataPath + "/Resources/DataBase/";
				string path = folderPass + m_masters [m_count] + ".txt";
				if (devJson != null) {
					folderPass = UnityEngine.Application.dataPath + "/Resources/DataBaseBin/";
					// The path is rebuilt for the binary folder, and the enum's name becomes text
					// through the string concatenation. For UNIT_MASTER it is Application.dataPath
					// + "/Resources/DataBaseBin/UNIT_MASTER_Msg.bytes".
					path = folderPass + m_masters [m_count] + "_Msg.bytes";
					// The typed response object, not the raw reply, is handed to
					// ClientData.StoreDataToPC_MsgPack with that path. Tables fetched as JSON and
					// as MessagePack therefore go through the same store call.
					ClientData.StoreDataToPC_MsgPack (devJson, path);
				}
			
				m_count++;
				// With 30 entries, m_count reaches 30 after the last reply and the machine moves
				// to mode 300. Any smaller value loops back to mode 100 for the next table.
				if (m_count == m_masters.Length) {
					m_Mode = 300;
				} else {
					m_Mode = 100;
				}
			}
			break;

		case 300:
			// Starts the level-data loop from the first id; mode 300 jumps straight to 600.
			m_questCount = 0;
			m_Mode = 600;

			break;

		case 500:
			ClientData.m_QuestMaster = m_QuestMaster;
			ComManager.Instance.GetLevelDataMasterAll (true);
			m_Mode++;
			break;

		case 501:
			if (ComManager.IsEnd ()) {
				m_Mode = 900;
				break;
			}
			break;

		case 600:
			// Issues one level-data request per id in GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID,
			// taken in table order and one at a time.
			ComManager.Instance.GetLevelDataMaster (GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID [m_questCount], true);
			m_Mode++;
			break;

		case 601:
			if (ComManager.IsEnd ()) {
				m_questCount++;
				// The loop stops at whichever list is shorter. With 5 ids and 3 quests,
				// m_questCount becomes 1, 2, then 3 after successive replies, and the third reply
				// ends the loop, so only indices 0 to 2 are requested. m_QuestMaster must be
				// non-null here, which holds only if the QUEST_MASTER reply was converted during
				// the table loop.
				if (m_questCount >= GlobalDefines.BUNDLE_LEVEL_DATA_MASTER_ID.Length || m_questCount >= m_QuestMaster.Length) {
					m_Mode = 900;
				} else {
					m_Mode = 600;
				}
			}
			break;

		case 900:
			// Final mode: Update keeps returning here and does nothing further.
			break;
		}
	}

	/// <summary>
	/// Turns one table reply into its typed response object and returns it as object. It returns
	/// null when the payload for the chosen format is missing or the id has no case. As side
	/// effects it passes the response's session_id to ComManager.SetSessionID and, for QUEST_MASTER
	/// only, fills the static m_QuestMaster.
	/// </summary>
	static private object ConvertToMasterData (MasterDataRTD.MASTERDB masterId, string json, byte[] msgPack)
	{
		object master = null;
		// The format is fixed per table by MasterDBFormat.IsUseJSON, so only one of json and
		// msgPack is read, and the other may be null without harm.
		bool useJSON = MasterDataRTD.MasterDBFormat.IsUseJSON (masterId);
		// Only the payload for the chosen format is checked. A JSON table that arrives with bytes
		// but no text still returns null.
		if ((useJSON && json == null) || (!useJSON && msgPack == null)) {
			return null;
		}
		// Every case follows the same pattern: deserialize into the table's response type with
		// LitJson or sm_MsgPack, hand its session_id to ComManager, and return the response. A new
		// table needs a case here with its response type as well as an entry in m_masters.
		switch (masterId) {
		case MasterDataRTD.MASTERDB.USER_RANK_MASTER:
			{
				ResponseGetMaster_UserRankMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_UserRankMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_UserRankMaster> (msgPack);			
				}
				// Each case forwards the session id carried by its own reply. The id last passed
				// to ComManager is therefore always the one from the most recently converted
				// table.
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;

		case MasterDataRTD.MASTERDB.UNIT_MASTER:
			{
				ResponseGetMaster_UnitMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_UnitMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_UnitMaster> (msgPack);			
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER:
			{
				ResponseGetMaster_PartySkillMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_PartySkillMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_PartySkillMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER:
			{
				ResponseGetMaster_PartySkillRankMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_PartySkillRankMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_PartySkillRankMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER:
			{
				ResponseGetMaster_ActiveSkillMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_ActiveSkillMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_ActiveSkillMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER:
			{
				ResponseGetMaster_ActiveSkillRankMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_ActiveSkillRankMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_ActiveSkillRankMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER:
			{
				ResponseGetMaster_EnemyUnitMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_EnemyUnitMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_EnemyUnitMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.QUEST_MASTER:
			{
				ResponseGetMaster_QuestMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_QuestMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_QuestMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				// Only the quest case keeps data beyond the return value. The array from GetMaster
				// is cached in m_QuestMaster, whose length bounds the level-data loop in mode 601.
				m_QuestMaster = responseMaster.GetMaster ();
				
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER:
			{
				ResponseGetMaster_SequenceLoginBonusMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_SequenceLoginBonusMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_SequenceLoginBonusMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.LOGIN_BONUS_MASTER:
			{
				ResponseGetMaster_LoginBonusMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_LoginBonusMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_LoginBonusMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER:
			{
				ResponseGetMaster_ShopProductMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_ShopProductMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_ShopProductMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SHOP_PRODUCT_MASTER_ANDROID:
			{
				// The Android shop table deserializes into the same response type as
				// SHOP_PRODUCT_MASTER; only the id in the case label differs.
				ResponseGetMaster_ShopProductMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_ShopProductMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_ShopProductMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER:
			{
				ResponseGetMaster_GlobalParamMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_GlobalParamMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_GlobalParamMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER:
			{
				ResponseGetMaster_ChallengeMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_ChallengeMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_ChallengeMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER:
			{
				ResponseGetMaster_ChallengeRewardMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_ChallengeRewardMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_ChallengeRewardMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SP_EVENT_MASTER:
			{
				ResponseGetMaster_SpEventMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_SpEventMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_SpEventMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
	
		case MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER:
			{
				ResponseGetMaster_PanelSkillMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_PanelSkillMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_PanelSkillMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER:
			{
				ResponseGetMaster_PanelSkillRankMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_PanelSkillRankMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_PanelSkillRankMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.ACCESSORY_MASTER:
			{
				ResponseGetMaster_AccessoryMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_AccessoryMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_AccessoryMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER:
			{
				ResponseGetMaster_LimitSkillMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_LimitSkillMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_LimitSkillMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER:
			{
				ResponseGetMaster_LimitSkillRankMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_LimitSkillRankMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_LimitSkillRankMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.TALK_DIALOG_MASTER:
			{
				ResponseGetMaster_TalkDialogMaster responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_TalkDialogMaster> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_TalkDialogMaster> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
					case MasterDataRTD.MASTERDB.QUEST_AREA_MASTER:
						{
							ResponseGetMaster_QuestAreaMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_QuestAreaMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_QuestAreaMaster> (msgPack);			
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
					case MasterDataRTD.MASTERDB.QUEST_FIELD_MASTER:
						{
							ResponseGetMaster_QuestFieldMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_QuestFieldMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_QuestFieldMaster> (msgPack);			
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
					case MasterDataRTD.MASTERDB.QUEST_WORLD_MASTER:
						{
							ResponseGetMaster_QuestWorldMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_QuestWorldMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_QuestWorldMaster> (msgPack);			
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
					case MasterDataRTD.MASTERDB.GACHA_ITEM_MASTER:
						{
							ResponseGetMaster_GachaItemMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_GachaItemMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_GachaItemMaster> (msgPack);
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
					case MasterDataRTD.MASTERDB.MAP_EVENT_MASTER:
						{
							ResponseGetMaster_MapEventMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_MapEventMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_MapEventMaster> (msgPack);
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
					case MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER:
						{
							ResponseGetMaster_MainAssetBundleMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_MainAssetBundleMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_MainAssetBundleMaster> (msgPack);
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
					case MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER:
						{
							ResponseGetMaster_QuestAssetBundleMaster responseMaster;
							if (useJSON) {
								responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster_QuestAssetBundleMaster> (json);
							} else {
								responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster_QuestAssetBundleMaster> (msgPack);
							}
							ComManager.SetSessionID (responseMaster.session_id);
							master = responseMaster;
						}
						break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE:
			{
				// From here on, tables use the generic ResponseGetMaster<T> with the table's row
				// type instead of a dedicated response class. The steps are otherwise identical to
				// the cases above.
				ResponseGetMaster<SpiritsTreeMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsTreeMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsTreeMaster>> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS:
			{
				ResponseGetMaster<SpiritsNutsMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsNutsMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsNutsMaster>> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS:
			{
				ResponseGetMaster<SpiritsNutsPositionMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsNutsPositionMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsNutsPositionMaster>> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD:
			{
				ResponseGetMaster<SpiritsAddMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsAddMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsAddMaster>> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION:
			{
				ResponseGetMaster<SpiritsCollectionMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsCollectionMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsCollectionMaster>> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION:
			{
				ResponseGetMaster<SpiritsActionMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsActionMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsActionMaster>> (msgPack);						
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS:
			{
				ResponseGetMaster<SpiritsPositionMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsPositionMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsPositionMaster>> (msgPack);
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM:
			{
				ResponseGetMaster<SpiritsParamMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsParamMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsParamMaster>> (msgPack);						
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE:
			{
				ResponseGetMaster<SpiritsNutsQueueMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<SpiritsNutsQueueMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<SpiritsNutsQueueMaster>> (msgPack);						
				}
				ComManager.SetSessionID (responseMaster.session_id);
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.MULTI_QUEST_MASTER:
			{
				ResponseGetMaster<MultiQuestMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<MultiQuestMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<MultiQuestMaster>> (msgPack);
						
				}
				ComManager.SetSessionID (responseMaster.session_id);				
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.MULTI_CONTRIBUTION_MASTER:
			{
				ResponseGetMaster<MultiContributionMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<MultiContributionMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<MultiContributionMaster>> (msgPack);
						
				}
				ComManager.SetSessionID (responseMaster.session_id);				
				master = responseMaster;
			}
			break;
		case MasterDataRTD.MASTERDB.MULTI_REWARD_MASTER:
			{
				ResponseGetMaster<MultiRewardMaster> responseMaster;
				if (useJSON) {
					responseMaster = LitJson.JsonMapper.ToObject<ResponseGetMaster<MultiRewardMaster>> (json);
				} else {
					responseMaster = ClientData.sm_MsgPack.Unpack<ResponseGetMaster<MultiRewardMaster>> (msgPack);
						
				}
				ComManager.SetSessionID (responseMaster.session_id);				
				master = responseMaster;
			}
			break;
		}
		// master stays null when masterId matches no case, and Update treats that the same as a
		// missing payload: nothing is written for that table.
		return master;
	}
}
