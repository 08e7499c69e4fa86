/*
 * Drives the field map menu as a per-frame state machine held in m_Mode, which starts at
 * INITIALIZE. Update resolves the field, opens the map and picks intro effects from how the menu
 * was entered. It then waits for animations and any pending talk, and finally sits in WAIT_INPUT.
 * The touch callbacks passed to UIFieldMap and UIUtil act only in WAIT_INPUT. Each one moves
 * m_Mode to a transition, dialog-wait or server-request state, and Update carries that state
 * through until it returns to WAIT_INPUT or closes the menu at END.
 */
using UnityEngine;

public class MMFieldMap : UIMenuCtrl {

	#region Member Variables

	// 基本部分
	// 初期化待ち
	const int INITIALIZE = 0;
	// メニュー開く
	const int OPEN_MAP = 1;
	// アニメ終了待ち
	const int WAIT_ANIMATION = 2;
	// 入力待ち
	const int WAIT_INPUT = 3;
	// クリア報酬のTALK完了待ち
	const int WAIT_QUESTCLEARTALK = 4;
	// チュートリアルダイアログのOK待ち
	const int WAIT_TUTORIALDIALOG = 5;
	// 世界地図へ
	const int TO_WORLDMAP = 6;
	// イベントリストへ
	const int TO_EVENTLIST = 7;

	// マルチ事前チェック
	const int CHECK_MULTI_MAINTENANCE = 8;
	// マルチ事前チェック待ち
	const int CHECK_MULTI_MAINTENANCE2 = 9;
	// マルチ紹介へ
	const int TO_MULTIINTRO = 10;
	// マルチ紹介へ_戦後
	const int TO_MULTIINTRO2 = 11;
	// マルチ紹介へ_事前チェック失敗
	const int TO_MULTIINTRO_FAILED = 12;
	// クエストリストへ
	const int TO_QUESTLIST = 13;
	// １個前のメニューへ
	const int TO_MENU = 14;
	// 次のエリアへ
	const int TO_NEXTFIELD = 15;
	/// <summary>
	/// Waits for the locked-area dialog opened by OnAreaIcon to close.
	/// </summary>
	const int OPEN_LOCK_DIALOG = 16;
	// マップイベントアイコンダイアログ開く
	const int OPEN_MAPEVENT_DIALOG = 17;
	// 配置クエスト報酬
	const int CALL_GET_REWARD = 18;
	// 配置クエスト報酬待ち
	const int WAIT_GET_REWARD = 19;
	// プレゼント受取
	const int CALL_GET_PRESENTS = 20;
	// プレゼント受取待ち
	const int UPDATE_PRESETNS = 21;
	// マスターリロード待ち
	const int REDOWNLOAD_MDB = 22;
	/// <summary>
	/// Waits for the road-closed dialog opened by OnAreaIcon to close.
	/// </summary>
	const int OPEN_ROAD_CLOSE_DIALOG = 23;

	/// <summary>
	/// No case in Update handles this value, so once the menu is closed the switch does nothing on
	/// later frames.
	/// </summary>
	const int END = 99;

	// 曇りの画像
	[SerializeField]
	private UIScreenCloud m_ScreenCloud;

	/// <summary>
	/// Set when a move icon switches fields; in OPEN_MAP it makes the icon-in and cloud fade-out
	/// play instead of effects chosen by the previous menu, and is then cleared.
	/// </summary>
	private bool m_IsChangeField;
	/// <summary>
	/// The event master and icon touched in OnMapEventIcon, kept so OPEN_MAPEVENT_DIALOG can act on
	/// them once the dialog closes.
	/// </summary>
	private MasterDataRTD.MapEventMaster m_OnMapEventMaster;
	private UIMapEventIcon m_OnMapEventIcon;
	/// <summary>
	/// Set by RequestIconUpdate and passed to UIFieldMap.Setup on the next OPEN_MAP, then cleared
	/// so the forced refresh happens once.
	/// </summary>
	private bool m_ForceUpdate;
	/// <summary>
	/// One dialog slot shared by the tutorial, lock, road-closed and multi-failure wait states;
	/// each state clears it once the dialog reports Deactive or is null.
	/// </summary>
	private Dialog m_Dialog;
	private UIMapEventDialog m_MapEventDialog;
	/// <summary>
	/// The request state to re-enter after a master data redownload, so the failed reward or
	/// present call is retried.
	/// </summary>
	private int m_ReturnModeAfterRedownloadMDB;

	/// <summary>
	/// モニターポップアウト時のトーク
	/// </summary>
	static private uint m_TalkIdOnOpen = 0;

	#endregion

	#region UIMenuCtrl override methods
	// ------------------------------------------------------------------
	// option characteristic for each menu
	// ------------------------------------------------------------------

	public override void Reset()
	{
		// Sets the fixed menu options (own mode, back target and text keys) and hides the tutorial
		// arrow left over from an earlier menu.
		base.Reset();

		// オプション設定をこちらで設定
		m_MyMode = UIMainMenu.MENU_MODE.FIELD_MAP;
		m_BackMode = UIMainMenu.MENU_MODE.WORLD_MAP;
		m_TitleKey = "MT_FIELD_MAP";
		m_UnderMessageKey = "MS_FIELD_MAP";
		m_HelpKey = "MH_FIELD_MAP";

		if (MainMenu.Instance.m_TutoArrowObj != null) {
			MainMenu.Instance.m_TutoArrowObj.SetActive(false);
		}

		// メニュー遷移の際の効果音制御
		this.m_EnableChangeMenuSE = false;
	}

	// -----------------------------------------------------------------
	// 独自のResetそのですわ
	// -----------------------------------------------------------------
	private void	LocalReset() {

		// When no field is selected, falls back to the first active field; if the list is null or
		// empty, the ID stays 0 and the lookup below may return null, which skips the title and
		// talk setup.
		if(ClientData.m_QuestFieldID == 0 && UtilQuest.m_ActiveFieldList != null){
			if(0 < UtilQuest.m_ActiveFieldList.Count){
				ClientData.m_QuestFieldID = UtilQuest.m_ActiveFieldList[0].master.id;
			}
		}
		
		UtilQuest.FieldMasterParam fieldMaster = UtilQuest.GetFieldMasterParam(ClientData.m_QuestFieldID);
		if (fieldMaster != null) {
			this.m_ForceTitle = fieldMaster.master.name;

			// 呼び出すタイミングが決まったら処理を設定
			uint talkId = ClientData.GetTalkDialogHeaderMasterID(
				UITalk.eTalkCondition.FIELD_MAP,
				ClientData.m_QuestFieldID
			);
			// Queues the field's open talk; SetTalkIdOnOpen stores it only if a talk header exists
			// for that ID.
			SetTalkIdOnOpen(talkId);
			// Keeps the world ID consistent with the field's parent world. The last world map is
			// saved only when that parent actually changes.
			if (fieldMaster.master.parent_world_id != ClientData.m_QuestWorldID) {
				ClientData.m_QuestWorldID = fieldMaster.master.parent_world_id;
				
				// 最終フィールドマップを保存
				SaveDataManager.SaveLastWorldMap(true);
			}
		}

		// Hooks the event and multiplayer special icons to this menu's handlers, which ignore
		// touches outside WAIT_INPUT.
		UIUtil.SetFunctionUISpecialIcon(OnEventFieldIcon, OnMultiFieldIcon);
		UIUtil.SetCollisionUISpecialIcon(true);
		ClientData.m_useLastEventList = false;

		return;
	}
	
	private void Update() {

		// Nothing in the state machine runs on frames where the base update reports false.
		if (!BaseUpdate()) {
			return;
		}
		
		switch (this.m_Mode) {
		case INITIALIZE:
			LocalReset();
			this.m_Mode = OPEN_MAP;
			break;

		case OPEN_MAP:
			// Opening is postponed while any other menu is still closing.
			if( 0 != UIMenuCtrl.m_CloseMenuCount ){
				break;
			}
			
			this.Open();
			
			UIFieldMap.Setup(ClientData.m_QuestFieldID, OnAreaIcon, OnMapEventIcon, this.m_ForceUpdate);
			this.m_ForceUpdate = false;
				
			UIWorldMap.SetVisible(false);
			UIFieldMap.SetVisible(true);

			// 演出関連
			bool playZoomInWorldToFieldFlag = false;
			// The effect flags are chosen from how the map was entered. For example, coming from
			// WORLD_MAP zooms in from the world, plays the icon-in and fades the clouds out.
			// Returning from quest selection zooms out from the area icon and fades icon alpha in.
			bool playZoomOutAreaToFieldFlag = false;
			bool playIconInFlag = false;
			bool playCloudOutFlag = false;
			bool playIconAlaphInFlag = false;
			
			if (m_IsChangeField) {
				playIconInFlag = true;
				playCloudOutFlag = true;
				
				this.m_IsChangeField = false;
				
			} else {
				switch (MainMenu.Instance.m_BeforeMode) {
				case UIMainMenu.MENU_MODE.WORLD_MAP:
					playZoomInWorldToFieldFlag = true;
					playIconInFlag = true;
					playCloudOutFlag = true;
					break;
					
				case UIMainMenu.MENU_MODE.SELECT_AREA_EVENT:
					playIconAlaphInFlag = true;
					break;
					
				case UIMainMenu.MENU_MODE.SELECT_QUEST:
				case UIMainMenu.MENU_MODE.SELECT_HELPER:
				case UIMainMenu.MENU_MODE.QUEST_CONFIRM:
				case UIMainMenu.MENU_MODE.QUEST_CONFIRM_6:
					playZoomOutAreaToFieldFlag = true;
					playIconAlaphInFlag = true;
					playCloudOutFlag = true;
					
					// Map event quests have no area icon to zoom out from, so only the alpha and
					// cloud effects remain.
					if (ClientData.m_QuestGroupType == ClientData.eQuestGroup.MAPEVENT_MASTER) {
						playZoomOutAreaToFieldFlag = false;
					}
					break;
					
				default:
					playIconInFlag = true;
					// In the default case, the clouds are faded out only if they are currently
					// fully faded in.
					if (UIScreenCloud.GetFadeState() == UIScreenCloud.eState.FADE_IN_END) {
						playCloudOutFlag = true;
					}
					break;
				}
			}
			
			//---------------------------------------
			if (playZoomInWorldToFieldFlag) {
				UIFieldMap.PlayZoomIn(UIFieldMap.eZoomIn.WORLD_TO_FIELD, Vector3.zero);
				
			} else if (playZoomOutAreaToFieldFlag) {
				Vector3 areaPos = Vector3.zero;
				MasterDataRTD.QuestAreaMaster questArea = ClientData.GetQuestAreaMaster(ClientData.m_QuestAreaID);
				if (questArea != null) {
					// The area icon position from master data is converted to field map space so
					// the zoom-out centers on that icon; if the area is missing, it zooms from the
					// origin.
					areaPos = new Vector3( (float)questArea.icon_pos_x, (float)questArea.icon_pos_y , 0);
					UIFieldMap.ConvertFieldMapPos(ref areaPos);
				}
				
				UIFieldMap.PlayZoomOut(UIFieldMap.eZoomOut.AREA_TO_FIELD, areaPos);
			}else{
				UIFieldMap.ResetZoom();
			}
			
			if (playIconInFlag) {
				UIFieldMap.PlayIconIn();
			}
			
			if (playCloudOutFlag) {
				UIScreenCloud.PlayFadeOut();
			}
			
			if (playIconAlaphInFlag) {
				UIFieldMap.PlayIconAlpha(true);
			} else {
				// Without the alpha animation, icon alpha is set directly so icons are not left
				// hidden from a prior fade-out.
				UIFieldMap.SetIconAlpha(true);
			}
			
			// フィールドマップのチュートリアル
			if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST) {
				// During the final quest tutorial step, special icon collision is disabled and
				// tabs, back and menu changes are locked. The unlock happens in WAIT_ANIMATION.
				if (MainMenu.Instance.m_FirstAreaIconTrans != null) {
					UIUtil.SetCollisionUISpecialIcon(false);
				}
			}
			//---------------------------------------
			
			// フィールドマップのチュートリアル
			if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST) {
				if (MainMenu.Instance.m_FirstAreaIconTrans != null) {
					MainMenu.Instance.SetTabActive(false);
					MainMenu.BackEnable(false);
					MainMenu.Instance.mb_ChangeEnable = false;
				}
			}
			
			UIUtil.SetVisibleUISpecialIcon(true);
			
			this.m_Mode = WAIT_ANIMATION;
			break;
			
		case WAIT_ANIMATION:
			// Input is only accepted after both the field map animation and the cloud fade have
			// finished.
			if (!UIFieldMap.IsPlaying() && UIScreenCloud.IsFadeEnd()) {
				this.m_Mode = WAIT_INPUT;

				menuActive = true;
				
				// フィールドマップのチュートリアル
				if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST){
					if (MainMenu.Instance.m_FirstAreaIconTrans != null) {
						// Shows the tutorial guide and arrow at half scale, and marks the tutorial
						// complete in memory and in the keychain. It also restores the controls
						// locked in OPEN_MAP.
						m_Dialog = Dialog.OpenGuid("TUTO_QUEST_INST_06", "BTN_OK", true);
						MainMenu.Instance.m_TutoArrowObj.SetUp( TutoArrowMenu.E_TYPE.TUTO_MAP_FIELD, MainMenu.Instance.m_FirstAreaIconTrans );
						Vector3 scale = MainMenu.Instance.m_TutoArrowObj.transform.localScale;
						scale.x *= 0.5f;
						scale.y *= 0.5f;
						MainMenu.Instance.m_TutoArrowObj.transform.localScale = scale;
						
						MainMenu.curTutoFlow_New = GlobalDefines.E_TUTO_NEW_500.COMPLEAT;
						SaveDataManager.m_Tutorial = GlobalDefines.PREFS_TUTO_COMP;
						LocalStorage.SetKeyChainItem(GlobalDefines.TUTO_KEY , SaveDataManager.m_Tutorial.ToString(), GlobalDefines.APP_NAME);
						UIUtil.SetCollisionUISpecialIcon(true);
						MainMenu.Instance.SetTabActive(true);
						MainMenu.BackEnable(true);
						MainMenu.Instance.mb_ChangeEnable = true;
						this.m_Mode = WAIT_TUTORIALDIALOG;
					}
				}
				
				// A quest clear talk takes priority over the field open talk; whichever is used is
				// reset to 0 so it does not replay. If Play succeeds, the mode becomes
				// WAIT_QUESTCLEARTALK, replacing WAIT_TUTORIALDIALOG if that was just set.
				uint talkId = 0;
				if (0 < ClientData.m_QuestClearTalkID) {
					talkId = ClientData.m_QuestClearTalkID;
					ClientData.m_QuestClearTalkID = 0; // 再トーク抑止のためクリア
					
				} else if (0 < m_TalkIdOnOpen) {
					talkId = m_TalkIdOnOpen;
					m_TalkIdOnOpen = 0; // 再トーク抑止のためクリア
				}
				
				if (0 < talkId) {
					UITalkManager uiTalkManager = UITalkManager.Instance;
					if (uiTalkManager != null && uiTalkManager.Play(talkId)) {
						this.m_Mode = WAIT_QUESTCLEARTALK;
					}
				}
			}
			break;
			
		case WAIT_INPUT: // 入力待ち
			// When the requested menu is the world map, the clouds fade in and the map zooms out,
			// and TO_WORLDMAP waits for both to end; any other target closes immediately through
			// TO_MENU.
			if (this.closeRequest) {
				// ショップ、サポートへチェンジ
				this.m_Mode = TO_MENU;
				
				if (MainMenu.Instance.m_MenuMode == UIMainMenu.MENU_MODE.WORLD_MAP) {
					UIScreenCloud.PlayFadeIn();
					UIFieldMap.PlayZoomOut(UIFieldMap.eZoomOut.FIELD_TO_WORLD, Vector3.zero);
					UIUtil.SetDisableUISpecialIcon();
					this.m_Mode = TO_WORLDMAP;
				} else {
					UIBase.PlaySE_SELECT();
				}

			} else if (MainMenu.Instance.UpdateLoginReset()) {
				UIUtil.SetDisableUISpecialIcon();
				this.Close(true);
				this.m_Mode = END;

			} else if (MainMenu.Instance.UpdateQuestListReset()) {
				UIUtil.SetDisableUISpecialIcon();
				this.m_Mode = INITIALIZE;
			}
			
			break;
		
		case WAIT_QUESTCLEARTALK:
			UITalkManager talk = UITalkManager.Instance;
			// A missing talk manager counts as finished so the menu cannot stall here.
			if(null == talk || talk.IsEnd()){
				this.ResetButton();
				this.m_Mode = WAIT_INPUT;
			}
			break;
		
		case WAIT_TUTORIALDIALOG:
			if(m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive){
				m_Dialog = null;
				this.m_Mode = WAIT_INPUT;
			}
			break;
			
		case TO_WORLDMAP:
			if( false == UIFieldMap.IsPlaying() ) {
				if(UIScreenCloud.IsFadeEnd()){
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.WORLD_MAP, false);
					UIFieldMap.SetVisible(false);
					this.Close(true);
					this.m_Mode = END;
				}
			}
			break;
		
		case TO_EVENTLIST:
			MainMenu.m_NowQuestCategory	= MainMenu.QuestCategory.Category_Event;
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_AREA_EVENT, false);
			UIUtil.SetDisableUISpecialIcon();
			this.Close(true);
			this.m_Mode = END;
			break;
				
		case CHECK_MULTI_MAINTENANCE:
			if( ComManager.IsEnd() == true ) {
				// The maintenance check starts only once no other communication is running;
				// CHECK_MULTI_MAINTENANCE2 then reads its result.
				StartCoroutine(Singleton<ComManager>.Instance.CheckMultiplayMaintenance());
				m_Mode = CHECK_MULTI_MAINTENANCE2;
			}
			break;
		case CHECK_MULTI_MAINTENANCE2:
			if( ComManager.IsEnd() == true ) {
				// A maintenance result shows an error and returns to input through
				// TO_MULTIINTRO_FAILED; any other result proceeds to the multiplayer intro.
				if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.MULTI_MAINTENANCE ){
					// メインテナンス中表示
					m_Dialog = Dialog.Open1B("MMM_ERROR_MAINTENANCE", "BTN_OK", true);
					m_Mode = TO_MULTIINTRO_FAILED;
				}
				else{
					m_Mode = TO_MULTIINTRO;
				}
			}
			break;
		
		case TO_MULTIINTRO:
			UIScreenCloud.PlayFadeIn();
			m_Mode = TO_MULTIINTRO2;
			break;
		
		case TO_MULTIINTRO2:
			if(UIScreenCloud.IsFadeEnd()){
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.MULTI_INTRO, false);		
				UIUtil.SetDisableUISpecialIcon();
				UIFieldMap.SetVisible(false);
				this.Close(true);
				this.m_Mode = END;
			}
			break;
		
		case TO_MULTIINTRO_FAILED:
			// Restores the input that OnMultiFieldIcon disabled before the check.
			if(null == m_Dialog || m_Dialog.dmode == Dialog.Mode.Deactive){
				m_Dialog = null;
				menuActive = true;
				MainMenu.BackEnable(true);
				m_Mode = WAIT_INPUT;
			}
			break;
			
		case TO_QUESTLIST:
			MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_QUEST, false);
			UIUtil.SetDisableUISpecialIcon();
			this.Close(true);
			this.m_Mode = END;
			break;
				
		case TO_MENU:
			UIFieldMap.SetVisible(false);
			UIUtil.SetDisableUISpecialIcon();
			this.Close(true);
			this.m_Mode = END;
			break;
		
		case TO_NEXTFIELD:
			// Waits for the cloud fade-in started by the move icon. It then re-initializes so
			// LocalReset loads the new m_QuestFieldID, and OPEN_MAP plays the field-change
			// effects.
			if( true == UIScreenCloud.IsFadeEnd() ){
				m_Mode = INITIALIZE;
			}
			break;
			
		case OPEN_LOCK_DIALOG:
			if(m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive){
				m_Dialog = null;
				this.m_Mode = WAIT_INPUT;
			}
			break;
		
		case OPEN_ROAD_CLOSE_DIALOG:
			if(m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive){
				m_Dialog = null;
				this.m_Mode = WAIT_INPUT;
			}
			break;
				
		case OPEN_MAPEVENT_DIALOG:
			// A null dialog is treated as closed, which covers the case where opening it failed in
			// OnMapEventIcon.
			if(m_MapEventDialog == null || m_MapEventDialog.GetState() == UIMapEventDialog.eState.Deactive){
				int nextState = WAIT_INPUT;

				// Type 1 is a quest event: button 1 goes to the event quest list, any other answer
				// redisplays the icon. Every other type goes on to claim the reward and hides its
				// icon.
				if( m_OnMapEventMaster.event_type == 1 ){
					// クエスト
					if( m_MapEventDialog != null && m_MapEventDialog.GetButton() == 1 ) {
						nextState = TO_QUESTLIST;
						MainMenu.m_NowQuestCategory	= MainMenu.QuestCategory.Category_Event;
						UIFieldMap.PlayIconAlpha(false);
					} else {
						nextState = WAIT_INPUT;
						if(null != m_OnMapEventIcon){
							m_OnMapEventIcon.Redisplay();
							m_OnMapEventIcon = null;
						}
					}
				}else{
					// 配置クエスト
					nextState = CALL_GET_REWARD;
					ClientData.m_RequestMapEventID = m_OnMapEventMaster.id;
					if(null != m_OnMapEventIcon){
						m_OnMapEventIcon.gameObject.SetActive(false);
						m_OnMapEventIcon = null;
					}
				}

				menuActive = true;
				m_MapEventDialog = null;
				this.m_Mode = nextState;
			}
			break;
		
		case CALL_GET_REWARD:
			StartCoroutine(Singleton<ComManager>.Instance.GetMapEventReward());
			m_Mode = WAIT_GET_REWARD;
			break;
		case WAIT_GET_REWARD:
			// Loops here each frame until the reward request ends.
			if( !ComManager.IsEnd() )			// 排他用（取得できていなければ、ループ）
			{
				break;
			}
			
			// RESTART triggers a master data redownload, after which REDOWNLOAD_MDB returns to
			// CALL_GET_REWARD to retry; otherwise presents are fetched next.
			if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART) {
				MMCommons.StartRedownloadMasterDB(this);
				m_ReturnModeAfterRedownloadMDB = CALL_GET_REWARD;
				m_Mode = REDOWNLOAD_MDB;
			}else{
				m_Mode = CALL_GET_PRESENTS;
			}
			break;
		case CALL_GET_PRESENTS:
			StartCoroutine(Singleton<ComManager>.Instance.GetPresents());
			m_Mode = UPDATE_PRESETNS;
			break;
		case UPDATE_PRESETNS:
			if (ComManager.IsEnd()) {
				// Same retry path as the reward call, returning to CALL_GET_PRESENTS; on success
				// the player info is refreshed before input resumes.
				if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.RESTART) {
					MMCommons.StartRedownloadMasterDB(this);
					m_ReturnModeAfterRedownloadMDB = CALL_GET_PRESENTS;
					m_Mode = REDOWNLOAD_MDB;
				}else{
					MainMenu.Instance.DisplayPlayerInfo();
					this.m_Mode = WAIT_INPUT;
				}
			}
			break;
		case REDOWNLOAD_MDB:
			if (!MMCommons.IsRunningPostProcess_GetMasterHashCheck()) {
				m_Mode = m_ReturnModeAfterRedownloadMDB;
			}
			break;
		}
	}

	/// <summary>
	/// パターンアイコン名を取得
	/// </summary>
	/// <param name="iconName"></param>
	/// <returns></returns>
	private string GetPatternIcon(string iconName)
	{
		// Maps an icon name to a pattern icon by substring match, checked in order with the
		// document icon as the default. For example, "Boss_Dragon" gives "Icon_Dragon",
		// "ScrollDragon" gives "Icon_Document" and "Gem" gives "Icon_Document".
		string[] nameTable = {
			"Icon_Document",
			"Icon_Dragon",
			"Icon_Treasure",
		};

		string returnName = nameTable[0];
		if( 0 <= iconName.IndexOf("Scroll") ) {
			returnName = nameTable[0];
		}
		else if( 0 <= iconName.IndexOf("Dragon") ) {
			returnName = nameTable[ 1 ];
		}
		else if( 0 <= iconName.IndexOf("Treasure") ) {
			returnName = nameTable[ 2 ];
		}
		return returnName;
	}
	#endregion

	#region Method
	public bool OnAreaIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		// Area icon touches count only while waiting for input; in any other mode the touch is
		// refused with false.
		if (this.m_Mode != WAIT_INPUT) {
			return false;
		}
		
		// An area touch fades icons, zooms into the touched icon and moves on to the normal quest
		// list for that area.
		if (type == WorldMap.eIconEventType.TOUCH_AREAICON) {
			Vector3 touchPos = touchObject.transform.localPosition;
            touchPos.z = 0;
			UIFieldMap.PlayIconAlpha(false);
			UIFieldMap.PlayZoomIn(UIFieldMap.eZoomIn.FIELD_TO_AREA, touchPos);
			
			ClientData.SetQuestAreaID(id);
			this.m_Mode = TO_QUESTLIST;
			
			MainMenu.m_NowQuestCategory	= MainMenu.QuestCategory.Category_Normal;
		}
		else if (type == WorldMap.eIconEventType.TOUCH_LOCKICON) {
			MasterDataRTD.QuestAreaMaster master = ClientData.GetQuestAreaMaster(id);
			if(master != null){
				m_Dialog = Dialog.Open1B_Direct(master.lock_dialog_msg, "BTN_OK", true);
				m_Mode = OPEN_LOCK_DIALOG;
			}
		}
		else if (type == WorldMap.eIconEventType.TOUCH_MOVEICON) {
			// A move touch switches m_QuestFieldID right away and disables input; TO_NEXTFIELD
			// waits for the fade before reloading.
			UIScreenCloud.PlayFadeIn();
			ClientData.m_QuestFieldID = id;
			
			m_IsChangeField = true;
			
			MainMenu.BackEnable(false);
			menuActive = false;
			m_Mode = TO_NEXTFIELD;
		}
		else if (type == WorldMap.eIconEventType.TOUCH_ROAD_CLOSE) {
			MasterDataRTD.QuestAreaMaster master = ClientData.GetQuestAreaMaster(id);
			if(master != null){
				m_Dialog = Dialog.Open1B_Direct(master.lock_dialog_msg, "BTN_OK", true);
				m_Mode = OPEN_ROAD_CLOSE_DIALOG;
			}
		}
		
		UIBase.PlaySE_SELECT();
		
		return true;
	}

	/// <summary>
	/// Any event field touch in WAIT_INPUT fades the icons and heads to the event list, regardless
	/// of type or id.
	/// </summary>
	public bool OnEventFieldIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		if (this.m_Mode != WAIT_INPUT) {
			return false;
		}
		
		UIFieldMap.PlayIconAlpha(false);
		
		this.m_Mode = TO_EVENTLIST;
		UIBase.PlaySE_SELECT();
		return true;
	}

	public bool OnMultiFieldIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		if (this.m_Mode != WAIT_INPUT) {
			return false;
		}
		// If the field no longer exists, an error dialog returns to input through
		// TO_MULTIINTRO_FAILED; otherwise input is disabled and the maintenance check starts.
		UtilQuest.FieldMasterParam param = UtilQuest.GetFieldMasterParam(id);
		if( param == null ) {
			//クエストがもういない
			m_Dialog = Dialog.Open1B("MMM_ERROR_QUEST_CLOSE", "BTN_OK", true);
			m_Mode = TO_MULTIINTRO_FAILED;
			return true;
		}
		ClientData.m_QuestMultiFieldID = id;
		
		menuActive = false;
		MainMenu.BackEnable(false);
		
		UIBase.PlaySE_SELECT();
		m_Mode = CHECK_MULTI_MAINTENANCE;
		return true;
	}
	
	public bool OnMapEventIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id) {
		if (this.m_Mode != WAIT_INPUT) {
			return false;
		}
		MasterDataRTD.MapEventMaster master = ClientData.GetMapEventMaster(id);
		// An unknown event id is refused, and the mode stays WAIT_INPUT.
		if( master == null )
			return false;

		if( master.event_type == 1 ){
			int remain = 0;
			// Remaining count is the maximum minus the times already played; for example,
			// max_count 5 and count 2 shows 3.
			remain = master.max_count - ClientData.GetMapEventCount( master.id );

			UIMapEventDialog.DialogParam param;
			param.colorNo = master.icon_type;
			param.banner = master.dialog_banner;
			param.text1	= master.dialog_text;
			param.text2 = GameText.Get( "ME_QUEST_ORDER" );
			param.text3	= string.Format( GameText.Get( "ME_QUEST_COUNT" ), remain );
			param.labelOK = GameText.Get( "BTN_HAI" );
			param.labelCancel = GameText.Get( "BTN_IIE" );
			param.patternIcon = GetPatternIcon( master.icon );
			m_MapEventDialog = UIMapEventDialog.Open_QuestType( param );

		}else{
			UIMapEventDialog.DialogParam param;
			param.colorNo = master.icon_type;
			param.banner = master.dialog_banner;
			param.text1 = master.dialog_text;
			param.text2 = string.Empty;
			param.text3 = GameText.Get( "MMQ_CHALLENGE_INFO" );
			param.labelOK = GameText.Get( "BTN_OK" );
			param.labelCancel = string.Empty;
			param.patternIcon = GetPatternIcon( master.icon );
			
			m_MapEventDialog = UIMapEventDialog.Open_RewardType( param );
		}
		ClientData.SetMapEventID( id );
		m_Mode = OPEN_MAPEVENT_DIALOG;
		menuActive = false;
		// If no dialog opened, input is re-enabled, and OPEN_MAPEVENT_DIALOG proceeds on the next
		// frame because it treats a null dialog as closed.
		if( null == m_MapEventDialog ){
			menuActive = true;
		}

		m_OnMapEventIcon = touchObject.GetComponent<UIMapEventIcon>();
		m_OnMapEventMaster = master;
		
		UIBase.PlaySE_SELECT();
		
		return true;
	}

	/// <summary>
	/// アイコンの強制更新を要求
	/// </summary>
	public void RequestIconUpdate() {
		m_ForceUpdate = true;
	}
	
	/// <summary>
	/// Static, so a talk queued here persists across instances until WAIT_ANIMATION uses it. An ID
	/// without a talk header clears the queue instead of storing it.
	/// </summary>
	public static void	SetTalkIdOnOpen( uint talkId ) {
		
		// トーク用マスタ情報
		MasterDataRTD.TalkDialogHeaderMaster talkdialogHeaderMaster = ClientData.GetTalkDialogHeaderMaster(talkId);
		if( null == talkdialogHeaderMaster ) {
            m_TalkIdOnOpen = 0;
        }
		else{
			m_TalkIdOnOpen = talkId;
		}
    }

	#endregion
}
