/*
 * Runs a friend-search menu as a per-frame state machine on m_Mode. The player types a user code,
 * the server is queried, the found player is shown in a result panel, and the player can send a
 * friend request. Update moves through numbered modes, each waiting on a dialog button, a
 * ComManager coroutine, an icon load or an animation. Most paths end in mode 2, the idle input
 * state. A RESTART reply detours through master-data redownload (mode 30000) and then resumes at a
 * saved mode. Twitter and Facebook buttons post a share message, Prime31 callbacks steer the
 * machine to result dialogs, and a review button may claim a bonus before opening the review page.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

// ---------------------------------------------------
// フレンド検索画面
// ---------------------------------------------------
public class MMFriendSearch : UIMenuCtrl
{
	bool isClickTwitter;
	bool isClickFaceBook;

	// ソーシャルログイン・コメント
	bool isClickReview;

	/// <summary>
	/// These constants are the mode numbers 100 to 104 that Update switches on, alongside the
	/// literal modes 0 to 4, 90, 200, 300s, 500, 600s and 30000.
	/// </summary>
	const int MODE_SEND_FRIEND_REQ_CONFIRM	= 100;	// 友達申請が実行可能かの確認
	const int MODE_SEND_FRIEND_REQ_EXECUTE	= 101;	// 申請の実行
	const int MODE_SEND_FRIEND_REQ_COMWAIT	= 102;	// 申請通信待ち
	const int MODE_SEND_FRIEND_REQ_DIALOG	= 103;	// 完了ダイアログ
	const int MODE_SEND_FRIEND_REQ_ALREADY	= 104;	// 既に自分の友人リスト中にいる場合のダイアログ

	[SerializeField]	Dialog		m_WaitDialog;
	[SerializeField]	Dialog		m_Dialog;
	[SerializeField]	Dialog		m_ReviewDialog;
	
	public FriendPanel		m_FriendPanel;
	public CommunicationRTD.FriendData		m_FriendData;

	// 文言
	[SerializeField] UILabel		m_LabelUserID;
	[SerializeField] Dialog			m_InputDialog;
	[SerializeField] Dialog			m_ResultDialog;
	[SerializeField] UILabel		m_LabelFindID;

	[SerializeField]	Transform	m_SoicialTrans;
	[SerializeField]	Transform	m_SoicialBg;

	// FB / TW button
	public GameObject m_FaceBookButton;
	public GameObject m_TwitterButton;

	public UISprite m_SpriteSNS_Bg;
	public UILabel m_SNSLabel;

	// リダウンロードで必要なデータ
	int		m_ReturnModeAfterRedownloadMDB;		// MDBのリダウンロード処理完了時に戻る処理

	uint m_SearchUserCode; // 検索のため一時コード保存（ダウンロード処理中にClientDataが書き換わってしまう対策として使用）

	// ------------------------------------------------------------
	// 初回アクセス
	protected override void Start()
	{
		base.Start();

		//	iPhone5対応のレイアウト調整
		if(SystemUtility.is_iPhone5_Display())
		{
			// On a taller display the whole menu, the social block and its background are
			// repositioned and rescaled by fixed amounts.
			SystemUtility.MovePos_Y( base.gameObject.transform, -88 );

			SystemUtility.SetPos_Y( m_SoicialTrans, -50 );
			SystemUtility.SetScal_Y( m_SoicialBg, 254 );
		}
	}

	// ------------------------------------------------------------
	// この状態になるときに必ず呼ばれる初期化処理
	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.FRIEND_SEARCH;
		m_BackMode = UIMainMenu.MENU_MODE.FRIEND_MENU;

		m_TitleKey = "MT_FRIEND_SEARCH";
		m_UnderMessageKey = "MS_FRIEND_SEARCH";
		m_HelpKey = "MH_FRIEND_SEARCH";

		// Dialog and friend references are cleared on every entry, so a later mode never acts on a
		// dialog or search result left from a previous visit.
		m_WaitDialog = null;
		m_Dialog = null;
		m_FriendData = null;
		m_ReviewDialog = null;

		// ボタンのオンオフの設定
		bool isFaceBookActive = IsFaceBookActive();
		bool isTwitterActive = IsTwitterActive();

		// fb
		if( !isFaceBookActive ){
			m_FaceBookButton.SetActive(false);
			m_SNSLabel.text = GameText.Get("FRD_MESSAGE_3_NOFB");
		}

		// tw
		if( !isTwitterActive ){
			m_TwitterButton.SetActive(false);
			m_SNSLabel.text = GameText.Get("FRD_MESSAGE_3_NOTW");
		}

		// fb、twともになしならラベル消す
		if(!isFaceBookActive && !isTwitterActive ) {
			m_SNSLabel.enabled = false;
			m_SpriteSNS_Bg.enabled = false;
		}
	}

	// ------------------------------------------------------------
	// 毎フレーム
	protected void Update()
	{
		if(!BaseUpdate()) return;

		switch(m_Mode) {

		// Mode 0 runs Init once. Mode 1 opens the menu only after every other menu has finished
		// closing. It also clears the typed code and the dialog button, so a stale OK cannot
		// trigger a search.
		case 0:
			Init();
			m_Mode++;
			break;
		case 1:
			// 閉じ終わるまで待つ
			if(UIMenuCtrl.m_CloseMenuCount == 0)
			{
				m_LabelFindID.text = string.Empty;
				Open();
				m_Mode++;

				m_InputDialog.button = DlgButton.None;
			}
			break;
		case 2:
			// Mode 2 is the idle state: it waits for the opening animation, then reacts to OK on
			// the input dialog or to a queued close request.
			if(openRequest) break;
			menuActive = true;

			if(m_InputDialog.button == DlgButton.Ok)
			{
				// The button is reset before parsing, so each OK press is handled once. An empty
				// entry, or a code equal to the player's own user_id, leaves the machine in mode 2
				// with no request sent.
				m_InputDialog.button = DlgButton.None;

				string command = m_LabelFindID.text;
				if(command != null && command.Length > 0)
				{
					uint user_code = Util.ParseUserCode(command);

					// 自分とのフレンド申請を阻止
					if ( user_code != ClientData.m_ComPlayerData.user_id ){

						// The parsed code is kept in a field so a retry from mode 30000 searches
						// the same code even if ClientData changes during the redownload.
						m_SearchUserCode = user_code;

						m_WaitDialog = Dialog.OpenConnecting();
						if(m_WaitDialog != null) {
							m_WaitDialog.UseWall = true;
							ResidentManager.SetDialogCollider(true);
						}
						m_Mode++;
					}
				}
			}
			else if(closeRequest)
			{
				//	閉じる予約されている！
				WaitClose();
			}
			break;
		case 3:
			// Mode 3 starts the search coroutine once and moves on. Mode 4 polls until ComManager
			// reports the request has ended.
			StartCoroutine(ComManager.Instance.SearchFriend(m_SearchUserCode));
			m_Mode++;
			break;
		case 4:
			if(ComManager.IsEnd())
			{
				// RESTART means master data must be redownloaded. The connecting dialog stays
				// open, and the search is retried from mode 3 when the redownload ends.
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					// マスタデータのリダウンロード必要
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = 3;
					m_Mode = 30000;
				}
				else
				{
					if(m_WaitDialog != null) {
						m_WaitDialog.Close();
						m_WaitDialog = null;
					}

					// A null search result shows a not-found dialog (mode 200). Otherwise the unit
					// icon is requested and mode 90 waits for it before showing the panel.
					if(ClientData.m_SearchedFriend == null) {
						// なかった！
						m_Dialog = Dialog.Open1B("DLG_FF_NOF", "BTN_OK", true);
						m_Mode = 200;
					} else {
						// アイコンロード
						MasterDataRTD.UnitMaster mst = ClientData.GetUnitMasterRecord(ClientData.m_SearchedFriend.unit_id);
						if(mst != null){
							Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIcon(new string[]{mst.icon_name});
						}
						m_Mode = 90;
					}
				}
			}

			break;
		case 100:

			// Mode 100 waits for the player to confirm on the result dialog. Before sending, the
			// local friend list is rescanned by user_id. A match goes to the already-registered
			// dialog (104), otherwise to the send step (101). Cancel returns to input.
			if(m_ResultDialog.button == DlgButton.Ok)
			{
				// 申請済み・既に友達となってるか

				// もう一度友達リストを確認する
				bool alreadyApplyedFriend = false;
				for(int i = 0; i < ClientData.m_Friends.Count; ++i) {
					if(ClientData.m_Friends[i].user_id == m_FriendData.user_id) {
						alreadyApplyedFriend = true;
						break;
					}
				}

				if(alreadyApplyedFriend) {
					// 申請済みのユーザでした
					m_Mode = MODE_SEND_FRIEND_REQ_ALREADY;
				} else {
					// 申請を実行しますかの問い合わせ
					m_ResultDialog.UseWall = false;
					m_Mode = MODE_SEND_FRIEND_REQ_EXECUTE;
				}

			}
			else if (m_ResultDialog.button == DlgButton.Cancel)
			{
				m_Mode = 2;	// 戻る
			}
			break;
		case MODE_SEND_FRIEND_REQ_EXECUTE:
			// 申請を送信する
			StartCoroutine(ComManager.Instance.SendFriendRequest(ClientData.m_SearchedFriend.user_id));
			m_Mode = MODE_SEND_FRIEND_REQ_COMWAIT;
			break;
		case MODE_SEND_FRIEND_REQ_COMWAIT:

			// 結果の取得
			if(ComManager.IsEnd() && !m_ResultDialog.GetComponent<Animation>().isPlaying)
			{
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART)
				{
					// マスタデータバージョンが違う場合は本アップデート扱いにする
					MMCommons.StartRedownloadMasterDB(this);
					// After a RESTART redownload, mode 30000 resumes at 101, so the friend request
					// is sent again.
					m_ReturnModeAfterRedownloadMDB = MODE_SEND_FRIEND_REQ_EXECUTE;
					m_Mode = 30000;
				}
				else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.FRIEND_OVER)
				{
					// 申請上限
					m_Dialog = Dialog.Open1B("DLG_FF_FULL", "BTN_OK", true);
					// FRIEND_OVER goes to mode 103, which returns to input on any button.
					// ALREADY_FRIEND and NO_USER go to mode 500, which waits for OK specifically.
					m_Mode = MODE_SEND_FRIEND_REQ_DIALOG;
				}
				else if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.ALREADY_FRIEND)
				{
					// 既に友達
					string message = string.Format(GameText.Get("DLG_REV_FRIEND"),ClientData.m_SearchedFriend.user_name);
					m_Dialog = Dialog.Open1B_Direct(message, "BTN_OK", true);	// 追加
					m_Mode = 500;

				}else if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.NO_USER){
					// 万が一、ユーザが居ない場合（フレンド依頼中に消えた）
					m_Dialog = Dialog.Open1B("DLG_ERR_NOUSER", "BTN_OK", true);	// ユーザIDが間違っています
					m_Mode = 500;
				
				}else {
					// フレンド申請完了

					m_Dialog = Dialog.Open1B("DLG_FF_DONE", "BTN_OK", true);

					// 相手に問い合わせる都合上、相手を友達補充リストに入れる
					bool alreadyApplyed = false;
					// On success the player is added to the local applied list, unless an entry
					// with the same user_id is already there, so repeated requests never create
					// duplicates.
					for(int k = 0; k < ClientData.m_FriendsApply.Count; ++k) {
						if(ClientData.m_FriendsApply[k].user_id == m_FriendData.user_id) {
							alreadyApplyed = true;
							break;
						}
					}

					if(!alreadyApplyed) {
						ClientData.m_FriendsApply.Add(m_FriendData);
					}

					// 申請完了
					m_Mode = MODE_SEND_FRIEND_REQ_DIALOG;
				}

			}
			break;
		case MODE_SEND_FRIEND_REQ_DIALOG:
			if(m_Dialog.button != DlgButton.None)
			{
				m_Mode = 2;
			}
			break;

		case MODE_SEND_FRIEND_REQ_ALREADY:
			// 既に友達申請中だった
			if(!m_ResultDialog.GetComponent<Animation>().isPlaying)
			{
				m_ResultDialog.UseWall = false;

				// ダイアログは再度設定しないと例外が発生する（謎）
				string message = string.Format(GameText.Get("DLG_FF_ALREADY"), m_FriendData.user_name); 
				m_Dialog = Dialog.Open1B_Direct(message, "BTN_OK", true);	// 追加
				m_Mode = 500;	// ok待ち
			}
			break;
		case 500:
			if(m_Dialog.button == DlgButton.Ok) {
				m_Mode = 2;
			}
			break;

			// ダイアログ待ち
		case 200:
			if(m_Dialog.button != DlgButton.None) {
				m_Mode = 2;
			}
			break;

		case 90:
			// Mode 90 waits until the icon bundle manager has finished loading, so the panel can
			// show the icon. It then builds a FriendData record from the search result for the
			// panel and for the later request steps.
			if(!Singleton<IconAssetBundleManager>.Instance.IsLoading()) {

				m_ResultDialog.UseWall = true;
				m_ResultDialog.Open();

				// 結果の表示
				m_FriendData = new CommunicationRTD.FriendData();
				m_FriendData.user_id = ClientData.m_SearchedFriend.user_id;
				// A new record starts with zero status and invite flag, and an update time of now.
				// Equipment data and the unit level are applied to the nested unit after the bonus
				// values are copied.
				m_FriendData.friend_status = 0;
				m_FriendData.invite_flag = 0;
				m_FriendData.update_date = System.DateTime.Now;
				m_FriendData.user_name = ClientData.m_SearchedFriend.user_name;
				m_FriendData.rank = ClientData.m_SearchedFriend.rank;
				m_FriendData.last_play_date = ClientData.m_SearchedFriend.last_play_date;
				m_FriendData.unit_id = ClientData.m_SearchedFriend.unit_id;
				m_FriendData.unit_level = ClientData.m_SearchedFriend.unit_level;
				m_FriendData.unit = new MasterDataRTD.UnitData();
				m_FriendData.unit.bonus_life = ClientData.m_SearchedFriend.unit_bonus_life ;
				m_FriendData.unit.bonus_attack = ClientData.m_SearchedFriend.unit_bonus_attack ;
				m_FriendData.unit.bonus_heal = ClientData.m_SearchedFriend.unit_bonus_heal ;

				m_FriendData.equip_acce = ClientData.m_SearchedFriend.equip_acce ;

				m_FriendData.unit.SetFriendEquipAcceData( ClientData.m_SearchedFriend.equip_acce );
				m_FriendData.unit.SetLevelData(m_FriendData.unit_id, m_FriendData.unit_level);
				
				m_FriendPanel.Setup(m_FriendData, false);
				m_Mode = MODE_SEND_FRIEND_REQ_CONFIRM;
			}
			break;

		// Mode 300 waits for a posting callback, which closes the connecting dialog and sets mode
		// 310 or 320.
		case 300:
			// SNS／投稿終了待ち
			break;
		case 310:
			// 投稿に成功
			if(m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Dialog = Dialog.Open1B("MSG_POST_SUCCESS", "BTN_OK", true);
				m_Mode++;
			}
			break;
		case 311:
			// 投稿に成功・閉じる
			if(m_Dialog.button == DlgButton.Ok)
			{
				m_Dialog.Close();
				m_Mode++;
			}
			break;
		case 312:
			// 投稿に成功・閉じた後
			if(m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Mode = 2;
			}
			break;
		case 320:
			// 投稿に失敗
			if(m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Dialog = Dialog.Open1B("MSG_POST_FAILED", "BTN_OK", true);
				m_Mode++;
			}
			break;
		case 321:
			// 投稿に失敗・閉じる
			if(m_Dialog.button == DlgButton.Ok)
			{
				m_Dialog.Close();
				m_Mode++;
			}
			break;
		case 322:
			// 投稿に失敗・閉じた後
			if(m_Dialog.dmode == Dialog.Mode.Deactive)
			{
				m_Mode = 2;
			}
			break;
		case 600:
			// レビュー特典直接ゲットの処理
			if(ComManager.IsEnd()) {
				
				// Mode 600 polls the review-bonus request. On OK, the present timestamp is reset
				// to DateTime.MinValue and the review page opens. Mode 601 then waits until
				// OnApplicationPause advances it.
				CommunicationRTD.PROC_CODE retCode = ComManager.GetReturnCode();
				if(retCode == CommunicationRTD.PROC_CODE.OK) {
					//	プレゼントの取得数をクリアする
					ClientData.m_PresentDataTime = System.DateTime.MinValue;

					GoReviewPage();
					m_Mode = 601;
				}else {
					// エラーだった
					m_ReviewDialog = Dialog.Open1B("DLG_ERR_OK_ONLY", "BTN_OK", true);
					m_Mode = 603; // えらーを確認してから閉じるモードへ
				}
			}
			break;

		case 601:
			// レビュー画面が閉じるのを待つ
			break;

		case 602:
			// もうゲットはしない旨の表示
			m_ReviewDialog = Dialog.Open1B("REVIEW_AFTER", "BTN_OK", true);
			m_Mode ++;
			break;

		case 603:
			// If no review dialog exists, mode 603 returns to input at once, without changing
			// review_bonus.
			if(m_ReviewDialog) {
				if(m_ReviewDialog.button == DlgButton.Ok) {
					m_ReviewDialog = null;
					m_Mode = 2;

					ClientData.m_PlayerLogin.review_bonus = true;
				}
			}else{
				m_Mode = 2;
			}
			break;

		case 30000:	// リダウンロードの終了待ち
			// Mode 30000 polls the master-hash post-process. When it stops, the machine jumps to
			// the saved mode, 3 or 101.
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck())
			{
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}

	}

	// ------------------------------------------------------------
	// 初期化
	void Init()
	{
		// 結果のダイアログは閉じておく
		m_ResultDialog.gameObject.SetActive(false);

		m_LabelUserID.text = Util.GetUserCodeString( ClientData.m_ComPlayerData.user_id );
	}

	// ------------------------------------------------------------
	// Twitterで告知するをタップ
	void OnClickTwitter()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

		// ログイン状態(アプリケーション上でログインされているか)を確認
		if( Singleton<SocialManager>.Instance.IsLoggedIn_Twitter() )
		{
				string text = GetSNSMessage_Twitter();

				// Twitter上に発言
				Singleton<SocialManager>.Instance.PostMsg_Twitter( text );

				// プロセス中のダイアログを開く
				m_Dialog = Dialog.OpenConnecting();
				m_Mode = 300;	// 書き込みの終了待ちモードへ

		}
		else
		{
			// Twitter ログイン画面を開く
			Singleton<SocialManager>.Instance.Login_Twitter();

			// 待機終了（ログインされていないので、ゲーム側の処理はしない）
			m_Mode = 2;
		}
	}


	// ------------------------------------------------------------
	// FBで告知するをタップ
	void OnClickFaceBook()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

		// ログイン状態(アプリケーション上でログインされているか)を確認
		if( Singleton<SocialManager>.Instance.IsLoggedIn_Facebook() )
		{
				string text = GetSNSMessage_Facebook();

				// Facebook上に発言
				Singleton<SocialManager>.Instance.PostMsg_Facebook( text );

				// プロセス中のダイアログを開く
				m_Dialog = Dialog.OpenConnecting();
				m_Mode = 300;	// 書き込みの終了待ちモードへ

		}
		else
		{
			// ログイン画面を開く
			Singleton<SocialManager>.Instance.Login_Facebook();

			// 待機終了（ログインされていないので、ゲーム側の処理はしない）
			m_Mode = 2;
		}
	}

	// ------------------------------------------------------------
	// レビュー投稿をタップ
	void OnClickReview()
	{
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

		// A bonus claim is sent only while review_bonus is false. After that, the review button
		// just opens the review address.
		if(!ClientData.m_PlayerLogin.review_bonus) {
			// クライアント側にログを残さない（不正に積み上げられないように
			StartCoroutine(ComManager.Instance.PostReviewPresent());
			m_Mode = 600;	// 該当フラグチェックモードへ
		}else {
			// もう既にゲットしているのでレビュー開くだけ
			GoReviewPage();
		}

	}

	void GoReviewPage() {
		Application.OpenURL(Singleton<ResidentManager>.Instance.GetReviewAddress());
	}

	// ------------------------------------------------------------
	void OnEnable()
	{
		// twitter
		TwitterManager.twitterInitializedEvent += TwitterInitializedEvent;
		TwitterManager.loginSucceededEvent += LoginSuccess;
		TwitterManager.loginFailedEvent += LoginFailed;
		TwitterManager.requestDidFinishEvent += RequestDidFinishEvent;
		TwitterManager.requestDidFailEvent += RequestDidFailEvent;

		// facebook
		FacebookManager.sessionOpenedEvent += LoginSuccess;
		FacebookManager.loginFailedEvent += LoginFailed;
		FacebookManager.gameDialogSucceededEvent += PostMessageSuccess_GameDialog;
		FacebookManager.gameDialogFailedEvent += PostMessageFailed_GameDialog;
		FacebookManager.shareDialogSucceededEvent += PostMessageSuccess_ShareDialog;
		FacebookManager.shareDialogFailedEvent += PostMessageFailed_ShareDialog;
	}
	
	/// twitterコールバック群
	// twtter初期化完了
	void TwitterInitializedEvent()
	{
	}
	// twitter ログイン完了
	void LoginSuccess()
	{
		// The parameterless Facebook session event reuses the string overload. The username
		// argument is not read there.
		LoginSuccess("iOS");
	}
	void LoginSuccess( string username )
	{
		// Every callback acts only while m_Dialog is set. Login callbacks close it and return to
		// input. Posting callbacks close it and set 310 on success or 320 on failure.
		if(m_Dialog != null) {
			m_Dialog.Close();
			m_Mode = 2;
		}
	}
	// twitter ログイン失敗
	void LoginFailed( string error )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();
			m_Mode = 2;
		}
	}
	void LoginFailed( P31Error error )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();
			m_Mode = 2;
		}
	}


	// ポスト（ステータス更新）
	void RequestDidFinishEvent( object result )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();

			m_Mode = 310;	// 投稿完了ダイアログモードへ
		}
	}
	void RequestDidFailEvent( string error )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();

			m_Mode = 320;	// 投稿失敗ダイアログモードへ
		}
	}
	void PostMessageSuccess_GameDialog( Dictionary<string, object> dict )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();

			m_Mode = 310;	// 投稿完了ダイアログモードへ
		}
	}
	void PostMessageFailed_GameDialog( P31Error error )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();

			m_Mode = 320;	// 投稿失敗ダイアログモードへ
		}
	}
	void PostMessageSuccess_ShareDialog( string postId )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();

			m_Mode = 310;	// 投稿完了ダイアログモードへ
		}
	}
	void PostMessageFailed_ShareDialog( P31Error error )
	{
		if(m_Dialog != null) {
			m_Dialog.Close();

			m_Mode = 320;	// 投稿失敗ダイアログモードへ
		}
	}

	// ------------------------------------------------------------
	void OnApplicationPause()
	{
		// レビュー画面が閉じた
		if(m_Mode == 601) {
			m_Mode++;
		}
	}

	// Twitterの使用可否
	bool IsTwitterActive() {
		// Returns true. Reset hides the Twitter button and changes the label only when this
		// returns false.
		bool isActive = true;

		return isActive;
	}

	// FBの使用可否
	bool IsFaceBookActive() {
		// Returns true. Reset hides the Facebook button and changes the label only when this
		// returns false.
		bool isActive = true;

		return isActive;
	}


	// ------------------------------------------------------------
	// シェア文言　Twitter
	static public string GetSNSMessage_Twitter() {

		// 現在のユーザIDの表示
		string user_id_str = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id);

		// iOSのURL 直接踏みに
		string iOS_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_iOS();

		// androidのアドレス
		string android_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_Android();

		// 投稿文
		string message = string.Format(GameText.Get("TWITTER_MESSAGE"), user_id_str, iOS_ITMS_URL, android_ITMS_URL);

		return message;
	}

	// シェア文言　Facebook
	static public string GetSNSMessage_Facebook() {

		// 現在のユーザIDの表示
		string user_id_str = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id);

		// iOSのURL
		string iOS_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_iOS();

		// androidのアドレス
		string android_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_Android();

		// 投稿文
		string message = string.Format(GameText.Get("FACEBOOK_MESSAGE"), user_id_str, iOS_ITMS_URL, android_ITMS_URL);

		return message;
	}
	// シェア文言　LINE
	static public string GetSNSMessage_LINE() {

		// 現在のユーザIDの表示
		string user_id_str = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id);

		// iOSのURL
		string iOS_ITMS_URL = "https://itunes.apple.com/jp/app/id000000000";

		// androidのアドレス
		string android_ITMS_URL = "https://play.google.com/store/apps/details?id=com.example.game";

		// 投稿文
		string message = string.Format(GameText.Get("LINE_MESSAGE"), user_id_str, iOS_ITMS_URL, android_ITMS_URL);

		return message;
	}

	// シェア文言　Twitter
	static public string GetSNSMessage_TwitterMultiplay() {

		// 現在のユーザIDの表示
		string user_id_str = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id);

		// iOSのURL 直接踏みに
		string iOS_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_iOS();

		// androidのアドレス
		string android_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_Android();

		// 投稿文
		string message = string.Format(GameText.Get("TWITTER_MESSAGE"), user_id_str, iOS_ITMS_URL, android_ITMS_URL);

		return message;
	}
	// シェア文言　Facebook
	static public string GetSNSMessage_FacebookMultiplay() {

		// 現在のユーザIDの表示
		string user_id_str = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.user_id);

		// iOSのURL
		string iOS_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_iOS();

		// androidのアドレス
		string android_ITMS_URL = ResidentManager.Instance.GetAppAdressDirect_Android();

		// 投稿文
		string message = string.Format(GameText.Get("FACEBOOK_MESSAGE"), user_id_str, iOS_ITMS_URL, android_ITMS_URL);

		return message;
	}

	// シェア文言　LINE
	static public string GetSNSMessage_LINEMultiplay() {
		// The LINE multiplay message is always an empty string.
		return string.Empty;
	}
}
