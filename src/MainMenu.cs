/*
 * Runs the main menu scene and switches between its sub-screens. Update walks a step counter
 * (m_Mode) through startup: it loads sound, downloads data if needed through the 5000 steps,
 * initialises the UIMenuCtrl children, opens the first screen and fades in. It then sits in step
 * 100, which handles the Escape key, the return-to-title dialog (200 steps) and the forced master
 * refresh (8000 steps). Every screen change goes through ChangeMenu, which resolves the target
 * mode, forwards it to each UIMenuCtrl and sets the background, map visibility and multiplayer
 * disconnects. Static fields such as Instance, m_BackMode and m_FirstDownload are shared across
 * the program, so other screens reach this object through the static helpers.
 */
using UnityEngine;
using System;
using System.Text;

public class MainMenu : UIBase
{
	public enum QuestCategory
	{
		Category_Normal= 0,
		Category_Event,
		Category_Special,
	}

	/// <summary>
	/// Copy of ClientData.m_ComPlayerData taken in Update step 0. The header and badges read
	/// ClientData directly, not this field.
	/// </summary>
	[SerializeField]
	public CommunicationRTD.ComPlayerData m_ComPlayerData = null;

	// static member
	public static MainMenu Instance = null;
	/// <summary>
	/// Mode that ChangeMenu records as the previous screen on each successful change. MenuBack and
	/// a BACK request both jump to it.
	/// </summary>
	public static UIMainMenu.MENU_MODE m_BackMode;
	public static QuestCategory m_NowQuestCategory;
	public static MasterDataRTD.QuestMaster m_SelectedQuest;
	public static CommunicationRTD.HelperData m_HelperData;
	public static bool m_UnitSortSw = false;
	public static bool m_ForceBack = false;

	// inspector object

	public UICamera[] m_Cameras = null;					// 有効無効を切り替えるカメラ
	public UISprite m_NoticeUnit = null;
	public UISprite m_NoticeGacha = null;
	public UISprite m_NoticeFriend = null;
	public UISprite m_NoticePresent = null;
	public UILabel m_UnitNum = null;
	public UILabel m_GachaNum = null;
	public UILabel m_FriendNum = null;
	public UILabel m_PresentNum = null;
	public MultiNumber	m_PlayerRank = null;
	public AnimationClip m_Anim_IN;						// 「はじめから」クリック時のアニメーション
	public AnimationClip m_Anim_OUT;					// 「つづきから」クリック時のアニメーション

	/// <summary>
	/// Set in Awake from the saved restore flag. In Update step 1 a set flag makes the first
	/// download run even when ClientData.isDownload is already true.
	/// </summary>
	public bool m_SaveRestore = false;					// 途中終了

	public Dialog_UnitMenu m_DialogUnitMenu = null;	// ダイアログ用UIメニュー
	[SerializeField]
	public Collider[] m_TabColliders = null;
	public GameObject[] m_HelperDialog = null;
	[SerializeField]
	private Transform m_BgTrans = null;
	[SerializeField]
	private Transform m_ScreenTrans = null;

	public Dialog_AccessoryEquip m_DialogAcceEquip = null;
	/// <summary>
	/// Not read or written anywhere in this class.
	/// </summary>
	public bool m_BackQuest = false;

	// member
	public bool mb_ChangeEnable = true;

	/// <summary>
	/// m_MenuMode is the screen shown now. m_BeforeMode is the one shown before the last
	/// ChangeMenu; unlike the static m_BackMode, it is an instance field.
	/// </summary>
	public UIMainMenu.MENU_MODE m_MenuMode;
	public UIMainMenu.MENU_MODE m_BeforeMode;
	
	public UIPanel	m_PlayerInfo;		// PlayerInformationパネル
	
	public UIPanel	m_MenuTitle;		// MenuTitleパネル
	public Transform m_MenuTitleArrowScale;	//MenuTitleArrowScale
	public Transform m_MenuTitleLabelTrans;	//Labelの親Trans
	public UILabel m_TitleLabel;		// Labelのコンポーネント

	public MessageScroll m_UnderMessage = null;		// 下部メッセージ

	public GameObject m_BackButton = null;

	public GameObject m_HelpButton = null;
	public BoxCollider m_HelpButtonCollider = null;		// ヘルプボタンコライダー
	public string m_HelpKey = null;						// ヘルプのキー
	/// <summary>
	/// Captured in Awake. HelpEnable and SetHelpMoveY always position the help button relative to
	/// this point, so offsets do not add up.
	/// </summary>
	private Vector3 m_HelpButtonDefPos;					// ヘルプボタンの初期位置

	public UIMenuCtrl[] m_MenuCtrls;	// MenuCtrl配列

	public Transform m_PanelHeader;		// system
	public UISprite m_LeaderIcon = null;

	public Transform m_IconTabbar;		// メニューバーのアイコン群検出用。
	public Transform m_UnitSort;		// ソートボタン処理、親でsetactiveさせるため。
	public UILabel m_UnitSortLabel;		// ソート状態ラベル
	public bool m_UnitSortActive = false;

	/// <summary>
	/// Return-to-title dialog opened in step 100 and polled in steps 200 and 201. IsMenuChange also
	/// reads its state.
	/// </summary>
	private Dialog m_Dialog = null;

	/// <summary>
	/// Filled lazily in CheckBackButton_ReturnTitleMenu by searching m_MenuCtrls for an MMEtcMenu
	/// component, then kept.
	/// </summary>
	private MMEtcMenu m_EtcMenu = null;

	[SerializeField]
	private Dialog m_DialogSortType;	// ユニットソートダイアログ

	[SerializeField]
	private UIWorldMap m_WorldMap;
	[SerializeField]
	private UIFieldMap m_FieldMap;
	[SerializeField]
	private UIScreenCloud m_ScreenCloud;
	[SerializeField]
	private UISprite m_GrayMask;
	[SerializeField]
	private UISprite[] m_DotParts;
	
	private StringBuilder m_sb = new StringBuilder (50);	// もし使う時は後始末かなりしっかり

	public UIAtlas[] m_MapIconAtlas = null;

	public Transform m_FirstFieldIconTrans = null;
	public int m_FirstFieldIndex = -1;
	
	public Transform m_FirstAreaIconTrans = null;
	/// <summary>
	/// uint.MaxValue and the -1 above are the "no icon chosen" values for these first-icon fields.
	/// </summary>
	public uint m_FirstAreaIndex = uint.MaxValue;

	/// <summary>
	/// Lets the unit tab open UNIT_MENU only once during the tutorial UNIT_EVO step; set only when
	/// that ChangeMenu succeeds.
	/// </summary>
	private bool m_TutoUnitEvoMenuFlag = false;
	public TutoArrowMenu m_TutoArrowObj = null;
	
	/// <summary>
	/// Static tutorial steps. MAX means no step is active; Update step 3 resets both to MAX before
	/// the LOGIN screen.
	/// </summary>
	private static GlobalDefines.E_TUTO_NEW_500	m_TutoNewFlow = GlobalDefines.E_TUTO_NEW_500.MAX;
	public static GlobalDefines.E_TUTO_NEW_500 curTutoFlow_New
	{
		get { return m_TutoNewFlow; }
		set { m_TutoNewFlow = value; }
	}
	private static GlobalDefines.E_TUTO_EXI_500	m_TutoExiFlow = GlobalDefines.E_TUTO_EXI_500.MAX;
	public static GlobalDefines.E_TUTO_EXI_500 curTutoFlow_Exi
	{
		get { return m_TutoExiFlow; }
		set { m_TutoExiFlow = value; }
	}
	
	/// <summary>
	/// チュートリアル用矢印を生成
	/// </summary>
	public void CreateTutoUI()
	{
		// The arrow is created only once and only while the tutorial is unfinished. If the prefab
		// fails to load, m_TutoArrowObj stays null and the next call tries again.
		if ( (ClientData.IsTutorialCompleat () == false) && (m_TutoArrowObj == null) )
		{
			GameObject obj = Instantiate( Resources.Load( "Prefab/UI/Tutorial/Menu/Tutorial_Arrow" ) ) as GameObject;
			if (obj != null)
			{
				m_TutoArrowObj = obj.GetComponent<TutoArrowMenu>();
				m_TutoArrowObj.SetActive( false );
			}
		}
	}
	
	/// <summary>
	/// タブの有効無効を切り替える
	/// </summary>
	public void SetTabActive( bool flag )
	{
		// Enabling or disabling the colliders makes the tab bar clickable or not without hiding
		// it. ChangeMenu turns it on for every mode except DOWNLOAD, and ClickUnitSort turns it
		// off while the sort dialog is open.
		for ( int i = 0; i < m_TabColliders.Length; ++i )
		{
			m_TabColliders[ i ].enabled = flag;
		}
	}

	// activeにしたメニューをリセットしていく。
	public void ClearCloseRequest(){
		// Null slots in m_MenuCtrls are skipped here and in every other loop over the array,
		// because the inspector array may contain gaps.
		for( int i=0; i<m_MenuCtrls.Length; i++ ){
			if( null == m_MenuCtrls[i] ){
				continue;
			}
			if( m_MenuCtrls[i].closeRequest ){
				m_MenuCtrls[i].closeRequest = false;
			}
		}
	}

	
	/// <summary>
	/// メニュー遷移可能か判定する
	/// </summary>
	/// <returns></returns>
	public bool IsMenuChangeEnable()
	{
		// Each check below returns false at the first blocker: no completed first download, a
		// running fade effect, pending communication, a locked change flag, a multi-touch, menus
		// still opening or closing, an unfinished talk window, or a menu that is active but not
		// yet ready or has pending requests.
		if( m_FirstDownload == false ){
			return false;
		}
		
		if( Singleton<ResidentManager>.Instance.isEffectEnd == false ){
			return false;
		}

		if ( ComManager.IsEnd() == false )
		{
			return false;
		}
		
		if ( mb_ChangeEnable == false )
		{
			return false;
		}
		
		// Two or more fingers on the screen block navigation. A single touch is still allowed.
		if( 1 < Input.touchCount ){
			return false;
		}
		
		// メニューのアニメーション中の場合は遷移をキャンセル
		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount ){
			return false;
		}

		// チュートリアル中は進行不可
		if ( null != Singleton<UITalkManager>.Instance && Singleton<UITalkManager>.Instance.IsEnd () == false )
		{
			return false;
		}
		
		for( int i=0; i<m_MenuCtrls.Length ; i++ ){
			if( null == m_MenuCtrls[i] ){
				continue;
			}

			// A menu whose GameObject is active while menuActive is still false is between states.
			// Changing now would start a second transition on top of it.
			if( false == m_MenuCtrls[i].menuActive && m_MenuCtrls[i].gameObject.activeSelf ){
				return false;
			}
			if( m_MenuCtrls[i].closeRequest || m_MenuCtrls[i].openRequest || m_MenuCtrls[i].waitClose ){
				return false;
			}
		}
		return true;
	}

	//戻るボタンの処理外し（クエストTOP,クエスト進行中）
	static public bool	m_LocalBackDisable = false;
	/// <summary>
	/// When m_LocalBackDisable is true, ClickMenuTitle_Back sets isLocalBack instead of navigating.
	/// SetLocalBackButton clears isLocalBack whenever it changes the setting.
	/// </summary>
	static public bool	isLocalBack = false;
	static public void  SetLocalBackButton( bool sw ){
		isLocalBack = false;
		m_LocalBackDisable = sw;
	}

	/// <summary>
	/// Static, so it survives reloading the scene. Update step 1 sends the first entry of a session
	/// into the download path, and steps 1, 5003 and 8002 set it.
	/// </summary>
	public static bool m_FirstDownload = false;

	void	Awake()
	{
		// Awake publishes the instance before any Start runs, so the static helpers such as
		// SetMenuTitle and HelpEnable work from other objects' Start methods.
		Instance = this;	// staticメンバに代入

		// 勝利以外では途中終了データを確認してクリア
		if( ClientData.m_BattleWin == false ){
			// The restore flag is read before the clear on the next line. After a win both are
			// skipped, so the result screen keeps the saved state.
			m_SaveRestore = SaveDataManager.CheckGameRestoreActive();
			SaveDataManager.SaveFuncGameRestoreClear();
		}

		// Set display for iPhone5
		if ( SystemUtility.is_iPhone5_Display() )
		{
			// Player Info
			SystemUtility.MovePos_Y(m_PlayerInfo.gameObject.transform, 88);

			// Menu Title
			Transform[] tl = m_MenuTitle.gameObject.transform.GetComponentsInChildren<Transform>();
			// GetComponentsInChildren also returns the title itself and deeper descendants. The
			// parent test moves only the direct children, so nested objects are not moved twice.
			foreach(Transform t in tl)
			{
				//直下の子供なので直系を取得出来てるかだけチェック
				if (t.transform.parent == m_MenuTitle.transform)
				{
					SystemUtility.MovePos_Y(t, 88);
				}
			}

			// tab bar
			SystemUtility.MovePos_Y(m_IconTabbar.gameObject.transform, -88);

			//背景を広げる
			SystemUtility.SetPos_Y(m_BgTrans, -11);
			// On the tall display the background and screen transforms get fixed positions and
			// heights. The header and title shift up 88 and the tab bar shifts down 88.
			SystemUtility.SetScal_Y(m_BgTrans, 982);
			SystemUtility.SetPos_Y(m_ScreenTrans, 568);
			SystemUtility.SetScal_Y(m_ScreenTrans, 1136);
		}

		m_HelpButtonDefPos = m_HelpButton.transform.localPosition;
	}

	/// <summary>
	/// Clears the static Instance so the static helpers return early instead of touching a
	/// destroyed object after the scene unloads.
	/// </summary>
	void OnDestroy()
	{
		DeleteMapIconAtlas();

		Instance = null;	// staticメンバのクリア
	}

	/// <summary>
	/// Runs in Update step 2. It gives each UIMenuCtrl this object as parentUI, activates and
	/// resets it; step 3 then deactivates them again in a settled state.
	/// </summary>
	private void	Init()
	{
		UtilQuest.QuestActiveCheckInitialize();

		for( int i=0; i<m_MenuCtrls.Length ; i++ ){
			if( null == m_MenuCtrls[i] ){
				continue;
			}
			m_MenuCtrls[i].GetComponent< UIBase >().parentUI = this;
			m_MenuCtrls[i].SetActive( true );
			m_MenuCtrls[i].Reset();
		}
		UIUtil.SetVisibleUISpecialIcon( false );
	}

	/// <summary>
	/// Returns false when nothing changed: the target equals the current mode, or menus are still
	/// opening or closing. With force true both checks and the click sound are skipped. Mode
	/// substitution happens first in this order: MAX becomes WORLD_MAP, UNIT_DETAIL becomes the
	/// iPhone 5 variant on that display, and BACK becomes m_BackMode.
	/// </summary>
	public bool ChangeMenu( UIMainMenu.MENU_MODE nextMode, bool force = false )
	{
		// DEFAULTはWORLDMAP．遷移先未設定回避及びバック時の復帰用
		if( UIMainMenu.MENU_MODE.MAX == nextMode )
		{
			nextMode = UIMainMenu.MENU_MODE.WORLD_MAP;
		}
		
		// ユニット詳細はiphone5モードだと専用のユニット詳細にする
		if( nextMode == UIMainMenu.MENU_MODE.UNIT_DETAIL && SystemUtility.is_iPhone5_Display() )
		{
			nextMode = UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5;
		}

		// バックなら戻り先のシーンモードを使う
		if( UIMainMenu.MENU_MODE.BACK == nextMode )
		{
			// m_BackMode is used here before the next lines overwrite it with the current mode.
			// After BACK from screen A to B, the back target is A.
			nextMode = m_BackMode;
		}

		// 強制遷移でない、且、現在シーンモードが遷移先と同じ場合は、除外
		if( false == force && m_MenuMode == nextMode )
		{
			return false;	// 遷移できず
		}

		// 強制遷移でなかった場合
		if( false == force )
		{
			// メニュー遷移判定
			if( false == CheckMenuChange() )
			{
				return false;	// 遷移できず
			}

			// 遷移前モードでSE使用の可否を取得
			if ( EnableChangeMenuSE(m_MenuMode) )
			{
				//クリックエフェクト
				PlaySE_SELECT();
			}
		}

		// モードを変更
		m_BeforeMode = m_MenuMode;
		// Both history fields take the outgoing mode before m_MenuMode is replaced. Reordering
		// these three lines would make them record the new mode.
		m_BackMode = m_MenuMode;
		m_MenuMode = nextMode;

		
		// ユニットソートボタンの表示・非表示
		if( m_MenuMode == UIMainMenu.MENU_MODE.UNIT_VIEW ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_SELL ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_EVO_BASE ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_UNION_BASE ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_SPCOMP_BASE ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_EVO_LIST ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_UNION_LIST ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_SPCOMP_LIST ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_PARTY_LIST ||
			m_MenuMode == UIMainMenu.MENU_MODE.FRIEND_LIST_SELECT_PRESENT ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_ACCESSORY_CONVERT  ||
			m_MenuMode == UIMainMenu.MENU_MODE.UNIT_ACCESSORY_EQUIP_BASE  ){
			// The sort label is refreshed before the flag is set, so list screens show the current
			// sort kind the moment they open.
			UpdateBtnSort();
			m_UnitSortActive = true;
		}else{
			m_UnitSortActive = false;
		}

		// 全メニュー向けモード切り替えの発送
		for( int i=0; i<m_MenuCtrls.Length ; i++ ){
			if( null == m_MenuCtrls[i] ){
				continue;
			}
			// Every non-null controller receives the new mode. Each one decides for itself whether
			// to open or close.
			m_MenuCtrls[i].ChangeMenuMode( m_MenuMode );
		}
	
		///////////////////////////////////////////////////////////////////////
		// 全メニュー移行に共通する処理
		// プレイヤーINFOを表示
		if ( m_MenuMode != UIMainMenu.MENU_MODE.DOWNLOAD )
		{
			// The unit detail and common gacha screens do not refresh the header badges here. The
			// tab bar is still enabled for them.
			if( m_MenuMode != UIMainMenu.MENU_MODE.UNIT_DETAIL &&
				m_MenuMode != UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5 &&
				m_MenuMode != UIMainMenu.MENU_MODE.GACHA_COMMON ){
				DisplayPlayerInfo();
			}
			SetTabActive(true);

		}
		else 
		{
			// @ はじめからはタブバーを非表示に変更
			SetTabActive(false);
		}
		///////////////////////////////////////////////////////////////////////

		#region Shader Set

		bool grayMask = false;
		// Defaults for modes not listed below: no gray mask, picture background shown, no map
		// dots. GACHA_COMMON keeps these defaults through its own case.
		bool picBG = true;
		bool mapDot = false;
		switch ( m_MenuMode )
		{
			case UIMainMenu.MENU_MODE.WORLD_MAP:
			case UIMainMenu.MENU_MODE.FIELD_MAP:
				picBG = false;
				break;
			case UIMainMenu.MENU_MODE.GACHA_COMMON:
				break;

			case UIMainMenu.MENU_MODE.MULTI_FIELD_MAP:
				picBG = false;
				break;

			case UIMainMenu.MENU_MODE.MULTI_INTRO:
			case UIMainMenu.MENU_MODE.MULTI_QUEST_SELECT:
			case UIMainMenu.MENU_MODE.MULTI_ROOM_SELECT:
			case UIMainMenu.MENU_MODE.QUEST_RESULT:
			case UIMainMenu.MENU_MODE.LOGIN:
			case UIMainMenu.MENU_MODE.UNIT_OVER:
			case UIMainMenu.MENU_MODE.FRIEND_REQUEST:
			case UIMainMenu.MENU_MODE.QUEST_CONFIRM:
			case UIMainMenu.MENU_MODE.QUEST_CONFIRM_6:
				grayMask = true;
				picBG = false;
				break;

			case UIMainMenu.MENU_MODE.SELECT_AREA_EVENT:
			case UIMainMenu.MENU_MODE.SELECT_QUEST:
			case UIMainMenu.MENU_MODE.SELECT_HELPER:
				grayMask = true;
				mapDot = true;
				picBG = false;
				break;

			case UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5:
			case UIMainMenu.MENU_MODE.UNIT_DETAIL:
				// Unit detail keeps whatever gray mask state the previous screen left, so opening
				// details over a masked quest screen keeps it masked.
				grayMask = m_GrayMask.enabled;
				picBG = false;
				break;

			default:

				break;
		}

		m_GrayMask.enabled = grayMask;

		//背景にピクチャを置くモードのときはSHADERを変更
		MMHeaderController.SetVisible_TitleBG( picBG );

		//マップのドット表示
		for( int i=0; i<this.m_DotParts.Length; i++ )
		{
			this.m_DotParts[ i ].enabled = mapDot;
		}


		// マップ画面かどうか判定
		bool	is_world = false;
		bool	is_field = false;
		// is_change false leaves both maps as they are. Otherwise the maps are set from is_world
		// and is_field, and the default case hides both.
		bool	is_change = true;
		switch ( m_MenuMode )
		{
			case UIMainMenu.MENU_MODE.WORLD_MAP:
			case UIMainMenu.MENU_MODE.FIELD_MAP:
			case UIMainMenu.MENU_MODE.MULTI_INTRO:
			case UIMainMenu.MENU_MODE.MULTI_FIELD_MAP:
			case UIMainMenu.MENU_MODE.MULTI_QUEST_SELECT:
			case UIMainMenu.MENU_MODE.MULTI_ROOM_SELECT:
			case UIMainMenu.MENU_MODE.LOGIN:
				// マップの表示状態は切り替えない
				is_change = false;
				break;
			case UIMainMenu.MENU_MODE.GACHA_COMMON:
				break;

			case UIMainMenu.MENU_MODE.SELECT_AREA_EVENT:
			case UIMainMenu.MENU_MODE.SELECT_QUEST:
			case UIMainMenu.MENU_MODE.SELECT_HELPER:
			case UIMainMenu.MENU_MODE.QUEST_RESULT:
			case UIMainMenu.MENU_MODE.FRIEND_REQUEST:

				// エリア選択表示
				is_world = ClientData.m_useLastMapWorld;
				// Area, quest, helper, result and friend request screens show exactly one map.
				// ClientData.m_useLastMapWorld picks the world map when true and the field map
				// when false.
				is_field = !ClientData.m_useLastMapWorld;
				break;

			case UIMainMenu.MENU_MODE.QUEST_CONFIRM:
			case UIMainMenu.MENU_MODE.QUEST_CONFIRM_6:
			case UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5:
			case UIMainMenu.MENU_MODE.UNIT_DETAIL:
				// 前の画面の表示状態のままにする
				is_change = false;
				break;

			default:
				// 非表示
				break;
		}

		if ( is_change )
		{
			UIWorldMap.SetVisible(is_world);
			UIFieldMap.SetVisible(is_field);
		}

		#endregion

		// チュートリアル用矢印が非表示
		if ( (ClientData.IsTutorialCompleat () == false) && (m_TutoArrowObj != null) )
		{
			m_TutoArrowObj.SetActive(false);
		}


		// マルチプレイ中に、戻るによって、シーンを移行する場合は切断する
		bool IsDisconnect = false;
		// IsNotUnitDetailMode is true when the new mode is a unit detail mode. The two flags after
		// it are true when the new mode is the party list or QUEST_CONFIRM_6.
		bool IsNotUnitDetailMode = (m_MenuMode == UIMainMenu.MENU_MODE.UNIT_DETAIL || UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5 == m_MenuMode);
		bool IsNotPartyListMode = (UIMainMenu.MENU_MODE.UNIT_PARTY_LIST == m_MenuMode);
		bool IsNotQuestConfirm6Mode = (UIMainMenu.MENU_MODE.QUEST_CONFIRM_6 == m_MenuMode);

		// The multiplayer room is kept while moving among QUEST_CONFIRM_6, the party list and unit
		// detail. Leaving any of those three for another screen sets IsDisconnect. Coming from
		// other modes never sets it.
		if (m_BeforeMode == UIMainMenu.MENU_MODE.QUEST_CONFIRM_6)
		{
			IsDisconnect = (IsNotUnitDetailMode == false && IsNotPartyListMode == false);
		}
		else if (m_BeforeMode == UIMainMenu.MENU_MODE.UNIT_PARTY_LIST)
		{
			IsDisconnect = (IsNotQuestConfirm6Mode == false && IsNotUnitDetailMode == false);
		}
		else if(m_BeforeMode == UIMainMenu.MENU_MODE.UNIT_DETAIL || m_BeforeMode == UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5)
		{
			IsDisconnect = (IsNotQuestConfirm6Mode == false && IsNotPartyListMode == false);
		}

		// The disconnect is forced only while MatchingManager reports that the player is in a
		// room.
		if (IsDisconnect && NetworkLib.MatchingManager.inRoom)
		{
			//強制切断
			Singleton<MultiplayGameManager>.Instance.DisconnectForcibly();
		}

		// true means the mode changed and all controllers were told, not that their open
		// animations finished.
		return true;
	}

	/// <summary>
	/// SetActive is called only when the state actually differs.
	/// </summary>
	public void SetModeTitleActive( bool sw ){
		if( sw ){
			if( false == m_MenuTitle.gameObject.activeSelf ){
				m_MenuTitle.gameObject.SetActive( true );
			}
		}else{
			if( true == m_MenuTitle.gameObject.activeSelf ){
				m_MenuTitle.gameObject.SetActive( false );
			}
		}
	}

	//
	// method
	//
	
	// Use this for initialization
	protected override void Start()
	{
        // PCで複数操作させないため
        foreach (UICamera cam in this.m_Cameras)
        {
            // Multi-touch is turned off on every listed camera, so a second finger is not turned
            // into extra UI events.
            cam.allowMultiTouch = false;
        }
		// A master update flagged elsewhere becomes m_ForceBack. Update step 100 then runs the
		// master-only refresh in the 8000 steps.
		if( ClientData.mb_UpdateMaster ){
			m_ForceBack = true;
			ClientData.mb_UpdateMaster = false;
		}

		//不正な遷移を防ぐためにクリア
		if( UIMenuCtrl.m_CloseMenuCount != 0 ){
			// A count left over from the last scene would make CheckMenuChange and
			// IsMenuChangeEnable refuse every change, so it is reset here.
			UIMenuCtrl.m_CloseMenuCount = 0;
		}

        // The map objects are activated after the atlases load and stay active. ChangeMenu then
        // shows or hides the maps through UIWorldMap and UIFieldMap.SetVisible.
        LoadMapIconAtlas();
        if (this.m_WorldMap != null)
        {
            this.m_WorldMap.gameObject.SetActive(true);
        }
        if (this.m_FieldMap != null)
        {
            this.m_FieldMap.gameObject.SetActive(true);
        }

        if (this.m_ScreenCloud != null)
        {
            this.m_ScreenCloud.gameObject.SetActive(true);
        }
		
        if (this.m_GrayMask != null)
        {
            this.m_GrayMask.gameObject.SetActive(true);
            // The mask object is activated but its sprite is disabled, so ChangeMenu can turn it
            // on only by toggling enabled.
            this.m_GrayMask.enabled = false;
        }
		if( this.m_DotParts != null ){
			for( int ii = 0; ii<this.m_DotParts.Length; ii++ ){
				this.m_DotParts[ii].enabled = false;
			}
		}

		base.Start();
		
		// Navigation stays locked while the tutorial runs; the tutorial flow uses the bypasses in
		// the tab handlers.
		if( ClientData.IsTutorialCompleat() ){
			mb_ChangeEnable = true;
		}else{
			mb_ChangeEnable = false;
		}
	}

    /// <summary>
    /// Resets the UIMenuCtrl open and close counters shared by every menu. IsMenuChangeEnable and
    /// CheckMenuChange refuse changes while either is above zero.
    /// </summary>
    public static void InitializeStaticParam()
    {
        UIMenuCtrl.m_CloseMenuCount = 0;
        UIMenuCtrl.m_OpenMenuCount = 0;
    }

	// Update is called once per frame
	protected void Update()
	{
		// BaseUpdate comes from UIBase; when it returns false the step machine does not advance
		// this frame.
		if ( BaseUpdate() == false )
		{
			return;
		}

		// Startup steps 0 to 5 run once each, in order, then the machine idles in 100. Step 1 can
		// detour through 5000 to 5003, which rejoin at step 2.
		switch( m_Mode ){
		case 0:
			// 諸々のパラメータを共通データにコピー
			m_ComPlayerData = ClientData.m_ComPlayerData;

            // Setting BGM is loaded and played even when the BGM option is off. In that case
            // StopAllBGM runs first.
            SoundManager sndmgr = Singleton<SoundManager>.Instance;
            if (sndmgr != null)
            {
                if (!sndmgr.GetOptionBGM())
                {
                    sndmgr.StopAllBGM();
                }

                sndmgr.LoadBGM(SoundManager.BGMID.BGMIDSetting);
                sndmgr.PlayBGM(SoundManager.BGMID.BGMIDSetting, false);
            }

			// Controllers see m_Initialized as false until step 3 has set every menu to a closed,
			// settled state.
			UIMenuCtrl.m_Initialized = false;
			// Unused assets are freed before the downloads and icon preparation add more memory.
			Singleton< AssetBundleLoader >.Instance.UnloadAsset( 0 );
			Resources.UnloadUnusedAssets();
			m_Mode++;
			break;
		case 1:
			// 再開処理
			if( m_SaveRestore || ClientData.m_Battling )	// バトル中からの再開時は再ダウンロードNG
			{
				// Returning from a battle or a saved restore skips the download while
				// m_FirstDownload is already true. Otherwise it also needs ClientData.isDownload.
				// Without both, DownLoadScreen shows the wait screen and step 5000 runs.
				if( false == m_FirstDownload )
				{
					DownLoadScreen();
					m_Mode = 5000;
					break;
				}
			}else{
				// ダウンロードを行っていない場合は初期画面を表示
				if( false == ClientData.isDownload || false == m_FirstDownload )
				{
					DownLoadScreen();
					m_Mode = 5000;
					break;
				}
			}

			// Communication dialogs may appear immediately from here on.
			ComManager.m_DelayDialogLock = false;

			// 最初はエリア選択から
			ResidentManager.SetDialogCollider( false );
			// The first screen is set to SELECT_AREA without force. Step 3 then forces the real
			// starting screen once the controllers are ready.
			ChangeMenu( UIMainMenu.MENU_MODE.SELECT_AREA ,false );

			// Set here as well as in 5003, so returning to this scene later skips the initial
			// download check.
			m_FirstDownload = true;

			m_Mode++;

			break;
		case 2:
            Init();

			m_Mode++;
			break;

		case 3:
			// アイコン素材のバンドル解凍を行う
			if( ClientData.m_UnitMaster != null ){
				// ReadyIcons is called for every unit master entry before any list screen can show
				// unit icons.
				for( int i=0; i<ClientData.m_UnitMaster.Length; i++ ){
					ClientData.m_UnitMaster[i].ReadyIcons();
				}
			}
			// 各メニューのアニメーション状態を完了させておく。
			for( int i = 0; i < this.m_MenuCtrls.Length; i++ )
			{
				if( null == this.m_MenuCtrls[i] )
				{
					continue;
				}
				this.m_MenuCtrls[i].SetActive( false );
				this.m_MenuCtrls[i].openRequest = false;
				this.m_MenuCtrls[i].closeRequest = false;
			}
			// Menus are marked initialized only after every controller has its requests cleared.
			UIMenuCtrl.m_Initialized = true;

			Util.GcCollect();
			// Exactly one start screen is chosen: after a won battle the result screen opens;
			// after the final main-part clear the area menu opens with the cloud faded out;
			// otherwise the login screen opens.
			if( ClientData.m_BattleWin ){
				if( m_ForceBack ){
					// リザルトではマスタ取得処理は入っていないので、ここで強制バックを解除する。
					m_ForceBack = false;
				}
				// 勝利直後
				ChangeMenu( UIMainMenu.MENU_MODE.QUEST_RESULT, true );

			}
			else if( ClientData.m_LastQuestClear_V990 )	// v9.90.0 メインパート最終クリア
			{
				CloudFadeOut();

				AreaMenuSwitch();
				ClientData.m_LastQuestClear_V990 = false;
			}
			else
			{
				// チュートリアル完了済みでユニット所持数超過でない場合は、クラウドを入れておく
				bool flag1 = ClientData.IsTutorialCompleat();
				// The cloud fade-in runs only when the tutorial is complete, the unit limit is not
				// exceeded, and the event list is not the last-used list.
				bool flag2 = MMUnitOver.CheckUnitOver();
				
				if( ClientData.m_useLastEventList == false){
					if( flag1 && !flag2){
						UIScreenCloud.SetFadeIn();
					}
				}

				// Clears any tutorial step left from before, so the tab handlers' tutorial
				// bypasses are off when the login screen starts.
				curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.MAX;
				curTutoFlow_Exi = GlobalDefines.E_TUTO_EXI_500.MAX;

				// ログイン中表示＆ログインするよ
				ChangeMenu( UIMainMenu.MENU_MODE.LOGIN, true );
				
				MultiContributionManager.DestroyInstance();
				Singleton<ResidentManager>.Instance.gameMode = GlobalDefines.GameMode.SINGLE_PLAY;
			}

			m_Mode++;
			break;
		case 4:
			// The result screen is opened without the main menu fade-in.
			if( m_MenuMode != UIMainMenu.MENU_MODE.QUEST_RESULT ){
				Singleton<ResidentManager>.Instance.FadeIn (GlobalDefines.FadeTime_InMainMenu);
			}
			m_Mode++;
			break;
		case 5:
			// Waits for the fade to finish before entering the idle step.
			if (Singleton<ResidentManager>.Instance.isEffectEnd) {
				m_Mode = 100;
			}
			break;
		case 100:
			// Each idle frame recovers AP, refreshes the AP and ticket labels and advances the
			// help button's hide animation.
			ClientData.RecoverPlayerAP();
			MMHeaderController mmHeadCtrl = Singleton< MMHeaderController >.Instance;
			if( null != mmHeadCtrl ){
				mmHeadCtrl.UpdateAP();
				mmHeadCtrl.UpdateTicket();
			}

			UpdateHelpButton();
			
			// Escape acts as the back button only when the back button is visible, no dialog
			// collider is up, no talk window is running and no finger touches the screen.
			if( m_BackButton.activeSelf && 
				false == Singleton<ResidentManager>.Instance.m_DialogCollider.enabled )
			{
				// モデルウィンドウが無い時
				if ( ( null == Singleton<UITalkManager>.Instance || Singleton<UITalkManager>.Instance.IsEnd () ) )
				{
					//前と同じように扱う
					if ( Input.GetKeyDown ( KeyCode.Escape ) && 0 == Input.touchCount )
					{
						ClickMenuTitle_Back();
					}
				}
			}
			
			// On top-level screens, which have no back button, Escape asks whether to return to
			// the title. The step moves to 200 only if the dialog opened.
			if( CheckBackButton_ReturnTitleMenu() )
			{
				if( Input.GetKeyDown( KeyCode.Escape ) && IsMenuChangeEnable() )
				{
					// Returning right after opening skips the forced-back check for this frame; it
					// runs again after the dialog is handled.
					m_Dialog = Dialog.Open2B( "DLG_RETURN_TITLE", "BTN_HAI", "BTN_IIE" );
					if( null != m_Dialog )
					{
						m_Mode = 200;
						return;
					}
				}
			}


			// 強制バック
			if( m_ForceBack ){
				// The flag is cleared first so the refresh starts once. DownLoadScreen forces the
				// DOWNLOAD mode, and step 8000 waits for menus to finish closing.
				m_ForceBack = false;
				DownLoadScreen();
				m_Mode = 8000;
			}

			break;
		case 200:
			// OK closes the dialog and waits in 201; Cancel returns to the idle step. Other button
			// states keep polling.
			if( null != m_Dialog ){
				if( DlgButton.Ok == m_Dialog.button ){
					m_Mode = 201;
					m_Dialog.CloseRequest();
				}else if( DlgButton.Cancel == m_Dialog.button ){
					m_Mode = 100;
					m_Dialog = null;
				}
			}else{
				m_Mode = 100;
				m_Dialog = null;
			}

			break;
		case 201:
			// The fade-out starts only after the dialog is fully deactivated. Every menu is paused
			// so none reacts during the fade.
			if( Dialog.Mode.Deactive == m_Dialog.dmode ){
				// Close完了待ち
				m_Mode = 202;
				Singleton<ResidentManager>.Instance.FadeOut( 0.5f, Dialog.eLoadingType.NORMAL );
				foreach(var menu in m_MenuCtrls ){
					if( null == menu ){
						continue;
					}
					menu.m_Pause = true;
				}
			}
			break;
		case 202:
			if( Singleton<ResidentManager>.Instance.isEffectEnd )
			{
				m_Mode = 203;
				// Step 203 does nothing, so the machine stays idle until the scene changes.
				ApplicationRTD.SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.TITLE );
			}
			break;
		case 203:

			break;
			
		case 5000:
			// The saved data is reloaded first. Without a valid UUID the download cannot run, so
			// the title scene is loaded instead.
			SaveDataManager.Load();
			// The step does not advance after ChangeScene, so this step repeats until the scene
			// switches.
			if( SaveDataManager.m_UUID == SaveDataManager.UUID_NA )
			{
				ApplicationRTD.SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.TITLE );
				break;
			}
			ComManager.StartDownloadCoroutine();
			ComManager.COMQ[] req_list5000 =
			{
				  ComManager.COMQ.SESSION
				, ComManager.COMQ.MASTER
				, ComManager.COMQ.UNIT
				, ComManager.COMQ.FRIEND
				, ComManager.COMQ.PRESENT
				, ComManager.COMQ.SEND_FLAGS
				, ComManager.COMQ.SEND_FAVORITE
				, ComManager.COMQ.SEND_QUESTNEWFLAGS
			};
			// The full request list goes to the download coroutine. Step 5001 polls
			// m_CoroutineDownloadEnd each frame.
			StartCoroutine( Singleton< ComManager >.Instance.Coroutine_Download( req_list5000, false ) );
			m_Mode++;
			break;

		case 5001:
			if( Singleton< ComManager >.Instance.m_CoroutineDownloadEnd )
			{
				ComManager.EndDownloadCoroutine();
				Singleton< CommonDataAssetBundleManager >.Instance.SetRequestAfterGetMaster();
				m_Mode++;
			}
			else
			{
				// While downloading, the loading text shows progress as "Loading..." plus
				// current/maximum, for example 3/12.
				int curDlCnt = Singleton< ComManager >.Instance.getCurMDBLoadCount;
				int maxDlCnt = Singleton< ComManager >.Instance.getMaxMDBLoadCount;
				string str = "Loading...\n" + curDlCnt.ToString() + "/" + maxDlCnt.ToString();
				Singleton< ResidentManager >.Instance.SetLoadingMessage( str );
			}
			break;	
		case 5002:
			// After the master data arrives, the common bundles are set up, parties are built from
			// the unit list, and cutins for all parties are requested. Step 5003 waits for those
			// cutins.
			if( !Singleton< CommonDataAssetBundleManager >.Instance.IsLoading() )
			{
				Singleton< CommonDataAssetBundleManager >.Instance.SetupAfterGetMaster();
                ClientData.CreateUnitPartyFromUnitList(null);
				Singleton< CutinAssetBundleManager >.Instance.SetRequestByAllParty( CutinAssetBundleManager.UseType.PARTY );
				m_Mode++;
			}
			break;
		case 5003:
			if( !Singleton< CutinAssetBundleManager >.Instance.IsLoading() )
			{
				Singleton< ResidentManager >.Instance.CreatePartyCutinTexure();
				Singleton< CutinAssetBundleManager >.Instance.ReleaseUnusedPartyCutin();
				m_FirstDownload = true;
				ResidentManager.SetDialogCollider( false );
				DisplayPlayerInfo();
				// Jumps back to step 2, so initialization and the start screen choice run as on a
				// normal entry.
				m_Mode = 2;
			}
			break;

		// Master-only refresh, started from step 100 when m_ForceBack is set. It waits until no
		// menu is closing, resets the end flag, then starts the coroutine.
		case 8000:
			// 強制バックは「マスタだけ」
			if( 0 == UIMenuCtrl.m_CloseMenuCount ){
				ComManager.StartDownloadCoroutine();
				Singleton< ComManager >.Instance.m_CoroutineDownloadEnd = false;
				ComManager.COMQ[] req_list6000 =
				{
					  ComManager.COMQ.MASTER
				};
				StartCoroutine( Singleton< ComManager >.Instance.Coroutine_Download( req_list6000 ) );
				m_Mode++;
			}
			break;

		case 8001:
			if( Singleton< ComManager >.Instance.m_CoroutineDownloadEnd )
			{
				ComManager.EndDownloadCoroutine();
				Singleton< CommonDataAssetBundleManager >.Instance.SetRequestAfterGetMaster();
				m_Mode++;
			}
			else
			{
				int curDlCnt = Singleton< ComManager >.Instance.getCurMDBLoadCount;
				int maxDlCnt = Singleton< ComManager >.Instance.getMaxMDBLoadCount;
				string str = "Loading...\n" + curDlCnt.ToString() + "/" + maxDlCnt.ToString();
				Singleton< ResidentManager >.Instance.SetLoadingMessage( str );
			}
			break;	

		case 8002:
			if( !Singleton< CommonDataAssetBundleManager >.Instance.IsLoading() )
			{
				Singleton< ResidentManager >.Instance.CreatePartyCutinTexure();
				Singleton< CutinAssetBundleManager >.Instance.ReleaseUnusedPartyCutin();
				m_FirstDownload = true;
				ResidentManager.SetDialogCollider( false );
				DisplayPlayerInfo();

				// After the refresh the login screen opens without force. If menus are still busy
				// it fails and the current screen stays.
				ChangeMenu( UIMainMenu.MENU_MODE.LOGIN, false );
				
				DisplayPlayerInfo();
				m_Mode = 100;
			}
			break;

		// 9000 is an entry point that restarts the full download at 5000.
		case 9000:
			m_Mode = 5000;
			break;
		default:
			break;
		}


	}

	//
	// ヘッダーを表示
	//
	public void DisplayHeader()
	{
		// Header labels are found by GameObject name. A renamed label is silently left unchanged.
		UILabel[] labels = m_PanelHeader.GetComponentsInChildren<UILabel>();
		for( int i = 0; i < labels.Length; i++ )
		{
			if( labels[ i ].name == "Label_username" )
			{
				labels[ i ].text = ClientData.m_ComPlayerData.user_name;
			}
			else if ( labels[ i ].name == "Label_quartz" )
			{
				// The "{0,2}" format pads to at least two characters, so 5 shows as " 5".
				labels[ i ].text = string.Format("{0,2}", ClientData.m_ComPlayerData.total_paid_point);
			}
			else if ( labels[ i ].name == "Label_coin" )
			{
				labels[ i ].text = Util.GetCommnaFormatString(ClientData.m_ComPlayerData.game_money);
			}
		}

		// ランクはMultiNumberで表示する
		m_PlayerRank.SetNumber( ClientData.m_ComPlayerData.rank );

		// The leader icon is set only when no cutin manager exists or it is not loading, because
		// the face sprite comes from cutin data.
		bool loadAssetOK = Singleton<CutinAssetBundleManager>.Instance == null ||
		                   Singleton<CutinAssetBundleManager>.Instance.IsLoading() == false ;

		//リーダーユニットのアイコンを表示
		ClientData.SetupLeader();
		if( ClientData.m_PlayerLeaderUnit != null )
		{
			if( loadAssetOK )
			{
				string spriteName = null;
				UIAtlas atlas = null;
				// The atlas and sprite are cleared before the lookup. If the lookup returns
				// nothing, the icon stays empty instead of showing the old leader.
				m_LeaderIcon.atlas = null;
				m_LeaderIcon.spriteName = string.Empty;
				Singleton<ResidentManager>.Instance.GetCutinFaceSpriteInfo( ClientData.m_PlayerLeaderUnit.master.flag_no, out spriteName, out atlas );
				m_LeaderIcon.atlas =atlas;
				m_LeaderIcon.spriteName = spriteName;
				m_LeaderIcon.MakePixelPerfect();
			}
		}
		
		//スタミナ、apの数値更新
		MMHeaderController hctrl = Singleton<MMHeaderController>.Instance;
		if ( hctrl != null )
		{
			hctrl.UpdateAP();
			hctrl.UpdateTicket();
			hctrl.UpdateExp();
			hctrl.UpdateLoginBonus();
		}

		//スライダーのバー設定
		UISlider[] sliders = m_PanelHeader.GetComponentsInChildren< UISlider >();
		for( int i = 0; i < sliders.Length; i++ )
		{
			if( sliders[ i ].name.Equals("bar_Stamina") )
			{
				// The stamina bar is current AP over maximum AP, for example 30/60 gives 0.5. A
				// maximum of zero gives an empty bar instead of a division by zero.
				if( ClientData.m_ComPlayerData.max_action_point > 0 ){
					sliders[ i ].sliderValue = ( float )ClientData.m_ComPlayerData.action_point / ( float )ClientData.m_ComPlayerData.max_action_point;
				}else {
					sliders[i].sliderValue = 0f;
				}
			}
			else if( sliders[ i ].name.Equals("bar_EXP") )
			{
				// The EXP bar is set only if the rank master contains an entry for the next rank.
				// At the top rank no such entry exists and the bar keeps its previous value.
				MasterDataRTD.UserRankMaster[] userranks = ClientData.GetUserRankMaster();
				if( userranks != null )
				{
					int need_rank = ClientData.m_ComPlayerData.rank + 1;
					int current_rank = 0;
					float sv = 0f;
					for( int j = 0; j < userranks.Length; j++ )
					{
						if( userranks[ j ].rank == need_rank )
						{
							current_rank = userranks[ j ].rank;
							if( current_rank > 0 )
							{
								sv = ( float )ClientData.m_ComPlayerData.exp_cur / ( float )ClientData.m_ComPlayerData.exp_next;
							}
							sliders[ i ].sliderValue = sv;
							break;
						}
					}
				}
			}
		}
	}
	
	//
	// プレイヤー情報を表示
	//
	public void DisplayPlayerInfo()
	{
		// ユニットの新着
		if( null != this.m_NoticeUnit && null != this.m_UnitNum )
		{
			// The new-unit count is the size of the saved new-flag collection. It counts only when
			// the player owns at least one unit.
			int new_unit_num = 0;
			if( ClientData.m_PlayerUnits != null && ClientData.m_PlayerUnits.Count > 0	&& SaveDataManager.m_PlayerUnitNewFlag != null )
			{
				new_unit_num = SaveDataManager.m_PlayerUnitNewFlag.Count;
			}

			// This early assignment is overwritten below when the count is positive, and stays as
			// "0" text under a hidden badge otherwise.
			this.m_UnitNum.text = string.Empty + new_unit_num;
			
			if( 0 < new_unit_num )
			{
				if( new_unit_num < 100 )
				{
					this.m_UnitNum.text = string.Empty + new_unit_num;
				}
				else
				{
					//100以上の時は「+」表示
					this.m_UnitNum.text = "+";
				}
				this.m_NoticeUnit.enabled = true;
				this.m_UnitNum.enabled = true;
			}
			else
			{
				this.m_NoticeUnit.enabled = false;
				this.m_UnitNum.enabled = false;
			}
		}
		// friend_point100毎にガチャ1回分をバッジ表示
		if( null != this.m_NoticeGacha && null != this.m_GachaNum )
		{
			// One badge unit per 100 friend points: 250 points show 2, 9999 show 99, and 10000 or
			// more show "+". The same rule (1 to 99 as a number, 100 and above as "+", zero hides
			// the badge) applies to every badge in this method.
			int gacha_num = ClientData.m_ComPlayerData.friend_point / 100;
			if( 0 < gacha_num )
			{
				if( gacha_num < 100 )
				{
					this.m_GachaNum.text = string.Empty + gacha_num;
				}else{
					//100以上の時は「+」表示
					this.m_GachaNum.text = "+";
				}
				this.m_NoticeGacha.enabled = true;
				this.m_GachaNum.enabled = true;
			}
			else
			{
				this.m_GachaNum.text = "0";
				this.m_NoticeGacha.enabled = false;
				this.m_GachaNum.enabled = false;
			}
		}
		// ヘルパーに関するものをバッジ表示
		if( null != this.m_NoticeFriend && null != this.m_FriendNum )
		{
			// The friend badge counts the entries in ClientData.m_FriendsPost; the present badge
			// counts ClientData.m_Presents. A null list counts as zero.
			int friend_num = 0;
			if( ClientData.m_FriendsPost != null )
			{
				friend_num = ClientData.m_FriendsPost.Count;
			}
			if( 0 < friend_num )
			{
				if( friend_num < 100 )
				{
					this.m_FriendNum.text = string.Empty + friend_num;
				}else{
					//100以上の時は「+」表示
					this.m_FriendNum.text = "+";
				}
				this.m_NoticeFriend.enabled = true;
				this.m_FriendNum.enabled = true;
			}
			else
			{
				this.m_FriendNum.text = "0";
				this.m_NoticeFriend.enabled = false;
				this.m_FriendNum.enabled = false;
			}
		}
		// プレゼントに関するものをバッジ表示
		if( null != this.m_NoticePresent && null != this.m_PresentNum )
		{
			int present_num = 0;
			if ( ClientData.m_Presents != null ){
				present_num = ClientData.m_Presents.Count;
			}

			if( 0 < present_num ){
				if( present_num < 100 ){
					this.m_PresentNum.text = string.Empty + present_num;
				}else{
					this.m_PresentNum.text = "+";
				}
				this.m_NoticePresent.enabled = true;
				this.m_PresentNum.enabled = true;
			}else{
				this.m_PresentNum.text = "0";
				this.m_NoticePresent.enabled = false;
				this.m_PresentNum.enabled = false;
			}
		}
		
		// The header is refreshed after the badges, so one call updates all player information.
		DisplayHeader();
	}
	
	//
	//　ガチャ数表示
	//
	public void DisplayGachaCount()
	{
		// Updates only the gacha badge, using the same 100-point rule as DisplayPlayerInfo.
		if( null != this.m_NoticeGacha && null != this.m_GachaNum )
		{
			int gacha_num = ClientData.m_ComPlayerData.friend_point / 100;
			if( 0 < gacha_num )
			{
				if( gacha_num < 100 )
				{
					this.m_GachaNum.text = string.Empty + gacha_num;
				}else{
					//100以上の時は「+」表示
					this.m_GachaNum.text = "+";
				}
				this.m_NoticeGacha.enabled = true;
				this.m_GachaNum.enabled = true;
			}
			else
			{
				this.m_GachaNum.text = "0";
				this.m_NoticeGacha.enabled = false;
				this.m_GachaNum.enabled = false;
			}
		}
	}

	//表示していたユニット新着数を返す
	public int	GetDisplayNewUnit()
	{
		// Reverses the badge formatting: "+" reads back as 100, which is the smallest value shown
		// as "+".
		int result = 0;
		if( m_UnitNum.text.Equals( "+" ) )
		{
			result = 100;
		}
		else
		{
			result = int.Parse( m_UnitNum.text );
		}
		return result;
	}

	//ユニット新着数を指定して表示する
	public void	SetDisplayNewUnit( int num )
	{
		// Shows a given count with the same 1 to 99 or "+" rule as the new-unit badge in
		// DisplayPlayerInfo.
		if( null != this.m_NoticeUnit && null != this.m_UnitNum )
		{
			if( 0 < num )
			{
				if( num < 100 )
				{
					this.m_UnitNum.text = string.Empty + num;
				}else{
					//100以上の時は「+」表示
					this.m_UnitNum.text = "+";
				}
				this.m_NoticeUnit.enabled = true;
				this.m_UnitNum.enabled = true;
			}
			else
			{
				this.m_NoticeUnit.enabled = false;
				this.m_UnitNum.enabled = false;
			}
		}
	}

	/// <summary>
	/// Forces the DOWNLOAD mode, which also disables the tab bar, shows the waiting message and
	/// hides the help button without animation.
	/// </summary>
	public void DownLoadScreen()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.DOWNLOAD, true );
		m_UnderMessage.Message.text = GameText.Get( "MS_WAITFOR" );
		m_HelpKey = null;
		HelpEnableNoAnime( false );
	}
	
	/// <summary>
	/// Tab handlers run only when IsMenuChangeEnable allows it. The area tab opens the unit-over
	/// screen while the unit limit is exceeded, otherwise the map screen from GetWorldMapMode.
	/// </summary>
	public void ClickTabbar_Area()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}
		if( MMUnitOver.CheckUnitOver() )
		{
			ChangeMenu( UIMainMenu.MENU_MODE.UNIT_OVER, false );
		}
		else
		{
			ChangeMenu( GetWorldMapMode(), false );
		}
	}
	
	/// <summary>
	/// During the tutorial UNIT_EVO step the normal enable check is bypassed, and the unit menu can
	/// be opened only once.
	/// </summary>
	public void ClickTabbar_Unit()
	{
		// チュートリアル条件外クリック不能機能
		if( IsMenuChangeEnable() || (m_TutoNewFlow == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO) )
		{
			// チュートリアルの合成の時は一度のみ操作可能
			if( m_TutoNewFlow == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO )
			{
				if( m_TutoUnitEvoMenuFlag == false )
				{
					bool ret = ChangeMenu( UIMainMenu.MENU_MODE.UNIT_MENU, false );
					if( ret == true )
					{
						// メニュー遷移可能なら一度のみのフラグを立てる
						m_TutoUnitEvoMenuFlag = true;
					}
				}
			}
			else
			{
				ChangeMenu( UIMainMenu.MENU_MODE.UNIT_MENU, false );
			}
		}
	}
	
	public void ClickTabbar_Shop()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}
		ChangeMenu( UIMainMenu.MENU_MODE.SHOP_MENU, false );
	}
	
	/// <summary>
	/// The gacha tab also bypasses the enable check during the tutorial RARE_GACHA step. Like the
	/// area tab, it opens the unit-over screen instead when the unit limit is exceeded.
	/// </summary>
	public void ClickTabbar_Gacha()
	{
		// チュートリアルの時のガチャ押下仕様
		if( IsMenuChangeEnable() || (m_TutoNewFlow == GlobalDefines.E_TUTO_NEW_500.RARE_GACHA) )
		{
			if( MMUnitOver.CheckUnitOver() )
			{
				ChangeMenu( UIMainMenu.MENU_MODE.UNIT_OVER, false );
			}
			else
			{
				ChangeMenu( UIMainMenu.MENU_MODE.GACHA_MENU, false );
			}
		}
	}

	public void ClickTabbar_Friend()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}
		ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_MENU, false );
	}

	public void ClickTabbar_Etc()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}
		ChangeMenu( UIMainMenu.MENU_MODE.ETC_MENU, false );
	}
	
	//
	// 前の画面に戻る
	//
	public bool ClickMenuTitle_Back()
	{
		if( false == IsMenuChangeEnable() )
		{
			return false;
		}
		
		// IsMenuChangeEnable has already rejected open or close animations, so this branch does
		// not run after passing that check.
		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount ){
			ResetButton();
		}
		
		MMUnitPartyBase.Instance.SetTouchActivity( false );

		PlaySE_OK();
		// With local back disabled, the click sets isLocalBack and returns false instead of
		// changing the screen.
		if( m_LocalBackDisable == true ){
			isLocalBack = true;
			ResetButton();
			return false;
		}
		
		MenuBack();

		return true;
	}
	
	//
	// ヘルプボタンの表示状態
	//
	private bool m_HelpButtonEnable = true;
	/// <summary>
	/// Does nothing when the help button is disabled or no help key is set. Otherwise the text for
	/// m_HelpKey opens in a story dialog.
	/// </summary>
	public void ClickMenuTitle_Help()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}
		
		if ( false == GetHelpEnable() )
		{
			return;
		}
		
		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount ){
			ResetButton();
		}
		
		// A null or empty key only resets the button, with no sound or dialog.
		if( null == m_HelpKey || 0 >= m_HelpKey.Length ){
			ResetButton();
			return;
		}
			
		PlaySE_OK();
		
		string message = null;
		if( GameText.GetText( m_HelpKey, out message ) )
		{
			Dialog.OpenStory( message, "BTN_OK" );
		}
	}

	//
	//　戻るときの挙動
	//
	public void MenuBack()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}

		// Going back to helper selection with no helpers would show an empty list, so the target
		// becomes quest selection in the shared m_BackMode.
		if( MainMenu.m_BackMode == UIMainMenu.MENU_MODE.SELECT_HELPER ){
			if( ClientData.m_Helpers == null || ClientData.m_Helpers.Length == 0 ){
				MainMenu.m_BackMode = UIMainMenu.MENU_MODE.SELECT_QUEST;
			}
		}
		// Forced, so it skips the same-mode check and the click sound of a normal change.
		ChangeMenu( m_BackMode, true );
	}

	public void ClickQuartz()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SHOP_QUARTZ, false );
	}
	
	public void ClickStamina()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SHOP_AP, false );
	}

	public void ClickSlotPlus()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SHOP_SLOT_PLUS, false );
	}
	
	public void ClickFriendPlus()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SHOP_FRIEND_PLUS, false );
	}
	
	//
	// アクセサリースロット拡張
	//
	public void ClickAccessorySlotPlus()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SHOP_ACCESSORY_SLOT_PLUS, false );
	}
	
	public void ClickFriendSearch()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_SEARCH, false );
	}
	
	//
	// 割り込みで遷移する必要のある時に使う（ログイン->エリア等）
	//
	public void LoginMenu(){
		// These wrappers use force false. They do nothing if the target is already shown or menus
		// are still animating.
		ChangeMenu( UIMainMenu.MENU_MODE.LOGIN, false );
	}
	public void UnitOverMenu(){
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_OVER, false );
	}
	/// <summary>
	/// Opens the unit-over screen or the map start screen, as chosen by GetAreaMenuMode.
	/// </summary>
	public void AreaMenuSwitch(){
		UIMainMenu.MENU_MODE nextMenu = GetAreaMenuMode ();
		ChangeMenu( nextMenu, false );
	}

	//
	// メニュー解釈
	//
	public UIMainMenu.MENU_MODE GetAreaMenuMode(){
		// The unit-over screen comes before the map, so a player over the limit must handle units
		// first.
		if( MMUnitOver.CheckUnitOver() )
		{
			return UIMainMenu.MENU_MODE.UNIT_OVER;
		}
		else
		{
			return GetWorldMapMode();
		}
	}

	public void AreaMenu()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SELECT_AREA, false );
	}

	public void EventAreaMenu()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SELECT_AREA_EVENT, false );
	}

	public void QuestMenu()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SELECT_QUEST, false );
	}

	public void QuestResult()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.QUEST_RESULT, false );
	}

	//
	// ヘルパー選択へ
	//
	public void SelectHelper()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.SELECT_HELPER, false );
	}
	
	//
	// クエスト確認へ
	//
	public void Helper2Confirm()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.QUEST_CONFIRM, false );
	}
	
	public void UnitParty()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_PARTY, false );
	}
	
	public void UnitUnion()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_UNION_BASE, false );
	}
	
	public void UnitView()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_VIEW, false );
	}
	
	public void UnitEvo()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_EVO_BASE, false );
	}
	
	public void UnitSpComp()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_SPCOMP_BASE, false );
	}
	
	public void UnitSell()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_SELL, false );
	}
	
	public void UnitDetail()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_DETAIL, false );
	}
	
	public void UnitAccessory()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_ACCESSORY_MENU, false );
	}
	
	/// <summary>
	/// Setting m_MenuMode first makes the forced change record GACHA_MENU in m_BeforeMode and
	/// m_BackMode, so back from the unit detail returns to the gacha menu.
	/// </summary>
	public void UnitDetail_Gacha()
	{
		m_MenuMode = UIMainMenu.MENU_MODE.GACHA_MENU;
		ChangeMenu( UIMainMenu.MENU_MODE.UNIT_DETAIL, true );
	}

	public void ClickNormalGacha()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.GACHA_NORMAL, false );
	}
	
	public void ClickRareGacha()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.GACHA_RARE, false );
	}

	public void EtcMenu()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.ETC_MENU, false );
	}

	//指定のシーンへ
	public void ChangeScreen( UIMainMenu.MENU_MODE mode )
	{
		ChangeMenu( mode, false );
	}
	
	//
	//　ヘルパーメニューからのリクエスト
	//
	public void FriendSearch()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_SEARCH, false );
	}

	public void HelperRequest()
	{
		ChangeMenu( UIMainMenu.MENU_MODE.FRIEND_REQUEST, false );
		// Hides both helper dialogs after the change; this requires m_HelperDialog to hold at
		// least two entries.
		m_HelperDialog[ 0 ].SetActive( false );
		m_HelperDialog[ 1 ].SetActive( false );
	}
	
	//
	//　ユニットの並び替え系
	//
	public void ClickUnitSort()
	{
		if( false == IsMenuChangeEnable() )
		{
			return;
		}

		// The sort dialog opens only when it is fully closed. While it is open, the back button
		// and tabs are disabled.
		if( m_DialogSortType.dmode == Dialog.Mode.Deactive )
		{
			// SE再生
			Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
			// ダイアログ画面を表示
			m_DialogSortType.Open();
			BackEnable( false );
			this.SetTabActive( false );
		}
	}

	public void UpdateBtnSort()
	{
		// The label's text key is "MML_SORT" followed by the numeric sort kind, for example kind 2
		// gives "MML_SORT2".
		string resource = "MML_SORT" + ( int )ClientData.m_UnitSortKind;
		m_UnitSortLabel.text = GameText.Get ( resource );
	}
	public void SetActiveSort( bool sw )
	{
		// Applies the active state to the sort button and all of its children.
		m_UnitSort.gameObject.SetActiveRecursively ( sw );
	}
	
	public void ClickUnitIcon( GameObject go )
	{
		UnitPanel up = go.GetComponent< UnitPanel >();
		if( null != up &&
			up.touchEnable )
		{
		}
	}
	
	public override void LongPressed( GameObject go )
	{
		UnitPanel up = go.GetComponent< UnitPanel >();
		if( null != up )
		{
		}
	}

	//
	//　タイトル操作系
	//
	public static void SetMenuTitleKey( string key, float scaleMax = 1f )
	{
		// Looks up the text for key, then applies it as in SetMenuTitle.
		SetMenuTitle( GameText.Get ( key ), scaleMax );
	}

	public static void SetMenuTitle( string title, float scaleMax = 1f )
	{
		if( null == Instance )
		{
			return;
		}

		Instance.SetModeTitleActive( true );
		
		//タイトルラベル情報
		Instance.m_TitleLabel.text = title;
		
		//矢印の拡大調整の用意
		float relative = (float)Instance.m_TitleLabel.relativeSize.x;
		// The label's relative width is clamped to between 3 and 10. For example, width 12 becomes
		// 10.
		relative = Mathf.Min( Mathf.Max(3.0f, relative), 10.0f );
		float scale = Instance.m_TitleLabel.gameObject.transform.localScale.x;
		
		//矢印の拡大調整
		float baseScale_right = 170.0f;
		Vector3 localScale = Instance.m_MenuTitleArrowScale.localScale;
		// The arrow's X scale grows with label scale times clamped width. With scale 20 and width
		// 10 it becomes 170 + 200 = 370, and the label below moves to 80 + 200 = 280.
		localScale.x = baseScale_right + (scale * relative);
		Instance.m_MenuTitleArrowScale.localScale = localScale;
		
		//テキストの移動調整
		float baseScale_left = 80.0f;
		Vector3 localPos = Instance.m_MenuTitleLabelTrans.localPosition;
		localPos.x = baseScale_left + (scale * relative);
		Instance.m_MenuTitleLabelTrans.localPosition = localPos;

	}
	
	//
	// 戻るボタンの表示・非表示切り替え
	//
	public static void BackEnable( bool sw )
	{
		if( null == Instance )
		{
			return;
		}

		// The back button and all its children become active or inactive together. Step 100 and
		// CheckBackButton_ReturnTitleMenu read its activeSelf.
		Instance.m_BackButton.SetActiveRecursively( sw );
	}
	
	//
	// ヘルプアイコンを表示するかどうか？
	//
	public static void HelpEnable( bool sw )
	{
		if( null == Instance )
		{
			return;
		}
		
		if( null != Instance.m_HelpButton )
		{
			// Acts only when the requested state differs from m_HelpButtonEnable, so repeated
			// calls do not restart the animation.
			if( Instance.m_HelpButtonEnable != sw )
			{
				Instance.m_HelpButtonEnable = sw;
				if( true == sw )
				{
					Instance.m_HelpButton.GetComponent<Animation>().Stop();
					Instance.m_HelpButton.SetActiveRecursively( sw );
					Instance.m_HelpButtonCollider.enabled = sw;
					Instance.m_HelpButton.transform.localPosition = Instance.m_HelpButtonDefPos;
					Instance.m_HelpButton.GetComponent<Animation>().Play("HelpButton_in");
				}
				else
				{
					// Hiding only plays the out animation. UpdateHelpButton deactivates the button
					// and collider on a later idle frame once the animation stops.
					Instance.m_HelpButton.GetComponent<Animation>().Stop();
					Instance.m_HelpButton.GetComponent<Animation>().Play("HelpButton_out");
				}
			}
		}
	}

	//
	// ヘルプアイコンを表示するかどうか？（アニメーションなし）
	//
	public static void HelpEnableNoAnime( bool sw )
	{
		if( null == Instance )
		{
			return;
		}
		
		if( null != Instance.m_HelpButton )
		{
			if( Instance.m_HelpButtonEnable != sw )
			{
				Instance.m_HelpButtonEnable = sw;
				// Unlike HelpEnable, the button and collider change at once. Any running animation
				// is stopped, and the position is not reset.
				Instance.m_HelpButton.GetComponent<Animation>().Stop();
				Instance.m_HelpButton.SetActiveRecursively( sw );
				Instance.m_HelpButtonCollider.enabled = sw;
			}
		}
	}

	public static bool GetHelpEnable()
	{
		if( null == Instance )
		{
			return false;
		}

		// Reports the requested state, which turns false as soon as the out animation starts, even
		// while the button is still visible.
		return ( null != Instance.m_HelpButton && Instance.m_HelpButtonEnable );
	}
	
	//
	// ヘルプのキーを切り替え
	//
	public static void SetHelpKey( string key )
	{
		if( null == Instance )
		{
			return;
		}
		Instance._setHelpKey( key );
	}
	
	private void _setHelpKey( string key )
	{
		m_HelpKey = key;
	}
	
	//
	// ヘルプアイコン位置補正
	//
	public static void SetHelpMoveY( float moveY )
	{
		if( null == Instance )
		{
			return;
		}
		// The offset is applied from the saved default position, and only when the button is
		// active and moveY is not zero. Passing 0 does not restore the default.
		if( Instance.m_HelpButton.activeSelf && 0 != moveY )
		{
			Vector3 pos = Instance.m_HelpButtonDefPos;
			pos.y += moveY;
			Instance.m_HelpButton.transform.localPosition = pos;
		}
	}

	//
	// ヘルプアイコンの基本更新
	//
	private void UpdateHelpButton()
	{
		// Finishes HelpEnable(false): once the out animation has stopped, the button and collider
		// are deactivated.
		if( false == m_HelpButtonEnable )
		{
			if( m_HelpButton.activeSelf && false == m_HelpButton.GetComponent< Animation >().isPlaying )
			{
				// 非アクティブ化
				m_HelpButton.SetActiveRecursively( false );
				Instance.m_HelpButtonCollider.enabled = false;
			}
		}
	}
	
	//
	// 下部メッセージキーを切り替え
	//
	public static void SetUnderMessageKey( string key )
	{
		if( null == Instance )
		{
			return;
		}
		Instance._setUnderMessageKey( key );
	}
	
	private void _setUnderMessageKey( string key )
	{
		// InitScroll runs after each text change, so the scroll restarts for the new message.
		m_UnderMessage.Message.text = GameText.Get ( key );
		m_UnderMessage.InitScroll();
	}
	
	//
	// 下部メッセージを切り替え
	//
	public static void SetUnderMessage( string message )
	{
		if( null == Instance )
		{
			return;
		}
		Instance._setUnderMessage( message );
	}
	
	private void _setUnderMessage( string message )
	{
		m_UnderMessage.Message.text = message;
		m_UnderMessage.InitScroll();
	}

	//
	// メニューの開閉中は切り替え禁止を決める。
	//
	private bool CheckMenuChange(){
		// A change is refused while any menu is opening or closing.
		if( 0 < UIMenuCtrl.m_CloseMenuCount || 0 < UIMenuCtrl.m_OpenMenuCount ){
			return false;
		}
		return true;
	}

	//
	//　シーン遷移の割り込みイベント等
	//

	//
	// ログインリセット対応。
	//
	public bool UpdateLoginReset(){
		// Uses the unit-over screen or the map start screen as the screen to open after login.
		UIMainMenu.MENU_MODE nextmode = GetAreaMenuMode();
		return UpdateLoginReset (nextmode);
	}
	public bool UpdateLoginReset( UIMainMenu.MENU_MODE nextmode ){
		// Returns true only when it forced the LOGIN screen: a login is needed and the login
		// timestamp flag is false. An open login bonus dialog is asked to close first.
		if( ClientData.IsNeedLogin() == false )
		{
			return false;
		}
		// 状態チェック
		if( ClientData.TimeStampLogin == true )
		{
			return false;
		}
		
		UILoginBonusDialog loginBonus = Singleton<ResidentManager>.Instance.m_UILoginBonusDialog;
		if( null != loginBonus && loginBonus.IsOpen() )
		{
			loginBonus.ReqestClose();
		}

		// MMLogin receives both values before the forced change, so they are set when the login
		// screen opens.
		MMLogin.mb_MasterDL = true;		// ログイン実行時は無条件でマスタチェックの機会を与える。
		MMLogin.m_NextMode = nextmode;
		ChangeMenu( UIMainMenu.MENU_MODE.LOGIN, true );
		return true;
	}

	//
	// クエスト一覧のリセット
	//
	public bool UpdateQuestListReset(){
		// Resets only when the active-quest check ran and the active quest list changed. The
		// player is then told, map icons are refreshed, and the map start screen is forced.
		bool bolRet = UtilQuest.QuestActiveCheckUpdate();
		if( false == bolRet)
		{
			return false;
		}
		if( false == UtilQuest.m_QuestActiveListChanged)
		{
			return false;
		}
		
		Dialog.Open1B( "MMA_RESET_MENU", "BTN_OK" );
		RequestWorldFieldMapUpdate ();
		ChangeMenu(GetWorldMapMode(), true);
		return true;
	}

	//
	//　現在表示されているシーンチェック
	//
	public bool	Check_CurScene( UIMainMenu.MENU_MODE mode )
	{
		// iphone5モード時は変更する
		if( SystemUtility.is_iPhone5_Display() && mode == UIMainMenu.MENU_MODE.UNIT_DETAIL )
		{
			mode = UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5;
		}
		
		// Compares with the unit detail request already mapped to the iPhone 5 variant, as
		// ChangeMenu stores it.
		return ( m_MenuMode == mode );
	}
	
	//
	//　一つ前に表示されていたシーンチェック
	//
	public bool	Check_PreScene( UIMainMenu.MENU_MODE mode )
	{
		// iphone5モード時は変更する
		if( SystemUtility.is_iPhone5_Display() && mode == UIMainMenu.MENU_MODE.UNIT_DETAIL )
		{
			mode = UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5;
		}
		
		// Checks against m_BeforeMode, the screen shown before the last ChangeMenu, with the same
		// unit detail mapping.
		return ( m_BeforeMode == mode );
	}

	//
	//　戻るボタンでタイトルに戻れるシーンであるかどうかを判定する
	//
	private bool CheckBackButton_ReturnTitleMenu()
	{
		//戻る/やめるボタンがある時はスルー
		if( true == m_BackButton.activeSelf )
		{
			return false;
		}

		//モデルウィンドウがある時はスルー
		if( Singleton<ResidentManager>.Instance.m_DialogCollider.enabled )
		{
			return false;
		}

		//タッチしている時はスルー
		if( 0 < Input.touchCount )
		{
			return false;
		}

		// タイトルに戻れるメニュー
		switch( m_MenuMode )
		{
		// Escape returns to the title only when the back button is hidden, no dialog collider is
		// up, nothing touches the screen, and the screen is one of these top-level modes or the
		// ETC menu.
		case UIMainMenu.MENU_MODE.SELECT_AREA:				case UIMainMenu.MENU_MODE.SELECT_AREA_EVENT:
		case UIMainMenu.MENU_MODE.UNIT_MENU:				case UIMainMenu.MENU_MODE.GACHA_MENU:
		case UIMainMenu.MENU_MODE.FRIEND_MENU:				case UIMainMenu.MENU_MODE.SELECT_AREA_SPECIAL:
		case UIMainMenu.MENU_MODE.WORLD_MAP:
		case UIMainMenu.MENU_MODE.SHOP_MENU:
			return true;
		default:
			break;
		}

		//エトセトラメニューの時の条件除外
		if( null == m_EtcMenu )
		{
			// Looks for the MMEtcMenu once and keeps it; later calls reuse the stored reference.
			for( int cnt =0; cnt < m_MenuCtrls.Length ; cnt++){
				
				if( null == m_MenuCtrls[ cnt ] )
				{
					continue;
				}
				
				m_EtcMenu = m_MenuCtrls[ cnt ].GetComponent< MMEtcMenu >();
				if( null != m_EtcMenu )
				{
					break;
				}
			}
		}

		// On the ETC menu the result is true exactly when IsReturnTitle returns false.
		if( UIMainMenu.MENU_MODE.ETC_MENU == m_MenuMode )
		{
			if( ! m_EtcMenu.IsReturnTitle() )
			{
				return true;
			}
			return false;
		}

		return false;
	}

	/// <summary>
	/// True when there is no instance, no return-title dialog, or the dialog is in the Stay or
	/// Deactive state.
	/// </summary>
	public static bool IsMenuChange()
	{
		if( null == Instance )
		{
			return true;
		}
		if( null == Instance.m_Dialog )
		{
			return true;
		}
		return ( Dialog.Mode.Stay		== Instance.m_Dialog.dmode ||
		         Dialog.Mode.Deactive	== Instance.m_Dialog.dmode );
	}

	/// <summary>
	/// The array length follows MapAtlasData's icon count, so indexes match the map data. An atlas
	/// that fails to load leaves a null slot at its index.
	/// </summary>
	private void LoadMapIconAtlas()
	{
		int length = MapAtlasData.GetIconAtlasNum();
		m_MapIconAtlas = new UIAtlas[ length ];
		for( int i = 0; i < length; i++ )
		{
			UIAtlas atlas = Resources.Load( "Map/" + MapAtlasData.GetIconAtlasName( i ), typeof( UIAtlas ) ) as UIAtlas;
			if( null != atlas )
			{
				m_MapIconAtlas[ i ] = atlas;
			}
		}
	}
	
	/// <summary>
	/// Clears each slot and then the array. The atlases are not unloaded explicitly here.
	/// </summary>
	private void DeleteMapIconAtlas()
	{
		if( null != m_MapIconAtlas )
		{
			for( int i = 0; i < m_MapIconAtlas.Length; i++ )
			{
				m_MapIconAtlas[ i ] = null;
			}
			m_MapIconAtlas = null;
		}
	}

	/// <summary>
	/// マップでの開始シーンを返す
	/// </summary>
	public UIMainMenu.MENU_MODE	GetWorldMapMode()
	{
		// The event list takes priority over the map choice. Otherwise
		// ClientData.m_useLastMapWorld picks the world map when true and the field map when false.
		UIMainMenu.MENU_MODE mode = UIMainMenu.MENU_MODE.WORLD_MAP;
		if( ClientData.m_useLastEventList )
		{
			mode = UIMainMenu.MENU_MODE.SELECT_AREA_EVENT;
		}else{
			mode = (false == ClientData.m_useLastMapWorld) ? UIMainMenu.MENU_MODE.FIELD_MAP : UIMainMenu.MENU_MODE.WORLD_MAP;
		}
		return mode;
	}

	/// <summary>
	/// シーン遷移毎にSEを使うかどうか
	/// </summary>
	private bool EnableChangeMenuSE(UIMainMenu.MENU_MODE mode)
	{
		// Finds the first controller whose m_MyMode matches the mode being left and uses its
		// EnableChangeMenuSE setting. If none matches, the click sound plays.
		bool enableSE = true;
		int count = ( null != m_MenuCtrls ) ? m_MenuCtrls.Length : 0;
		for ( int i = 0; i < count; i++ )
		{
			if ( null == m_MenuCtrls[i] ) continue;

			if ( mode == m_MenuCtrls[i].m_MyMode )
			{
				enableSE = m_MenuCtrls[i].EnableChangeMenuSE;
				break;
			}
		}

		return enableSE;
	}
	/// <summary>
	/// クラウドフェードアウト
	/// </summary>
	public void CloudFadeOut()
	{
		// Fades out only when the cloud finished fading in. In any other state the call does
		// nothing.
		if( null == m_ScreenCloud )
		{
			return;
		}
		
		// Update step 3 uses this after the final main-part clear, so the cloud from an earlier
		// fade-in does not stay on screen.
		if( UIScreenCloud.GetFadeState() == UIScreenCloud.eState.FADE_IN_END )
		{
			UIScreenCloud.PlayFadeOut();
		}
	}

	/// <summary>
	/// 「ワールドマップ」「フィールドマップ」の状態を更新
	/// </summary>
	public static void RequestWorldFieldMapUpdate()
	{
		// Safe to call before the instance exists; the count is zero and the loop does nothing.
		UIMenuCtrl[] _Ctrls	= ( null != Instance ) ? Instance.m_MenuCtrls : null;
		int		count		= ( null != _Ctrls ) ? _Ctrls.Length : 0;
		int updateCount = 0;
		for ( int i = 0; i < count; i++ )
		{
			UIMenuCtrl	menu = _Ctrls[ i ];
			if ( null == menu ) continue;

			if ( UIMainMenu.MENU_MODE.WORLD_MAP == menu.m_MyMode )
			{
				MMWorldMap worldMap = menu as MMWorldMap;
				if ( null != worldMap )
				{
					worldMap.RequestIconUpdate();
					updateCount++;
				}
			}

			if ( UIMainMenu.MENU_MODE.FIELD_MAP == menu.m_MyMode )
			{
				MMFieldMap fieldMap = menu as MMFieldMap;
				if ( null != fieldMap )
				{
					fieldMap.RequestIconUpdate();
					updateCount++;
				}
			}

			// Stops after two icon updates, normally one world map and one field map, so later
			// controllers are not searched.
			if ( 2 <= updateCount ) break;
		}
	}
}
