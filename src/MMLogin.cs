/*
 * Drives the login screen as a per-frame state machine on m_Mode. It waits for other menus to
 * close and for its own open to finish, optionally re-downloads master data and asset bundles,
 * sends the login request when one is needed, then runs the login bonus sequence and a friend
 * point dialog. ChangeMainMenu picks the exit: the info web view, the unit-over menu, the area
 * menu kept in the static m_NextMode, or the tutorial. For the tutorial, TutorialClearCheck reads
 * cleared quests and read talk flags to choose the next talk, and state 1000 routes when that talk
 * ends. State 200 closes the menu once a close is requested.
 */
using UnityEngine;
using System;

//ログイン処理
public class MMLogin : UIMenuCtrl
{
	/// <summary>
	/// Static and shared across instances. Start overwrites it with the current area menu mode, and
	/// ChangeMainMenu passes it to ChangeMenu once the tutorial is complete.
	/// </summary>
	public  static UIMainMenu.MENU_MODE m_NextMode	= UIMainMenu.MENU_MODE.BACK;	//ログイン中切り替わる先のUI番号
	/// <summary>
	/// Static, so once the web view state clears it, the cleared value outlives this instance.
	/// </summary>
	private static bool mb_OpenWebView				= true;							//WebView開くフラグ

	//ログインボーナス関数
	private Dialog											m_dialog				= null;
	/// <summary>
	/// Non-null while the resident login bonus panel is open. UpdateLoginBonus clears it and
	/// restores the tab bar once IsOpen returns false.
	/// </summary>
	private UILoginBonusDialog								m_UILoginBonusDialog	= null;
	/// <summary>
	/// Step inside UpdateLoginBonus: 0 opens the bonus panel and 1 shows the streak text. INIT
	/// resets it to 0.
	/// </summary>
	private int												m_LoginBonusSeq			= 0;
	/// <summary>
	/// Counts streak messages shown. Step 1 shows one only while this is 0, so the next pass
	/// through step 1 finishes the sequence.
	/// </summary>
	private int												m_LoginBonusCt			= 0;
	/// <summary>
	/// Set when the bonus sequence ends or was already checked on this date. State 100 then moves
	/// on to the friend point dialog.
	/// </summary>
	private bool											m_LoginBonusFinish		= false;
	/// <summary>
	/// Request to show the friend point dialog. State 100 keeps it only when received_friend_point
	/// is above 0.
	/// </summary>
	private bool											mb_ShowDialog_FP		= false;
	private System.TimeSpan									m_LoginTimeSpan			= new System.TimeSpan();
	/// <summary>
	/// When set before this menu opens, state 2 clears it and takes the download path at 10, so one
	/// request triggers one download.
	/// </summary>
	public	static bool										mb_MasterDL				= false; //マスタデータ再ダウンロード

	[SerializeField] MMHeaderController						m_Header				= null;
	/// <summary>
	/// Talk last started by SetTutoTalkManager. State 1000 switches on it once the talk ends.
	/// </summary>
	private int												m_TutoTalkID			= 0;

	private int												m_FriendPoint			= 0;

	/// <summary>
	/// Info panel used by the web view states. Reaching its Close state ends WEB_VIEW_WAIT.
	/// </summary>
	public TitleInfo										m_TitleInfo				= null;

	/// <summary>
	/// Loads the saved bonus check date before any Update compares it with the server login time,
	/// and captures the area menu to return to.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		//ログインボーナス情報抽出
		SaveDataManager.LoadLoginBonus();
		//Area指定
		m_NextMode	= MainMenu.Instance.GetAreaMenuMode();
	}

	/// <summary>
	/// Sets both the own mode and the back mode to LOGIN and leaves the title, under-message and
	/// help keys empty.
	/// </summary>
	public override void	Reset()
	{
		base.Reset();
		m_MyMode		= UIMainMenu.MENU_MODE.LOGIN;
		m_BackMode		= UIMainMenu.MENU_MODE.LOGIN;
		m_TitleKey		= string.Empty;
		m_UnderMessageKey	= string.Empty;
		m_HelpKey		= string.Empty;
	}


	//======================================================================
	/// FSMの状態を表す型

	private enum E_LOGIN_STATE
	{
		INIT           ,		///< 初期化
		WAIT_OPEN_REQ  ,		///< open要求完了待ち
		/// <summary>
		/// The web view states use fixed large values, keeping them apart from the literal cases 1
		/// to 2103 that Update switches on. INIT is 0 and WAIT_OPEN_REQ is 1.
		/// </summary>
		WEB_VIEW_OPEN	= 5000,
		WEB_VIEW_WAIT	= 5100,
		WEB_VIEW_CLOSE	= 5200,

		MAX
	}
	//======================================================================

	protected void Update()
	{
		// When BaseUpdate returns false, the whole state machine is skipped for this frame.
		if (!BaseUpdate()) {
			return;
		}

		switch (m_Mode) {
		// Resets the bonus state on every start, so each visit runs the bonus sequence again.
		case (int)E_LOGIN_STATE.INIT:
			UnityEngine.Debug.LogWarning(">Login Init.");
			MainMenu.Instance.SetModeTitleActive(false);

			m_LoginBonusFinish		= false;
			m_LoginBonusSeq			= 0;
			m_LoginBonusCt			= 0;
			mb_ShowDialog_FP		= false;

			m_Mode++;
			break;
		// Opens only after every other menu has finished closing.
		case 1:
			//メニューが完全に閉じたらOpenする
			if (UIMenuCtrl.m_CloseMenuCount == 0) {
				Open();
				m_Mode++;
			}
			break;
		// Once openRequest clears, the menu becomes active and the path is chosen by mb_MasterDL.
		case 2:
			//呼ばれたUIのOpenが終わるまで待つ
			if (openRequest == false) {
				//アクティブ状態にする
				menuActive	= true;

				//マスタデータリセット
				if (mb_MasterDL) {
					mb_MasterDL	= false;

					m_Mode	=  10;	//マスタダウンロードから
				} else {
					m_Mode	=  20;	//ログインから
				}
			}
			break;
		//----------------------------------------------------------------------
		//マスターデータDL
		//----------------------------------------------------------------------
		case 10:
			// Starts the download with a one-element COMQ array and opens a loading dialog that
			// state 11 updates.
			ComManager.StartDownloadCoroutine();
			ComManager.COMQ[]	nocheck	= new ComManager.COMQ[1];
			StartCoroutine(Singleton<ComManager>.Instance.Coroutine_Download(nocheck, false));
			m_dialog	= Dialog.OpenLoading();
			m_Mode++;
			break;
		case 11:
			if (Singleton<ComManager>.Instance.m_CoroutineDownloadEnd) {
				ComManager.EndDownloadCoroutine();

				m_dialog.CloseRequest();

				//Assetbundleインスタンス作成リクエスト
				Singleton<CommonDataAssetBundleManager>.Instance.SetRequestAfterGetMaster();
				m_Mode++;
			} else {
				// Shows progress as current over total, e.g. 3 loaded of 12 gives "Loading...\n3 /
				// 12".
				int	CurMDBLoadCount	= Singleton<ComManager>.Instance.getCurMDBLoadCount;
				int	MaxMDBLoadCount	= Singleton<ComManager>.Instance.getMaxMDBLoadCount;
				string	text		= "Loading...\n" + CurMDBLoadCount.ToString() + " / " + MaxMDBLoadCount.ToString();
				m_dialog.SetMainMessage(text);
			}
			break;
		case 12:
			// Waits for the asset bundles requested in state 11 to finish loading, sets them up,
			// then goes to login.
			if (!Singleton<CommonDataAssetBundleManager>.Instance.IsLoading()) {
				//Assetbundle展開終了
				Singleton<CommonDataAssetBundleManager>.Instance.SetupAfterGetMaster();

				m_Mode = 20;
			}
			break;
		//----------------------------------------------------------------------
		//ログイン処理
		//----------------------------------------------------------------------
		case 20:
			//ログイン座標がある場合のみログインをかける
			if (ClientData.IsNeedLogin()) {
				// Login runs as a coroutine, and state 21 polls ComManager.IsEnd for its
				// completion.
				StartCoroutine(Singleton<ComManager>.Instance.Login());

				m_LoginTimeSpan	= new System.TimeSpan(ClientData.GetNowTimeUTC().Ticks - GlobalDefines.UNIX_EPOCH.Ticks);

				m_Mode++;
			} else {
				//選択肢表示
				if (ClientData.m_PlayerLogin.received_friend_point > 0) {
					// Without a new login, the dialog is requested only if friend points from the
					// earlier login are still unshown.
					mb_ShowDialog_FP = true;
				}

				m_Mode = 100;
			}
			break;
		case 21:
			if (ComManager.IsEnd()) {
				//フレンドポイントにはログインで取れた値を渡す(サーバー側でサーバー値と合わせるのにタイミングが合わずズレるから)
				ClientData.m_ComPlayerData.friend_point = ClientData.m_PlayerLogin.friend_point;
				ClientData.m_ComPlayerDataTime		= ClientData.GetNowTime();
				ClientData.mb_RequestLogin			= false;

				//選択肢表示
				mb_ShowDialog_FP = true;

				m_Mode = 100;
				// A time stamp login that is not past the next day's update shows an error dialog.
				// State 105 then leaves through ChangeMainMenu and skips the bonus state 100.
				if (ClientData.TimeStampLogin && !ClientData.IsUpdateTomorrowTimeStamp ()) {
					m_dialog = Dialog.Open1B("DLG_ERR_TIME_STAMP", "BTN_OK", true);
					m_Mode = 105;
				}

			}
			break;
		// Final state: several exits set it after changing menus, and it only waits for a close
		// request.
		case 200:
			if (closeRequest) {
				Close(true);
			}
			break;
		//----------------------------------------------------------------------
		//ログイン後のログインボーナスや連続ログインボーナスの情報を取得
		//----------------------------------------------------------------------
		case 100:
			//ログインボーナス表示
			if (!m_LoginBonusFinish) {
				UpdateLoginBonus();
			} else {
				// Reached once UpdateLoginBonus has set m_LoginBonusFinish.
				int received = ClientData.m_PlayerLogin.received_friend_point;
				m_FriendPoint = 0;

				// 表示するかどうか
				// 取得数が0なら処理しない
				if (mb_ShowDialog_FP) {
					mb_ShowDialog_FP = received > 0;
				}

				if (mb_ShowDialog_FP) {
					// The format arguments are help count, received points, and total friend
					// points divided by 100 with integer division, e.g. 1250 gives 12.
					m_dialog = Dialog.Open1B_Direct(String.Format(GameText.Get("LOGINFRIEND_POINT_00"), ClientData.m_PlayerLogin.help_count, received, (ClientData.m_PlayerLogin.friend_point / 100)), "BTN_OK", true);
					m_Mode = 101;
					// Zeroed so that a later pass through state 20 without login does not show the
					// same points again.
					ClientData.m_PlayerLogin.received_friend_point = 0;
				} else {
					ChangeMainMenu();
				}
			}
			break;
		//----------------------------------------------------------------------
		//WebView表示確認
		//----------------------------------------------------------------------
		case (int)E_LOGIN_STATE.WEB_VIEW_OPEN:
			// Moves the panel by the negated local y of this menu, e.g. a menu at y 300 puts it at
			// -300.
			m_TitleInfo.SetY(-1.0f* (this.gameObject.transform.localPosition.y)); //タイトル座標をこの画面にあわせる
			m_TitleInfo.gameObject.SetActive(true);
			m_TitleInfo.Init(string.Empty, string.Empty);
			m_Mode	= (int)E_LOGIN_STATE.WEB_VIEW_WAIT;
			mb_OpenWebView	= false;
			Singleton<ResidentManager>.Instance.m_isOpenInfo	= false;	//情報ウィンドウ開けたかどうかリセット用

			//ログイン中下の方のUI表示を消しておく
			MainMenu.Instance.SetTabActive(false);
			Singleton<MMHeaderController>.Instance.SetEnableLoginBonusDialog(false);
			break;
		case (int)E_LOGIN_STATE.WEB_VIEW_WAIT:
			// The tab bar and the header bonus dialog, hidden in WEB_VIEW_OPEN, come back only
			// after ChangeMainMenu has run.
			if (m_TitleInfo.GetState() == TitleInfo.E_STATE.Close) {
				ChangeMainMenu();

				//消しておいたUI表示戻す
				MainMenu.Instance.SetTabActive(true);
				Singleton<MMHeaderController>.Instance.SetEnableLoginBonusDialog(true);
			}
			break;

		case 105:
			// Reached after the time stamp error dialog closes.
			if ((int)m_dialog.dmode == (int)Dialog.Mode.Deactive) {
				ChangeMainMenu();
			}
			break;

		case 101:
			// Reached after the friend point dialog closes.
			if ((int)m_dialog.dmode == (int)Dialog.Mode.Deactive) {
				ChangeMainMenu();
			}
			break;
		//----------------------------------------------------------------------
		//チュートリアル処理
		//----------------------------------------------------------------------
		case 900:
			// A completed tutorial returns to the bonus state; otherwise the tutorial progress is
			// checked again.
			if(ClientData.IsTutorialCompleat() == true)
			{
				m_Mode	= 100;
			}
			else
			{
				// クエスト終了時チェックに合わせてクエストクリアした場合の表示チェックも行う
				TutorialClearCheck();
			}
			break;

		case 950:
			// After the pending request finishes, sends another login and waits for it in state
			// 960.
			if(ComManager.IsEnd() == true)
			{
				UnityEngine.Debug.LogWarning(">Update Tutorial Flag!!!");
				StartCoroutine(Singleton<ComManager>.Instance.Login());
				m_Mode	= 960;
			}
			break;

		case 960:
			if(ComManager.IsEnd() == true)
			{
				// クエスト終了時チェックに合わせてクエストクリアした場合の表示チェックも行う
				TutorialClearCheck();
			}
			break;


		//----------------------------------------------------------------------
		//新チュートリアル処理
		//----------------------------------------------------------------------
		case 1000:
			// Waits for both the talk and the page effect to end, then acts on the talk that just
			// played.
			if (Singleton<UITalkManager>.Instance.IsEnd() && Singleton<ResidentManager>.Instance.isEffectEnd)
			{
				UnityEngine.Debug.LogWarning(">End Talk : "+ m_TutoTalkID);

				switch (m_TutoTalkID) {
				case 20000:
					{
						//クエストへ誘導
						MoveTutorialQuestList();
						break;
					}
				// Talks 20001 and 20005 set the tutorial flow and go to 2000, which points an
				// arrow at the matching tab.
				case 20001:
					{
						//キメラ合成です
						MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.UNIT_EVO;
						m_Mode = 2000;

						break;
					}
				case 20002:
					{
						//クエスト誘導
						MoveTutorialQuestList();
						break;
					}
				case 20003:
					{
						//クエスト誘導
						MoveTutorialQuestList();
						break;
					}
				// Talk 20004, like any unlisted talk, asks the yes/no question handled in state
				// 1100.
				case 20004:
					{
						m_Mode = 1100;
						m_dialog = Dialog.Open2B("NO_LOOP_QUESTION", "NO_LOOP_BTN_OK_01", "NO_LOOP_BTN_NO_01", true);
						break;
					}
				case 20005:
					{
						MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.RARE_GACHA;
						m_Mode = 2000;
						break;
					}
				case 20051:
					{
						//クエスト誘導
						MoveTutorialQuestList();
						break;
					}
				case 20052:
					{
						//クエスト誘導
						MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, false);
						// Marks the old tutorial flow complete and re-enables menu changes before
						// closing on the world map.
						MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.COMPLEAT;
						MainMenu.Instance.mb_ChangeEnable = true;
						Close(true);
						break;
					}
				default:
					{
						m_Mode = 1100;
						m_dialog = Dialog.Open2B("NO_LOOP_QUESTION", "NO_LOOP_BTN_OK_01", "NO_LOOP_BTN_NO_01", true);
						break;
					}
				}
			}
			break;

		case 1100:
			if ((int)m_dialog.dmode == (int)Dialog.Mode.Deactive) {
				// OK plays talk 20005. Otherwise GetNoLoopTalkID picks the next talk, and if that
				// ID is not a listed case, the default case asks the question again.
				if (m_dialog.button == DlgButton.Ok) {
					SetTutoTalkManager(20005);
				} else {
					SetTutoTalkManager(GetNoLoopTalkID());
				}
			}
			break;

		case 2000:
			// Waits for openRequest to clear before pointing the tutorial arrow.
			if (openRequest == false) {
				switch (MainMenu.curTutoFlow_New) {
				case GlobalDefines.E_TUTO_NEW_500.UNIT_EVO:
					{
						MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_EVO_BTN_TAB, MainMenu.Instance.m_IconTabbar);
						break;
					}
				case GlobalDefines.E_TUTO_NEW_500.RARE_GACHA:
					{
						MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_GACHA_BTN_TAB, MainMenu.Instance.m_IconTabbar);
						break;
					}
				}

				// Makes this menu active but blocks main menu changes while the arrow shows; state
				// 200 then waits for the close.
				menuActive = true;
				MainMenu.Instance.mb_ChangeEnable = false;
				m_Mode = 200;
			}
			break;

		//----------------------------------------------------------------------
		//クエスト説明
		//----------------------------------------------------------------------
		case 2100:
			// Shows two guide dialogs in turn. States 2102 and 2103 each wait for Deactive before
			// the world map opens.
			m_dialog = Dialog.OpenGuid("TUTO_QUEST_INST_01", "BTN_OK", true);
			m_Mode++;
			break;

		case 2101:
			if ((int)m_dialog.dmode == (int)Dialog.Mode.Deactive) {
				m_dialog = Dialog.OpenGuid("TUTO_QUEST_INST_02", "BTN_OK", true);
				m_Mode++;
			}
			break;

		case 2102:
			if ((int)m_dialog.dmode == (int)Dialog.Mode.Deactive) {
				m_Mode++;
			}
			break;

		case 2103:
			if ((int)m_dialog.dmode == (int)Dialog.Mode.Deactive) {
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, true);
				Close(true);
			}
			break;
		}
	}

	//メインメニューへ切り替え
	private void ChangeMainMenu() {
		// When the main menu info is flagged to open, a completed tutorial shows the web view
		// first; otherwise tutorial progress decides the next step.
		if (Singleton<ResidentManager>.Instance.isOpenInfo(ResidentManager.EOPEN_TYPE.MAINMENU)) {
			if (ClientData.IsTutorialCompleat()) {
				m_Mode = (int)E_LOGIN_STATE.WEB_VIEW_OPEN;
			} else {
				// クエスト終了時チェックに合わせてクエストクリアした場合の表示チェックも行う
				TutorialClearCheck();
			}
		} else {
			//プレゼントDL
			ClientData.m_PresentDataTime = System.DateTime.MinValue;

			// With the present time reset to MinValue, a unit overflow sends UnitOverMenu to the
			// parent. Otherwise a finished tutorial goes to m_NextMode, and an unfinished one
			// falls to TutorialClearCheck.
			if (MMUnitOver.CheckUnitOver()) {
				parentUI.SendMessage("UnitOverMenu");
				m_Mode = 200;
			} else if(ClientData.IsTutorialCompleat()) {
				MainMenu.Instance.ChangeMenu(m_NextMode, false);
				m_Mode = 200;
			} else {
				// チュートリアルが終わっているかどうかをクエスト終了時に送るのではなく
				// メニュー起動時に毎回送信するように変更にしたので、
				// メニュー表示直前に送信されていなかったとき、ログインから行くと検出されず起動してしまうので
				// チュートリアル終了チェックを行う

				TutorialClearCheck();
			}
		}
	}

	//------------------------------------------------------------------------------
	// ログインボーナスダイアログ関数
	//------------------------------------------------------------------------------
	// static
	public static bool	CheckLoginBonus() {
		//通信していないのでここで入ってくることはない(念のためのチェック)
		if (ClientData.IsNeedLogin()) {
			// Returns true while a login is still needed. Otherwise it returns true only when
			// login data exists and login_bonus is set.
			return true;
		}

		//ログインデータが無いならfalse
		if (ClientData.m_PlayerLogin == null) {
			return false;
		}

		//ログインボーナスが取れる場合
		if(ClientData.m_PlayerLogin.login_bonus == false) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Called every frame from state 100 until it sets m_LoginBonusFinish. It returns early while a
	/// dialog or the bonus panel is open, or while a page effect runs. If the login date equals the
	/// saved check date, it finishes without saving. Otherwise step 0 opens the panel when a bonus
	/// was granted, step 1 shows the streak text once, and the following step 1 finishes the
	/// sequence and saves the date.
	/// </summary>
	public  void UpdateLoginBonus() {
		if (m_LoginBonusFinish == true) {
			return;
		}

		//ダイアログ待ち
		if (m_dialog != null && m_dialog.dmode != Dialog.Mode.Deactive) {
			return;
		}

		//ログインボーナス処理(表記してなくても一応showさせておく)
		if(m_UILoginBonusDialog != null) {
			if(m_UILoginBonusDialog.IsOpen()	== false) {
				m_UILoginBonusDialog = null;
				MainMenu.Instance.SetTabActive(true);
			}
			
			return;
		}

		//サーバーチェック
		if (ClientData.m_PlayerLoginTime.Day	 == SaveDataManager.m_LoginBonusChkTime.Day &&
			ClientData.m_PlayerLoginTime.Year	 == SaveDataManager.m_LoginBonusChkTime.Year &&
			ClientData.m_PlayerLoginTime.Month	 == SaveDataManager.m_LoginBonusChkTime.Month) {
			m_LoginBonusFinish = true;
			return;
		}

		//ページエフェクトが終了するのを待つ(別UI使ってる時等)
		if(Singleton<ResidentManager>.Instance.isEffectEnd == false) {
			return ;
		}

		switch (m_LoginBonusSeq) {
		//初期化
		case 0:
			//ログインボーナス取っていない時はスルー
			if(ClientData.m_PlayerLogin != null && ClientData.m_PlayerLogin.login_bonus) {
				m_UILoginBonusDialog = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
				m_UILoginBonusDialog.Open(true);

				//UIを表示させておく(どっち使っていたか確認)
				if(UIWorldMap.IsVisible() == false && UIFieldMap.IsVisible() == false) {
					if(ClientData.m_useLastMapWorld) {
						UIWorldMap.SetVisible(true);
					} else {
						UIFieldMap.SetVisible(true);
					}
				}

				//クラウド表示。この判定は部分的に操作可能状態0の間しか動かないので注意！
				MainMenu.Instance.CloudFadeOut();
			}
			// Advances even when no bonus was granted, so step 1 still runs and can finish the
			// sequence.
			m_LoginBonusSeq = 1;
			break;

		//ログインボーナスを処理してるかチェック
		case 1://ここのダイアログ表示は他の動作中でそのまま一緒に消してしまうので、他動作の最後に表示させることも多い
			// Clamps the streak to the range 1 to 7 and joins every master text with that add_day,
			// e.g. 10 days uses the day 7 entries. The raw count still goes into String.Format.
			if (ClientData.GetLoginBonusMaster() != null && m_LoginBonusCt == 0) {
				int logindays	= ClientData.m_ComPlayerData.sequence_login_days;
				// (仕様上は0にはならないはず)
				int day = logindays;
				if (day <= 0) {
					day = 1;
				} else if (day > 7) {
					day = 7;
				}
				string text = string.Empty;
				for (int i=0; i<ClientData.m_SequenceLoginBonusMaster.Length; i++) {
					if( ClientData.m_SequenceLoginBonusMaster[i].add_day == day ) {
						text = text + ClientData.m_SequenceLoginBonusMaster[i].text;
					}
				}
				if (!String.IsNullOrEmpty (text)) {
					// 有効な文字列なら設定する
					m_dialog = Dialog.Open1B_Direct(String.Format(text, logindays), "BTN_OK", true);
				}

				// The next calls then wait for both the text dialog and the panel to close before
				// step 1 finishes.
				if (m_UILoginBonusDialog) {
					m_UILoginBonusDialog.Close();
				}

				m_LoginBonusCt++;
			} else {
				m_LoginBonusFinish = true;
			}
			break;
		}

		//ログインボーナス取得できる時だけ保存していく
		if(m_LoginBonusFinish) {
			// Runs once, because the early return on m_LoginBonusFinish skips later calls.
			ClientData.SetUpSeqLoginBonus();
			m_Header.UpdateLoginBonus();

			//最後の日時を保存
			SaveDataManager.m_LoginBonusChkTime	= ClientData.m_PlayerLoginTime;
			SaveDataManager.SaveLoginBonus();
			SaveDataManager.SaveLoginBonusParam();
		}
	}

	/// <summary>
	/// Hides the tab bar, sets local back, selects quest area 1 and opens quest select. State 200
	/// then closes this menu on request.
	/// </summary>
	public void	MoveTutorialQuestList()
	{
		//クエストへ誘導
		MainMenu.Instance.SetTabActive(false);
		MainMenu.isLocalBack = true;
		ClientData.SetQuestAreaID(1);
		MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_QUEST, false);

		//このUI閉じておく
		m_Mode	= 200;
	}

	/// <summary>
	/// Starts the talk without waiting and moves to state 1000, which reacts once the talk and the
	/// page effect end.
	/// </summary>
	private void	SetTutoTalkManager(int talk_id)
	{
		UnityEngine.Debug.LogWarning(">Check TutoTalk : "+ talk_id);
		m_TutoTalkID = talk_id;
		Singleton<UITalkManager>.Instance.Play((uint)m_TutoTalkID, false);
		m_Mode = 1000;
	}

	/// <summary>
	/// 会話が既読かどうか
	/// </summary>
	private bool IsRead_Talk(int talk_id) {
		// Looks up the talk's header master and asks the talk manager whether its flag number has
		// been read.
		bool		ret		= false;

		MasterDataRTD.TalkDialogHeaderMaster		master	= ClientData.GetTalkDialogHeaderMaster((uint)talk_id);
		ret = Singleton<UITalkManager>.Instance.IsRead(master.flag_no);

		return ret;
	}

	/// <summary>
	/// 未読のノーループ会話IDを取得(全て既読なら最後の会話)
	/// </summary>
	private int GetNoLoopTalkID() {
		// Returns the first unread entry of NEW_USER_ATS_NO_LOOP, or the last entry once every
		// earlier one is read. An empty list gives 0.
		int			raw_talk		= 0;

		for(int i=0; i<GlobalDefines.NEW_USER_ATS_NO_LOOP.Length; ++i)
		{
			if( (IsRead_Talk(GlobalDefines.NEW_USER_ATS_NO_LOOP[i]) == false) || (i == GlobalDefines.NEW_USER_ATS_NO_LOOP.Length - 1) )
			{
				raw_talk = GlobalDefines.NEW_USER_ATS_NO_LOOP[i];
				break;
			}
		}

		return raw_talk;
	}

	/// <summary>
	/// ノーループガチャ後の会話を既読かどうか
	/// </summary>
	private bool IsNoLoopClear() {
		// True once the header flag of talk 20005 is read.
		bool		ret		= false;

		MasterDataRTD.TalkDialogHeaderMaster		master	= ClientData.GetTalkDialogHeaderMaster(20005);
		if(Singleton<UITalkManager>.Instance.IsRead(master.flag_no)== true) {
			ret = true;
		}

		return ret;
	}

	/// <summary>
	/// Checks the tutorial steps in order: quests 80000 and 80001, the evolution step, quests 80002
	/// and 80005, talk 20005 read, then the gacha step. It plays the talk for the first unmet step
	/// and sets curTutoFlow_New to match. If every step is met, it marks rare gacha complete and
	/// starts the quest guide at 2100. Without quest 80000, the old tutorial branch checks quest
	/// 80004 and talk 20052; otherwise it goes to the world map. Every path ends by creating the
	/// tutorial UI.
	/// </summary>
	private void	TutorialClearCheck()
	{
		if(ClientData.GetClearQuest(80000))
		{
			UnityEngine.Debug.LogWarning(">QUEST_1 Clear.");

			if(ClientData.GetClearQuest(80001))
			{
				UnityEngine.Debug.LogWarning(">QUEST_2 Clear.");

				if(ClientData.IsTutoEvoEnd() == true)
				{
					UnityEngine.Debug.LogWarning(">UNIT_EVO Clear.");

					if(ClientData.GetClearQuest(80002))
					{
						UnityEngine.Debug.LogWarning(">QUEST_3 Clear.");

						if(ClientData.GetClearQuest(80005))
						{
							UnityEngine.Debug.LogWarning(">QUEST_4 Clear.");

							if(IsNoLoopClear() == true)
							{
								UnityEngine.Debug.LogWarning(">NO_LOOP Clear.");

								// レアガチャ誘導を読んでるかどうかを取る
								if(ClientData.IsNewTutoGachaEnd() == true)
								{
									UnityEngine.Debug.LogWarning(">RARE_GACHA Clear.");

									ClientData.SetNewTutoCompFlag(GlobalDefines.E_TUTO_NEW_500.RARE_GACHA);
									MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST;
									m_Mode = 2100;
								}
								else
								{
									//頭だしまだ
									SetTutoTalkManager(20005);
									MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.RARE_GACHA;
								}

							}
							else
							{
								//頭だしまだ
								SetTutoTalkManager(20004);
								MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.NO_LOOP_TALK;
							}
						}
						else
						{
							//頭だしまだ
							SetTutoTalkManager(20003);
							MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_04_ORDER;
						}
					}
					else
					{
						//頭だしまだ
						SetTutoTalkManager(20002);
						MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_03_ORDER;
					}
				}
				else
				{
					//頭だしまだ
					SetTutoTalkManager(20001);
					MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.UNIT_EVO;
				}
			}
			else
			{
				//頭だしまだ
				SetTutoTalkManager(20000);
				MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.QUEST_02_ORDER;
			}
		}
		//旧チュートリアルはクリア済み
		else if(ClientData.IsCleared_OLD_Tutorial_1() == true)
		{
			UnityEngine.Debug.LogWarning(">OLD_TUTO_1 Clear.");

			if(ClientData.GetClearQuest(80004) == true)
			{
				UnityEngine.Debug.LogWarning(">OLD_TUTO_2 Clear.");

				MasterDataRTD.TalkDialogHeaderMaster master = ClientData.GetTalkDialogHeaderMaster(20052);
				
				if(Singleton<UITalkManager>.Instance.IsRead(master.flag_no) == false)
				{
					//頭だしまだ
					SetTutoTalkManager(20052);
				}
				else
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, false);
					Close(true);
				}
			}
			else
			{
				//頭だしまだ
				SetTutoTalkManager(20051);
				MainMenu.curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.QUEST_02_ORDER;
			}
		}
		else
		{
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, false);
			Close(true);
		}

		MainMenu.Instance.CreateTutoUI();
	}
}
