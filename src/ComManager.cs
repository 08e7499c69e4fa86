/*
 * Sends the game's server requests from Unity coroutines: master data and its hashes, level data,
 * user creation, password and save transfer, name change, quest new-flags, review bonus and quest
 * rewards. Each public sequence polls until m_SeqEnd is true and then sets it false, so only one
 * sequence runs at a time. It then sets the endpoint with SetAddress, puts a static request
 * builder in m_CreateRequestJsonFunc and runs SequenceCoroutine_Common, which authorizes when
 * needed, calls the builder to fill m_ReqJson, posts it and handles retry and error dialogs.
 * Builders read shared static fields, so a sequence must set them before the common routine
 * starts.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using LitJson;

using UnityEngine;
using ApplicationRTD;
using CommunicationRTD;
using MasterDataRTD;

public partial class ComManager : Singleton<ComManager>
{
	/// <summary>
	/// Builds a one-entry master request for m_MasterID with the stored hash m_MasterHashCode;
	/// whether the server should answer in JSON is chosen per master type by MasterDBFormat.
	/// </summary>
	private static void CreateRequest_GetMasterDB()
	{
		m_DelayDialogText = GameText.Get("LD_DOWNLOAD");

		RequestGetMaster reqJsonData = new RequestGetMaster(RetryCount,m_Token);
		reqJsonData.compare_hash_only = m_MasterHashOnly;

		reqJsonData.get_data_list = new RequestGetMaster.ClientMaster[1];
		reqJsonData.get_data_list[0] = new RequestGetMaster.ClientMaster();
		reqJsonData.get_data_list[0].type = m_MasterID;
		reqJsonData.get_data_list[0].hash = m_MasterHashCode;
		reqJsonData.response_use_json = MasterDBFormat.IsUseJSON((MASTERDB)m_MasterID);
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	/// <summary>
	/// Only the master list is kept; the hash for each master is read from SaveDataManager when
	/// CreateRequest_GetMasterData runs, not taken from the arguments.
	/// </summary>
	public static void CheckMasterHash(MASTERDB[] masterArray, string[] hashArray)
	{
		m_tempMasters = masterArray;
		Instance.StartCoroutine(Instance.Sequence_GetMasterData());
	}

	public System.Collections.IEnumerator Sequence_GetMasterData()
	{
		// m_SeqEnd is the shared busy flag: a sequence waits in 10 ms steps until the running one
		// sets it back to true.
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		SetAddress(PHP.ADRS_GET_MASTER);
		// Set before the builder runs, because the builder copies it into compare_hash_only.
		m_MasterHashOnly = true;
		m_CreateRequestJsonFunc = CreateRequest_GetMasterData;
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	private static void CreateRequest_GetMasterData()
	{
		m_DelayDialogText = GameText.Get("LD_LEVEL");

		RequestGetMaster reqJsonData = new RequestGetMaster(RetryCount,m_Token);
		// A null list gives a request with an empty get_data_list rather than an exception.
		int array_length = (m_tempMasters == null) ? 0 : m_tempMasters.Length;
		reqJsonData.compare_hash_only = m_MasterHashOnly;

		reqJsonData.get_data_list = new RequestGetMaster.ClientMaster[array_length];
		for(int i = 0; i < array_length; ++i){
			MASTERDB id = m_tempMasters[i];
			reqJsonData.get_data_list[i] = new RequestGetMaster.ClientMaster();
			reqJsonData.get_data_list[i].type = (int)id;
			// Each entry pairs the master's numeric id with the hash saved locally for it, e.g.
			// three masters give three entries in the same order as m_tempMasters.
			reqJsonData.get_data_list[i].hash = SaveDataManager.GetMasterHash(id);
		}
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	public void GetLevelDataMasterAll(bool saveStatic)
	{
		// Kept in a field because the save happens after the response, inside the coroutine.
		m_LevelMasterStatic = saveStatic;
		StartCoroutine(_getLevelDataMasterAll());
	}

	public System.Collections.IEnumerator _getLevelDataMasterAll()
	{
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_GetLevelDataMasterAll;
		SetAddress(PHP.ADRS_GET_LEVEL_DATA_MASTER);
		yield return StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());
		m_SeqEnd = true;

		// If the response left data in m_LevelDataMasterTmp it is saved with the static flag given
		// to GetLevelDataMasterAll, then cleared so a later sequence does not save it again.
		if(m_LevelDataMasterTmp != null){
			var time = Time.time;
			SaveDataManager.SaveLevelDataMasterDB(m_LevelDataMasterTmp, m_LevelMasterStatic);
			var sec = Time.time - time;
			yield return new WaitForSeconds(0.01f);
			m_LevelDataMasterTmp = null;
		}
	}

	private static void CreateRequest_GetLevelDataMasterAll()
	{
		m_DelayDialogText = GameText.Get("LD_LEVEL");

		RequestGetLevelDataMaster reqJsonData = new RequestGetLevelDataMaster(RetryCount, m_Token);

		reqJsonData.get_level_list = null;
		RequestGetLevelDataMaster.HashList list = new RequestGetLevelDataMaster.HashList();
		// Asks for the first quest master's id with hash "0", so ClientData.m_QuestMaster must
		// hold at least one entry when this runs.
		list.level_data_id = ClientData.m_QuestMaster[0].id.ToString();
		list.hash = "0";
		reqJsonData.get_level_list = list;

		reqJsonData.help_pid = 0;
		reqJsonData.pt_pid = new uint[3];//max数に合わせる
		reqJsonData.session_id = m_SessionID;
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	public void GetLevelDataMaster(int questID, bool saveStatic)
	{
		m_QuestID = questID;
		m_LevelMasterStatic = saveStatic;
		StartCoroutine(_getLevelDataMaster());
	}

	public System.Collections.IEnumerator _getLevelDataMaster()
	{
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		m_CreateRequestJsonFunc = CreateRequest_GetLevelDataMaster;
		SetAddress(PHP.ADRS_GET_LEVEL_DATA_MASTER);
		yield return StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());
		m_SeqEnd = true;

		if(m_LevelDataMasterTmp != null){
			SaveDataManager.SaveLevelDataMasterDB(m_LevelDataMasterTmp, m_LevelMasterStatic);
			// Unlike the all-levels path, this one also records the level data's hash.
			SaveDataManager.SetLevelDataMasterHash(m_LevelDataMasterTmp);
			yield return new WaitForSeconds(0.01f);
			m_LevelDataMasterTmp = null;
		}
	}

	private static void CreateRequest_GetLevelDataMaster()
	{
		m_DelayDialogText = GameText.Get("LD_LEVEL");

		RequestGetLevelDataMaster reqJsonData = new RequestGetLevelDataMaster(RetryCount,m_Token);
		reqJsonData.response_use_json = GET_LEVEL_DATA_USE_JSON;

		reqJsonData.get_level_list = null;
		RequestGetLevelDataMaster.HashList list = new RequestGetLevelDataMaster.HashList();
		// m_QuestID comes from GetLevelDataMaster, which stores it before starting the coroutine.
		list.level_data_id = m_QuestID.ToString();
		list.hash = "0";
		reqJsonData.get_level_list = list;

		bool isTutorail = ClientData.IsTutorialQuest();

		if(ClientData.m_SelectedQuest != null && !isTutorail){
			// Party slots checked are pt_num - 1, e.g. pt_num 4 checks slots 0 to 2 and sends a
			// 3-element array; pt_num must be at least 1 and m_UnitParty must have that many
			// slots.
			int partSkillMax = ClientData.m_SelectedQuest.pt_num - 1;
			uint[] pid = new uint[partSkillMax];
			int len = 0;
			for(int i = 0; i < partSkillMax; ++i){
				// Empty slots, non-player units and units without a party skill are skipped, so
				// found skill ids fill the array from the front and unused trailing entries stay
				// 0.
				if(ClientData.m_UnitParty[i] == null || ClientData.m_UnitParty[i].kind != ClientData.UnitParty.E_KIND.PLAYER || ClientData.m_UnitParty[i].unit.partySkill == null){
					continue;
				}
				pid[len] = (uint)ClientData.m_UnitParty[i].unit.partySkill.id;
				++len;
			}
			reqJsonData.pt_pid = pid;

			var selectHelper = ClientData.GetFriendUnit();
			if(selectHelper != null){
				// A helper without a party skill sends 0; with no helper at all help_pid keeps
				// whatever the request object starts with.
				reqJsonData.help_pid = selectHelper.partySkill == null ? 0 : (uint)selectHelper.partySkill.id;
			}
		}
		else{
			// Tutorial quests and a missing selected quest send three zero party-skill ids and no
			// helper skill.
			reqJsonData.pt_pid = new uint[3];//max数に合わせる
			reqJsonData.help_pid = 0;
		}
		reqJsonData.helper_fixed_index = ClientData.m_SelectedHelperIndex;
		reqJsonData.session_id = m_SessionID;
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	public System.Collections.IEnumerator GetMasterDBHash()
	{
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		SetAddress(PHP.ADRS_GET_MASTER);
		m_MasterHashOnly = true;
		m_CreateRequestJsonFunc = CreateRequest_GetMasterDBHash;
		yield return Singleton<ComManager>.Instance.StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	private static void CreateRequest_GetMasterDBHash()
	{
		m_DelayDialogText = GameText.Get("LD_LEVEL");

		RequestGetMaster reqJsonData = new RequestGetMaster(RetryCount,m_Token);
		reqJsonData.compare_hash_only = m_MasterHashOnly;

		// Covers every master in DownLoadMasterDB.m_masters, each with its locally saved hash.
		reqJsonData.get_data_list = new RequestGetMaster.ClientMaster[DownLoadMasterDB.m_masters.Length];
		for(int i = 0; i < DownLoadMasterDB.m_masters.Length; ++i){
			reqJsonData.get_data_list[i] = new RequestGetMaster.ClientMaster();
			reqJsonData.get_data_list[i].type = (int)DownLoadMasterDB.m_masters[i];
			reqJsonData.get_data_list[i].hash = SaveDataManager.GetMasterHash(DownLoadMasterDB.m_masters[i]);
		}
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	/// <summary>
	/// Creates a user with its own request loop instead of SequenceCoroutine_Common, making at most
	/// m_RetryLimit attempts, and sets m_SeqEnd to true at the end, so the caller is expected to
	/// have set it false.
	/// </summary>
	private System.Collections.IEnumerator ResponseCoroutine_CreateUser()
	{
		SetDelayDialog(true);

		int count = 0;
		while(count < m_RetryLimit){
			WWWForm form = new WWWForm();
			Dictionary<string, string> req = new Dictionary<string, string>();
			req.Add("ver", "10.0.0");
			req.Add("retry", RetryCount.ToString());
			req.Add("token", m_Token);
			req.Add("user_name", m_PlayerName);
			// A new uuid is made on each attempt and saved into SaveDataManager only when the
			// server answers OK.
			string uuid = Guid.NewGuid().ToString();
			req.Add("platform", "1");
			req.Add("uuid", uuid);
			req.Add("model_name", SystemInfo.deviceModel);
			req.Add("sys_lang", Application.systemLanguage.ToString());
			req.Add("std_timezone", TimeZone.CurrentTimeZone.StandardName);
			req.Add("unit_no", m_FirstUnitNo.ToString());

			string reqJson = JsonMapper.ToJson(req);

			form.AddField("request", reqJson);
			Dictionary<string, string> headers = form.headers;
			headers["User-Agent"] = "RTD-Client-App";
			headers["Accept-Encoding"] = "gzip, deflate";
			WWW getResponse = null;
			try{
				getResponse = new WWW(m_Address, form.data, headers );
			}catch(Exception e){
			}

			isTimeOut = false;
			float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();
			// The session is cleared so that later calls to SequenceCoroutine_Common see no
			// session and authorize first.
			m_SessionID = null;

			yield return StartCoroutine(CheckTimeOut(getResponse, waitTime ));

			// On a timeout the user must press reconnect before the next attempt, and the attempt
			// still counts toward the limit.
			if (isTimeOut) {
				Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				while(dialog.button == DlgButton.None){
					yield return new WaitForSeconds(0.01f);
				}
			}
			else{
				string retError = null;
				string retText = null;
				byte[] retByte = null;
				if (isTimeOut) {
					retError = "time out";
				}
				else{
					retError = getResponse.error;
					retText = getResponse.text;
					retByte = getResponse.bytes;
				}

				if(retError == null){

					// Successful bodies are gzip data: they are decompressed, decoded as UTF-8 and
					// passed to ChangeReturnValue, which sets m_LastError.
					byte[] DecoBuffer = GZipArchiveCall.CallDecompress( retByte );

					Console.WriteLine("******************** Decompression");

					string DecoText = Encoding.UTF8.GetString( DecoBuffer );

					ChangeReturnValue( DecoText, retError );
				}
				else{
					ChangeReturnValue( retText, retError );
				}

				if(m_LastError == PROC_CODE.RETRY){
					Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
					while(dialog.button == DlgButton.None){
						yield return new WaitForSeconds(0.01f);
					}
				}
				else if(m_LastError == PROC_CODE.OK){
					SaveDataManager.m_UUID = uuid;
					break;
				}
				else if(m_LastError == PROC_CODE.INVALID_VERSION){
					// A version mismatch never leaves this loop: the dialog reopens after each
					// press and the app address is opened each time.
					while (true) {
						Dialog dialog = Dialog.OpenNetError("ER_VER_ANDROID", "BTN_OK");
						while (dialog.button == DlgButton.None) {
							yield return new WaitForSeconds(0.01f);
						}

						Application.OpenURL(Singleton<ResidentManager>.Instance.GetAppAddress());
					}
				}
				else if (m_LastError == PROC_CODE.SERVER_MENTENANCE) {
					Dialog dialog = Dialog.OpenNetError("ER_SERVER", "BTN_RECON");
					while(dialog.button == DlgButton.None){
						yield return new WaitForSeconds(0.01f);
					}
				}
				else if(m_LastError == PROC_CODE.NG_NAME){
					// A rejected name leaves the loop at once with m_LastError still NG_NAME, so
					// the caller can react to it.
					break;
				}
			}

			// Only retry, maintenance, timeout and unhandled results reach here; OK and NG_NAME
			// break out before counting.
			count++;
		}

		SetDelayDialog(false);
		m_SeqEnd = true;
	}

	// ソーシャルボーナスを受け取る
	public System.Collections.IEnumerator PostReviewPresent()
	{
		while (m_SeqEnd == false) {
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		// The review bonus request carries only version, retry count, token and client version
		// fields, with no player data.
		m_CreateRequestJsonFunc = CreateRequest_ReviewBonus;
		SetAddress(PHP.ADRS_POST_REVIEW_PRESENT);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	// ソーシャルボーナスを受け取るリクエスト送信
	private static void CreateRequest_ReviewBonus()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		Dictionary<string, string> req = new Dictionary<string, string>();
		req.Add("ver", "10.0.0");
		req.Add("retry", RetryCount.ToString());
		req.Add("token", m_Token);
		req.Add("client_ver", "10.0.0.0");

		m_ReqJson = JsonMapper.ToJson(req);
	}

	// クエスト報酬獲得処理
	public System.Collections.IEnumerator PostQuestChallengeReward(int challengeID)
	{
		while (m_SeqEnd == false) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_ChallengeID = challengeID;
		m_CreateRequestJsonFunc = CreateRequest_PostQuestChallengeReward;
		SetAddress(PHP.ADRS_POST_QUEST_CHALLENGE_REWARD);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	// クエスト報酬獲得要求
	private static void CreateRequest_PostQuestChallengeReward()
	{
		m_DelayDialogText = GameText.Get("LD_PRESENT");

		RequestPostQuestChallengeReward reqJsonData = new RequestPostQuestChallengeReward(RetryCount,m_Token);
		reqJsonData.reward_id = m_ChallengeID.ToString();

		reqJsonData.hashes = new Dictionary<string, string>();
		// Master hashes for the main-menu list are attached to the reward request through
		// AddHashes.
		AddHashes(ref reqJsonData.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);

		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	public System.Collections.IEnumerator MakePassword()
	{
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		SetAddress(PHP.ADRS_MAKE_PASSWORD);
		m_CreateRequestJsonFunc = CreateRequest_MakePassword;
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	private static void CreateRequest_MakePassword()
	{
		// The password request holds nothing beyond the retry count and token set by its
		// constructor.
		RequestMakePassword reqJsonData = new RequestMakePassword(RetryCount,m_Token);
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	public System.Collections.IEnumerator MoveSaveData(int user_id ,string pass)
	{
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		// Stored in static fields because the static builder runs later inside
		// SequenceCoroutine_Common; the user id is sent as an unsigned value.
		s_UserID = user_id;
		s_Pass = pass;
		SetAddress(PHP.ADRS_MOVE_SAVE_DATA);
		m_CreateRequestJsonFunc = CreateRequest_MoveSaveData;
		yield return Singleton<ComManager>.Instance.StartCoroutine(Singleton<ComManager>.Instance.SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	private static void CreateRequest_MoveSaveData()
	{
		RequestMoveSaveData reqJsonData = new RequestMoveSaveData(RetryCount,m_Token);
		reqJsonData.move_user_id = (uint)s_UserID;
		reqJsonData.password = s_Pass;
		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	public System.Collections.IEnumerator ChangeUserName(string changeName)
	{
		while(m_SeqEnd == false){
			yield return new WaitForSeconds(0.01f);
		}

		m_SeqEnd = false;
		// Kept for CreateRequest_ChangeUserName, which reads it when the common sequence calls the
		// builder.
		m_ChangeUserName = changeName;
		m_CreateRequestJsonFunc = CreateRequest_ChangeUserName;
		SetAddress(PHP.ADRS_CHANGE_USER_NAME);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

	// ユーザーネーム変更要求
	private static void CreateRequest_ChangeUserName()
	{
		m_DelayDialogText = GameText.Get("LD_PRESENT");

		Dictionary<string, string> req = new Dictionary<string, string>();
		req.Add("ver", "10.0.0");
		req.Add("retry", RetryCount.ToString());
		req.Add("token", m_Token);
		req.Add("user_name", m_ChangeUserName);

		m_ReqJson = JsonMapper.ToJson(req);
	}

	// クエストの新着フラグをサーバーに保存
	public System.Collections.IEnumerator SaveQuestNewFlagsAll()
	{
		while (m_SeqEnd == false) {
			yield return new WaitForSeconds(0.01f);
		}
		m_SeqEnd = false;

		m_CreateRequestJsonFunc = CreateRequest_SaveQuestNewFlagsAll;
		SetAddress(PHP.ADRS_SAVE_QUEST_NEW_FLAGS);
		yield return StartCoroutine(SequenceCoroutine_Common());
		m_SeqEnd = true;
	}

    // クエスト新着フラグを保存要求
	private static void CreateRequest_SaveQuestNewFlagsAll()
	{
		m_DelayDialogText = GameText.Get("LD_CHECK");

		RequestSaveQuestNewFlags reqJsonData = new RequestSaveQuestNewFlags(RetryCount,m_Token);
		// One flag entry per quest master, in the same order as ClientData.GetQuestMaster returns
		// them.
		reqJsonData.flags = new RequestSaveQuestNewFlags.QuestNewFlagsInfo[ClientData.GetQuestMaster().Length];

		QuestMaster[]master = ClientData.GetQuestMaster();
		for(int i=0; i < ClientData.GetQuestMaster().Length; ++i)
		{
			reqJsonData.flags[i].quest_id = master[i].id;

			// A quest's flag comes from the bit at its flag_no in the saved new-flag set: set
			// sends NEW, clear sends OLD.
			if(SaveDataManager.m_QuestNewFlag.GetBit(master[i].flag_no)){
                reqJsonData.flags[i].flag = (int)RequestSaveQuestNewFlags.FLAG.NEW;
			}
			else{
                reqJsonData.flags[i].flag = (int)RequestSaveQuestNewFlags.FLAG.OLD;
			}
		}

		m_ReqJson = JsonMapper.ToJson(reqJsonData);
	}

	/// 認証処理専用
	private System.Collections.IEnumerator ResponseCoroutine_Authorize(float waitTime)
	{
		SetAddressSSL (PHP.ADRS_AUTH_USER);

		WWWForm form = new WWWForm();
		Dictionary<string, string> req = new Dictionary<string, string>();
		req.Add("ver", "10.0.0");
		req.Add("retry", RetryCount.ToString());
		req.Add("token", m_AuthToken);
		string post_uuid = SaveDataManager.m_UUID;
		req.Add("uuid", post_uuid);
		if (PushNotificationManager.m_devToken != null) {
			req.Add ("dev_token", PushNotificationManager.m_devToken);
		}
		string notificationId = PushNotificationManager.GetNotificationId();
		if (notificationId != null) {
			req.Add ("notification_id", notificationId);
		}
         
		string plathome_id = "0";
		// The platform value sent is always "1".
		plathome_id = "1";

		req.Add("platform", plathome_id);

		string reqJson = JsonMapper.ToJson(req);

		form.AddField("request", reqJson);
		Dictionary<string, string> headers = form.headers;
		headers["User-Agent"] = "RTD-Client-App";
		headers["Accept-Encoding"] = "gzip, deflate";
		WWW getResponse = null;
		try{
			getResponse = new WWW( m_Address, form.data, headers );
		}catch(Exception e){
		}

		isTimeOut = false;
		yield return StartCoroutine( CheckTimeOut( getResponse, waitTime ) );

		string retError = null;
		string retText = null;
		byte[] retByte = null;
		if (isTimeOut) {
			retError = "time out";
		} else {
			retError = getResponse.error;
			retText = getResponse.text;
			retByte = getResponse.bytes;

			// Called for every reply that did not time out, before the body is decoded.
			SetSessionID(getResponse);
		}

		if(retError == null){
			byte[] DecoBuffer = GZipArchiveCall.CallDecompress( retByte );
			Console.WriteLine("******************** Decompression");
			string DecoText = Encoding.UTF8.GetString( DecoBuffer );
			ChangeReturnValue( DecoText, retError );
		}
		else{
			ChangeReturnValue( retText, retError );
		}

		if(m_LastError == PROC_CODE.OK)
		{
			ClientData.CopyComPlayerData(DateTime.Now, m_Response.result);
		}

		if(Singleton<ResidentManager>.Instance != null){
			Singleton<ResidentManager>.Instance.SetCountDownTimer(ClientData.m_ComPlayerData.remaining_sec);
		}
	}

	/// <summary>
	/// Runs one request with automatic authorization and retries. The endpoint is saved in php
	/// first because authorization switches the address, and it is restored before each attempt.
	/// Authorization is forced when there is no session or the last one is over 1800 seconds old,
	/// e.g. 1801 seconds sets err.
	/// </summary>
	private System.Collections.IEnumerator SequenceCoroutine_Common()
	{
		var php = m_LastPHP;

		float waitTime = Singleton<ResidentManager>.Instance.GetApiTimeOutTime();
		bool err = false;
		var delta = ClientData.GetNowTime() - m_LastAuthorizeTime;
		if(m_SessionID == null || delta.TotalSeconds > 1800d){
			err = true;
		}

		int RetryLimit = m_RetryLimit;
		// A fresh API token and auth token are made once per sequence, not per retry.
		CreateAPIToken();
		m_AuthToken = System.Guid.NewGuid().ToString();
		while (true) {
			SetDelayDialog(true);

			// RetryCount restarts at 0 on every outer pass; builders put it in the request, so the
			// server sees which attempt this is.
			RetryCount = 0;
			RetryCount = 0;
			for (; RetryCount < RetryLimit; RetryCount++)
			{
				if(err){
					m_DelayDialogText = GameText.Get("LD_CHECK");
					yield return StartCoroutine(ResponseCoroutine_Authorize(waitTime));

					// A failed authorization uses up one retry without sending the main request.
					if(m_LastError != PROC_CODE.OK)
					{
						continue;
					}
					else{
						err = false;
						// When the player data is flagged as transferred, the local save and asset
						// bundles are wiped, player data is reset after the fade, and the game
						// goes to the title. The break leaves MOVE_DATA_FAILD, which reaches the
						// final else and ends the sequence.
						bool isMoveData = Util.CHK_BIT(ClientData.m_ComPlayerData.system_flag, CommunicationRTD.SYSTEM_FLAG.COM_SERIAL_USR);
						if(isMoveData){
							m_LastError = PROC_CODE.MOVE_DATA_FAILD;
							Dialog dialog = Dialog.Open1B("ETC_MOVE_DATA_ALREADY", "BTN_OK", true);
							while((int)dialog.dmode != (int)Dialog.Mode.Deactive){
								yield return new WaitForSeconds(0.01f);
							}

							//保存データ削除してタイトルに戻る.
							ClearOnMigrateSaveData();
							if(Singleton<GameManager>.Instance != null){
								Singleton<GameManager>.Instance.ClearAssetBundleData();
							}
							Singleton<AndroidDeviceInfo>.Instance.DeleteSaveFile();
							Singleton<ResidentManager>.Instance.ClosedDialog_All();
							Singleton<ResidentManager>.Instance.FadeOut(1.0f, Dialog.eLoadingType.NORMAL);
							while(Singleton<ResidentManager>.Instance.isEffectEnd == false){
								yield return new WaitForSeconds(0.01f);
							}

							ClientData.m_ComPlayerDataTime = DateTime.MinValue;
							ClientData.m_ComPlayerData = new ComPlayerData();
							OnReturnToTitleScene();
							SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
							break;
						}
					}

				}
				//元が大きいのは外側の継続判断でやるため.
				SetAddress(php);
				// The builder runs on each attempt so the request carries the current RetryCount
				// and any fields set since the last attempt.
				if(m_CreateRequestJsonFunc != null)
				{
					m_CreateRequestJsonFunc();
				}
				yield return StartCoroutine(ResponseCoroutine_Common(waitTime));

				// Timeout and database deadlock keep the current session for the next attempt,
				// RETRY forces a new authorization, and any other code ends the retry loop at
				// once.
				if (m_LastError == PROC_CODE.TIMEOUT_RETRY)
				{
					//接続トライ時タイムアウトなら認証状態は維持されている
					err = false;
				}
				else if (m_LastError == PROC_CODE.RETRY)
				{	// リトライ
					// 認証確認のため再アクセス
					err = true;
				}
				else if (m_LastError == PROC_CODE.DB_DEADLOCK )
				{
					err = false;
				}
				else
				{
					break;
				}
			}

			SetDelayDialog(false);

			// RESTART ends quietly; ERROR shows the code and goes to the title; RETRY, deadlock,
			// timeout, maintenance and invalid-user results wait for reconnect and rerun the outer
			// loop; anything else, OK included, ends.
			if(m_LastError == PROC_CODE.RESTART){
				yield break;
			}
			else if(m_LastError == PROC_CODE.ERROR){
				{
					Dialog dialog = Dialog.OpenNetErrorDirect(string.Format(GameText.Get("DLG_ERR_CANCEL"), m_DisplayErrorCode), "BTN_TOP");
					while(dialog.button == DlgButton.None){
						yield return new WaitForSeconds(0.01f);
					}
					dialog.Close();
				}
				// For the Google Play billing endpoint the stored purchase receipt is cleared
				// before returning to the title.
				if(m_LastPHP == PHP.ADRS_GOOGLE_PLAY_BILL_POINT){
					StoreManager.ClearReceiptData();
				}
				//ダイアログ全消し後にタイトル画面への移動.
				if(Singleton<GameManager>.Instance != null){
					Singleton<GameManager>.Instance.ClearAssetBundleData();
				}
				OnReturnToTitleScene();
				SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
				yield break;
			}
			else if(m_LastError == PROC_CODE.RETRY){
				Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				while(dialog.button == DlgButton.None){
					yield return new WaitForSeconds(0.01f);
				}
			}
			else if(m_LastError == PROC_CODE.DB_DEADLOCK){
				Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				while(dialog.button == DlgButton.None){
					yield return new WaitForSeconds(0.01f);
				}
			}
			else if(m_LastError == PROC_CODE.TIMEOUT_RETRY){
				Dialog dialog = Dialog.OpenNetError("ER_RETRY", "BTN_RECON");
				while(dialog.button == DlgButton.None){
					yield return new WaitForSeconds(0.01f);
				}
			}
			else if(m_LastError == PROC_CODE.INVALID_VERSION){
				// As in user creation, a version mismatch keeps reopening the dialog and never
				// leaves this coroutine.
				while (true) {
					Dialog dialog = Dialog.OpenNetError("ER_VER_ANDROID", "BTN_OK");
					while (dialog.button == DlgButton.None) {
						yield return new WaitForSeconds(0.01f);
					}

					Application.OpenURL(Singleton<ResidentManager>.Instance.GetAppAddress());
				}
			}
			else if(m_LastError == PROC_CODE.SERVER_MENTENANCE){
				Dialog dialog = Dialog.OpenNetError("ER_SERVER", "BTN_RECON");
				while(dialog.button == DlgButton.None){
					yield return new WaitForSeconds(0.01f);
				}
			}
			else if(m_LastError == PROC_CODE.INVAILD_USR){
				//これは起きえないけれど.
				Dialog dialog = Dialog.OpenNetError("ER_NG_USER", "BTN_RECON");
				while(dialog.button == DlgButton.None){
					yield return new WaitForSeconds(0.01f);
				}
			}
			else{
				yield break;
			}
		}
	}

	/// <summary>
	/// Posts m_ReqJson with the session cookie and hands the reply to ChangeReturnValue. A timeout
	/// sets TIMEOUT_RETRY and the client-error display code and returns without decoding; retError
	/// is always set in that case.
	/// </summary>
	private System.Collections.IEnumerator ResponseCoroutine_Common(float waitTime)
	{
		WWWForm form = new WWWForm();
		form.AddField("request", m_ReqJson);
		Dictionary<string, string> headers = form.headers;
		headers["Cookie"] = "RTDSESSID=" + m_SessionID;
		headers["User-Agent"] = "RTD-Client-App";
		headers["Accept-Encoding"] = "gzip, deflate";
		WWW getResponse = new WWW( m_Address, form.data, headers );

		isTimeOut = false;
		yield return StartCoroutine( CheckTimeOut( getResponse, waitTime ) );

		string retError = null;
		string retText = null;
		byte[] retByte = null;
		if (isTimeOut) {
			retError = "time out";
		} else {
			retError = getResponse.error;
			retText = getResponse.text;
			retByte = getResponse.bytes;

			SetSessionID(getResponse);
		}

		if(isTimeOut)
		{
			m_LastError = PROC_CODE.TIMEOUT_RETRY;

			if(retError != null)
			{
				m_DisplayErrorCode = string.Empty + COM_RESULT.CLIENT_ERROR;
			}
			yield break;
		}

		bool isJson = true;
		// A message-pack content type sends the decompressed bytes to ChangeReturnValue; every
		// other response, including one with no content-type header, is decoded as UTF-8 JSON
		// text.
		if(getResponse != null && getResponse.responseHeaders.ContainsKey(CONTENT_TYPE_KEY) && string.Compare(getResponse.responseHeaders[CONTENT_TYPE_KEY], CONTENT_TYPE_MSGPACK) == 0){
			isJson = false;
		}
		else{
			isJson = true;
		}

		if(retError == null){
			// NOTE: 全てのレスポンスは基本的にGZIP圧縮する事にする為、解凍処理を入れる
			if(isJson){
				byte[] DecoBuffer = GZipArchiveCall.CallDecompress( retByte );

				string DecoText = Encoding.UTF8.GetString( DecoBuffer );

				ChangeReturnValue( DecoText, retError );
			}
			else{
				byte[] DecoBuffer = GZipArchiveCall.CallDecompress( retByte );
				ChangeReturnValue( DecoBuffer, retError );
			}
		}
		else{
			// Error replies are passed on as received, text for JSON and raw bytes for
			// message-pack, without decompression.
			if(isJson){
				ChangeReturnValue( retText, retError );
			}
			else{
				ChangeReturnValue( retByte, retError );
			}
		}
	}
}
