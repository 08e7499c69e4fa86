/*
 * Runs the first-launch tutorial as a state machine that Update advances once per frame, with
 * m_Mode naming the current step. Most steps share m_Dialog: a step opens its dialog while
 * m_Dialog is null, then polls its button or its Deactive state on later frames before changing
 * mode. Some steps instead wait for a fade to end (isEffectEnd), for ComManager.IsEnd to report a
 * finished request, or for animations to stop. The character index that SelectChara stores in
 * m_SelectIndex is used later by the party panels, the saved preference, the quest choice, the
 * sign-up request and the helper unit. SetUpTutorialData fills the static helper data that mode 7
 * turns into the battle party.
 */
using UnityEngine;

/// <summary>
/// Tutorial flow driven by m_Mode in Update: 0 loads icons (10000/10001), 1 welcome, 2 character
/// select, 3 party review, 50-53 name input, 4 sign-up, 7-10 quest setup and launch; 70-71/80 and
/// 90-92 are the old-user branch; 100-101 and 200-201 run when the scene is re-entered after the
/// quest and after the draw, 201 goes to the main menu; 300 reads the save and lets TitleMenu decide
/// which of them runs, 301-302 sign a saved player in first.
/// </summary>
public class Installer : UIBase {
	/// <summary>
	/// Used for the welcome message in mode 1 and for the end messages in modes 100 and 200;
	/// m_FirstMsgChara is shown only during the welcome.
	/// </summary>
	[SerializeField] Dialog m_FirstMsgDialog;
	[SerializeField] Renderer m_FirstMsgChara;
	/// <summary>
	/// The dialog the current mode waits on; null means the mode still has to open one, and several
	/// modes compare it with a serialized dialog to tell which phase they are in.
	/// </summary>
	Dialog m_Dialog = null;
	/// <summary>
	/// Kept apart from m_Dialog so that mode 500 can watch the invalid-name dialog while m_Dialog
	/// still holds the confirmation dialog.
	/// </summary>
	Dialog m_NgDialog = null;

	// キャラクター選択用
	int m_SelectIndex = 0;
	[SerializeField] GameObject m_SelectRoot;
	[SerializeField] UIPanel m_SelectButton;
	[SerializeField] Dialog m_SelectDialog;
	/// <summary>
	/// m_Characters, m_CharacterBtnScale, m_DefaultCharaTrans and m_SelectChara are all indexed by
	/// the same character index that m_SelectIndex holds.
	/// </summary>
	[SerializeField] TweenColor[] m_Characters;		// キャラクター用ボタン
	[SerializeField] GameObject[] m_SelectChara;	
	// パーティ見るよ
	[SerializeField] Dialog m_PartyDialog;
	[SerializeField] Renderer m_PartySelectNavi; // パーティ決定navi
	[SerializeField] UnitPanel[] m_UnitPanels;
	/// <summary>
	/// Static so the static SetUpTutorialData can fill them; they outlive any one Installer
	/// instance.
	/// </summary>
	static MasterDataRTD.UnitData	m_FriendUnitData = null;
	static CommunicationRTD.HelperData m_HelperUnitData = null;

	/// <summary>
	/// Rebuilt in Start from the characters' starting positions, so inspector values are replaced;
	/// modes 1 and 3 put the characters back here before replaying their "in" animation.
	/// </summary>
	[SerializeField] Vector3[] m_UnitDefaultPosition;
	
	[SerializeField] UIButtonScale[] m_CharacterBtnScale;
	[SerializeField] Transform[] m_DefaultCharaTrans;
	/// <summary>
	/// Both scale arrays are rebuilt in Awake from m_DefaultCharaTrans, replacing inspector values.
	/// </summary>
	[SerializeField] Vector3[] m_DefaultCharaScales;
	[SerializeField] Vector3[] m_SelectedCharaScales;
	
	// 背景アニメ用
	[SerializeField] Transform m_BgTrans;
	[SerializeField] Transform m_LogoTrans;
	
	// 名前入力用
	[SerializeField] Dialog m_NameInputMsg;
	[SerializeField] GameObject m_NameInputRoot;
	[SerializeField] Dialog m_NameInputDialog;
	[SerializeField] UILabel m_NameInputField;
	[SerializeField] UILabel m_NameInstLabel;
	[SerializeField] Transform m_NameInputBgTrans;
	
	/// <summary>
	/// The GlobalDefines.MainUnitNumber entry for the chosen character, sent to the server in modes
	/// 53 and 70.
	/// </summary>
	int select_unit_id = 0;
	/// <summary>
	/// Set in mode 3 (new-user path) or mode 70, and read by mode 7 to set up the quest.
	/// </summary>
	int m_quest_id = 0; 

	//============================================================
	/// <summary>
	/// キャラクター選択表示と画面サイズに応じた配置の初期化
	/// </summary>
	void Awake()
	{
		// キャラクターボタンの選択状態表示をなしで初期化
		if ( m_SelectChara != null )
		{
			// Touch colliders stay off until mode 2 has opened the selection dialog.
			for ( int i = 0; i < m_SelectChara.Length; i++ )
			{
				m_SelectChara[i].GetComponent<Collider>().enabled = false;
				m_SelectChara[i].GetComponent<Animation>().Stop();
			}
		}
		
		// Selected scale is the default scale with x and y multiplied by the button's pressed
		// scale, e.g. default (1,1,1) and pressed (1.1,1.1,1) give (1.1,1.1,1); z is left as it
		// is.
		m_SelectedCharaScales = new Vector3[m_CharacterBtnScale.Length];
		m_DefaultCharaScales = new Vector3[m_CharacterBtnScale.Length];
		for (int i = 0; i < m_CharacterBtnScale.Length; i++)
		{
			m_SelectedCharaScales[i] = m_DefaultCharaTrans[i].localScale;
			m_SelectedCharaScales[i].x *= m_CharacterBtnScale[i].pressed.x;
			m_SelectedCharaScales[i].y *= m_CharacterBtnScale[i].pressed.y;
			m_DefaultCharaScales[i] = m_DefaultCharaTrans[i].localScale;
		}

		// On the taller display the background's y scale becomes 1136, the logo moves up 88 and
		// the name-input background moves down 88.
		if ( SystemUtility.is_iPhone5_Display() ) {
			// 背景拡大アップ
			Vector3 scale = m_BgTrans.localScale;
			scale.y = 1136f;
			m_BgTrans.localScale = scale;
			
			Vector3 pos = m_LogoTrans.localPosition;
			pos.y += 88f;
			m_LogoTrans.localPosition = pos;
			
			pos = m_NameInputBgTrans.localPosition;
			pos.y -= 88f;
			m_NameInputBgTrans.localPosition = pos;
		}
	}

	//============================================================
	/// <summary>
	///  開始時の処理 
	/// </summary>
	protected override void Start() {
		base.Start();
		
		// Taken in Start, before any character animation has moved them.
		m_UnitDefaultPosition = new Vector3[m_SelectChara.Length];
		for ( int i = 0; i < m_UnitDefaultPosition.Length; i++ )
		{
			m_UnitDefaultPosition[i] = m_SelectChara[i].transform.localPosition;
		}
		
		// ResidentManagerのインスタンスを生成
		if( Singleton<ResidentManager>.Instance == null ) {
			Singleton<ApplicationRTD.SceneManager>.Instance.LoadResident();
		}
	}

//============================================================
	/// <summary>
	/// The title first decides where it goes (mode 300), once the resident objects are there.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		// Set after base.Reset so that mode 300 replaces whatever the base call leaves in m_Mode.
		m_Mode = 300;
	}

//============================================================
	/// <summary>
	/// キャッシュ破棄処理
	/// </summary>
	private void Destroy()
	{
		// ユニット・装備アイコンキャッシュ破棄処理
		UnitIconManager.Instance.ClearResource(true);
		AccessoryIconManager.Instance.ClearResource(true);
	}

	//============================================================
	/// <summary>
	/// 更新処理 
	/// </summary>
	protected void Update() {
		// While BaseUpdate returns false, no step runs for this frame.
		if(!BaseUpdate()) return;
		switch(m_Mode) {
		case 0:
			{
				// Prepares icons and a dummy party, clears the selection display through
				// SelectChara(-1), fades in, then loads friend icons in 10000–10001 before the
				// welcome in mode 1.
				ClientData.ReadyIcons();
				ClientData.CreateDummyPartyInfo();
				SelectChara(-1);
				ResidentManager.Instance.FadeIn(GlobalDefines.FadeTime_InTutorial);
				
				m_Mode = 10000;
				ResidentManager.SetDialogCollider(false);
			}
			break;
		case 1:
			if(ResidentManager.Instance.isEffectEnd) {
				// First frame opens the welcome dialog; later frames wait for Ok.
				if(m_Dialog == null) {
					m_FirstMsgChara.enabled = true;
					m_Dialog = m_FirstMsgDialog;
					m_Dialog.OpenNoWall();
					
					// テキストセットアップ
					m_Dialog.Messages[0].text = GameText.Get( GetTutoMsgKey( "INST_WELCOME_500" ) );
				}
				else if(m_Dialog.button == DlgButton.Ok) {
					m_Dialog = null;
					m_FirstMsgChara.enabled = false;
					++m_Mode;
					m_SelectRoot.SetActive(true);
					
					// キャラクター選択ダイアログ完了モードではないにも関わらずアクティブになっている。
					m_SelectDialog.gameObject.SetActive(false);
					
					for(int i = 0; i < m_SelectChara.Length; i++) {
						m_SelectChara[i].SetActive(true);
						// Each character is put back at its stored position so its "in" animation
						// starts from the same layout.
						m_SelectChara[i].transform.localPosition = m_UnitDefaultPosition[i];
						m_SelectChara[i].GetComponent<Animation>().Play(GlobalDefines.FIRST_UNIT_ANIM[i] + "in");
					}
				}
			}
			break;
		case 2:
			{
				// 全員の演出が完了するまで待機
				bool IsAllPlayComplete = true;
				// A single character still animating holds the step.
				for(int i = 0 ; i < m_SelectChara.Length ; i++) {
					if ( m_SelectChara[i].GetComponent<Animation>().isPlaying ){
						IsAllPlayComplete = false;
						break;
					}
				}
				if(IsAllPlayComplete){
					if(m_Dialog == null) {
						m_Dialog = m_SelectDialog;
						m_Dialog.OpenNoWall();
						for ( int i = 0; i < m_SelectChara.Length; i++ )
						{
							// Turning colliders on only now means the TouchChara handlers can fire
							// only while the dialog is open; SelectChara also ignores touches
							// outside mode 2.
							m_SelectChara[i].GetComponent<Collider>().enabled = true;
						}
					} else {
						if(m_Dialog.button == DlgButton.Ok) {
							for ( int i = 0; i < m_SelectChara.Length; i++ )
							{
								m_SelectChara[i].GetComponent<Collider>().enabled = false;
							}
							// The Ok press is seen first; the mode only advances once the dialog
							// reports Deactive, so the exit animations wait for the dialog to
							// close.
							if ( m_Dialog.dmode == Dialog.Mode.Deactive ) {
								m_Dialog = null;
								for ( int i = 0; i < m_SelectChara.Length; i++ )
								{
									m_SelectChara[i].GetComponent<Animation>().Play(GlobalDefines.FIRST_UNIT_ANIM[i] + "out");
								}
								++m_Mode;
								
								// The chosen index, not a unit id, is stored under FIRST_UNIT_ID
								// and committed at once.
								MySharedPreferencesCall.putInt( "FIRST_UNIT_ID", m_SelectIndex );
								MySharedPreferencesCall.Commit();
							}
						}
					}
				}
			}
			break;
		case 3:
			{
				if(m_SelectRoot.activeSelf) {
					// 選択キャラ退場
					if(!m_SelectChara[m_SelectChara.Length-1].GetComponent<Animation>().isPlaying) {
						m_SelectRoot.SetActive(false);
					}
				} else if(m_Dialog == null) {
					m_PartySelectNavi.enabled = true;
					m_Dialog = m_PartyDialog;
					m_Dialog.OpenNoWall();
					
					// テキストセットアップ
					m_Dialog.Messages[0].text = GameText.Get( GetTutoMsgKey( "INST_OTOMO_CHECK_500" ) );
					// Builds a unit for each panel from the chosen character's first party.
					// instance_id values i+1 (1, 2, 3…) give each unit a distinct nonzero id. Only
					// panel 0 is shown, without level or party position, and the rest are
					// deactivated.
					for ( int i = 0; i < m_UnitPanels.Length; i++ ){
						MasterDataRTD.UnitData unit = new 	MasterDataRTD.UnitData();
						int nUnitId = ClientData.firstPlayerUnit[m_SelectIndex].ids[i];
						int nUnitLv = ClientData.firstPlayerUnit[m_SelectIndex].levels[i];
						unit.SetLevelData( nUnitId, nUnitLv );
						unit.instance_id = (ulong)(i+1);
						if ( i == 0 ){
							m_UnitPanels[i].Setup( unit, 0, false , false , false, UnitPanel.FUNC.NONE );
							m_UnitPanels[i].level.enabled = false;
							m_UnitPanels[i].partyPosition.enabled = false;
						} else {
							m_UnitPanels[i].gameObject.SetActive(false);
						}
					}
				} else {
					// Ok moves on at once (mode 50 waits for the dialog to close itself). Cancel
					// waits for Deactive, then returns to mode 2 and replays the characters'
					// entry.
					if(m_Dialog.button == DlgButton.Ok) {
						// 通常チュートリアルか、旧ユーザーチュートリアルか判断
						if ( TitleMenu.GetUserType() == TitleMenu.E_USER_TYPE.NEW_TUTORIAL ){
							m_quest_id = 80000;
							m_Mode = 50;			//	名前入力モード
						} else {
							m_Mode = 70;
						}
					} else if(m_Dialog.button == DlgButton.Cancel) {
						if ( m_Dialog.dmode == Dialog.Mode.Deactive ) {
							m_Dialog = null;
							m_PartySelectNavi.enabled = false;
							--m_Mode;
							// 選択キャラ復活
							m_SelectRoot.SetActive(true);
							for(int i = 0; i < m_SelectChara.Length; i++) {
								m_SelectChara[i].transform.localPosition = m_UnitDefaultPosition[i];
								m_SelectChara[i].GetComponent<Animation>().Play(GlobalDefines.FIRST_UNIT_ANIM[i] + "in");
							}
						}
					}
				}
			}
			break;
		
		case 4:
			//チュートリアル用新規ユーザー登録
			if(ComManager.IsEnd()) {
				// NG_NAME opens an error dialog and mode 500 sends the user back to name input; OK
				// stores the new user id and saves, then moves to mode 5.
				if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.NG_NAME ){
					m_NgDialog = Dialog.Open1B( "ER_NG_NAME" , "BTN_OK" , true );		//不正な文字列が含まれています。
					m_Mode = 500;
				} else if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK ){
					if (ClientData.m_ComPlayerData != null){
						// A user id of 0 is treated as unassigned, and nothing is stored.
						if( ClientData.m_ComPlayerData.user_id != 0 ){
							LocalStorage.SetKeyChainItem(GlobalDefines.USERID_KEY, ClientData.m_ComPlayerData.user_id.ToString(), GlobalDefines.APP_NAME);
							SaveDataManager.m_UserID = ClientData.m_ComPlayerData.user_id.ToString();
						}
					}
					SaveDataManager.Save();
					ClientData.ReadyIcons();
					++m_Mode;
				} else {
					// Any other result ends the sign-up: the screen fades out and mode 501
					// returns to the title.
					ResidentManager.Instance.FadeOut(GlobalDefines.FadeTime_ToTutorial, Dialog.eLoadingType.NORMAL);
					m_Mode = 501;
					break;
				}
			}
			break;
		case 5: //	名前入力で普通に進んで来る場合
			// m_Dialog still holds the name confirmation dialog on the new-user path, or the party
			// dialog on the 70–71–80 path; mode 7 starts once that dialog has closed.
			if ( m_Dialog != null ){
				if( m_Dialog.dmode == Dialog.Mode.Deactive ) {
					m_Mode = 7;				//	チュートリアル情報へ
				}
			}
			break;
		case 6: //	チュートリアル辞めて戻って来る場合
			if ( m_Dialog.button == DlgButton.Ok )
			{
				 m_Dialog = null;
				 m_Mode ++;	//	キャラ・ガチャ戻る
			}
			break;
		
		case 7: //	名前入力 & パーティ画面
			Debug.Log(">Setup TutorialQuest : " + m_quest_id.ToString() );
			// SetUpTutorialData reads ClientData.m_SelectedQuest, so it runs after the quest
			// setup, and its helper data then builds the party.
			ClientData.LD_SetupTutorialQuest(m_quest_id);	//	チュートリアルクエスト設定
			SetUpTutorialData(m_SelectIndex);				//	チュートリアル・フレンドユニット設定
			// パーティ作成:
			ClientData.CreateUnitPartyFromUnitList( m_HelperUnitData );
			ClientData.CreateBattleParty(); 
			// Mode 8 waits for this level data request before ordering the quest, and mode 9 waits
			// for the order before saving enemy info.
			Singleton<ComManager>.Instance.GetLevelDataMaster(ClientData.m_SelectedQuest.id, false);
			++m_Mode;
			break;
		case 8:
			// バトル開始:
			if(ComManager.IsEnd()) {
				Singleton<ComManager>.Instance.OrderQuest(ClientData.m_SelectedQuest.id, 0, 0);
				++m_Mode;
			}
			break;
		case 9:
			if(ComManager.IsEnd()) {
				SaveDataManager.SaveLastEnemyInfo();
				// New-tutorial users fade straight to the battle scene through mode 10; other
				// users go through modes 90–92 (black fade, then a talk sequence) before mode 10.
				if ( TitleMenu.GetUserType() == TitleMenu.E_USER_TYPE.NEW_TUTORIAL ){
					ResidentManager.Instance.FadeOut(GlobalDefines.FadeTime_ToQuest, Dialog.eLoadingType.NORMAL);
					++m_Mode;
				} else {
					m_Mode = 90;
				}
			}
			break;
		case 10:
			if(ResidentManager.Instance.isEffectEnd) {
				ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_GAME, false);
			}
			break;
		
		case 50: //	パーティ確認終了画面から入力
			// First waits for the party dialog to close, then opens the name explanation; on its
			// Ok the input field is cleared before mode 51.
			if ( m_Dialog == m_PartyDialog )
			{
				if ( m_Dialog.dmode == Dialog.Mode.Deactive ) {
					//	ネームキーボードに渡す説明を追加する。
					m_NameInputMsg.gameObject.SetActive(true);
					m_Dialog = m_NameInputMsg;
					m_NameInstLabel.text = GameText.Get("INST_FIRST_500");
					m_Dialog.OpenNoWall();
				}
			} else {
				if(m_Dialog.button == DlgButton.Ok) {
					m_NameInputField.text = string.Empty;
					++m_Mode;
				}
			}
			break;	
		case 51:
			// A null m_Dialog here comes from a return through modes 53, 60 or 500, and reopens
			// the name input dialog directly.
			if ( m_Dialog == m_NameInputMsg || m_Dialog == null ){
				if ( m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive ) {
					m_NameInputMsg.gameObject.SetActive(false);
					m_NameInputRoot.SetActive(true);
					m_Dialog = m_NameInputDialog;
					m_Dialog.OpenNoWall();
				}
			} else  {
				if ( m_Dialog.button == DlgButton.Ok )
				{
					++m_Mode;
				}
			}
			break;
		case 52:
			if ( m_Dialog.dmode == Dialog.Mode.Deactive ) {
				// An empty name goes to mode 60 and its error message instead of the confirmation.
				if (m_NameInputField.text.Length > 0 ){
					++m_Mode;
				} else {
					m_Mode = 60;	//	名前なし
				}
			}
			break;
		case 53:
			//	名前入力終了画面	
			if ( m_Dialog == m_NameInputDialog )
			{
				// The entered name is formatted into the confirmation text. Ok sends the token and
				// sign-up requests, which mode 4 waits on; Cancel returns to name input.
				string str = string.Format(GameText.Get("INST_NAME_CHECK"),m_NameInputField.text );
				m_Dialog = Dialog.Open2B_Direct(str, "BTN_OK", "BTN_CANCEL", true);
			} else {
				if(m_Dialog.button == DlgButton.Ok) {
					ComManager.CreateAPIToken();	// チュートリアルかつNEWユーザは生成する
					select_unit_id = GlobalDefines.MainUnitNumber[m_SelectIndex];
					ComManager.CreateUUID( m_NameInputField.text ,select_unit_id);
					m_Mode = 4;
				} else if(m_Dialog.button == DlgButton.Cancel) {
					m_Dialog = null;
					m_Mode = 51;
				}
			}
			break;
		case 90:
			if ( ComManager.IsEnd() ){
				Debug.LogWarning(">CHECK : " + m_Mode);
				ResidentManager.Instance.FadeOutColor(1.0f,Color.black,false);
				++m_Mode;	
			}
			break;	
		case 91:
			if (ResidentManager.Instance.isEffectEnd){
				Debug.LogWarning(">CHECK : " + m_Mode);
				UITalkManager.Instance.Play(20050, true);
				++m_Mode;	
			}
			break;	
		case 92:
			if ( UITalkManager.Instance.IsEnd() ){
				ResidentManager.Instance.FadeOutColor(GlobalDefines.FadeTime_ToQuest,Color.black,true);
				m_Mode = 10;	
			}
			break;	
		
		
		case 10000:
			// フレンドアイコンセットアップ指示
			IconAssetBundleManager.Instance.SetRequestUnitIconByFirstFriends();
			++m_Mode;
			break;
		case 10001:
			// フレンドアイコンセットアップ待機
			if ( !IconAssetBundleManager.Instance.IsLoading() ){
				m_Mode = 1;
			}
			break;
		
		case 70: //	旧ユーザーのクエスト設定
			// Old users get a quest chosen by character index; an index outside 0–3 falls to the
			// default case.
			if ( ClientData.IsOldUser() ) //旧ユーザー
			{
				Debug.LogWarning(">OLD USER TUTORIAL.");
				switch(m_SelectIndex){
				case 0:		m_quest_id = 80007;		break;		//	 フレデリカ
				case 1:		m_quest_id = 80003;		break;		//	 アサギ
				case 2:		m_quest_id = 80008;		break; 		//	 ユリアンナ
				case 3:		m_quest_id = 80006;		break; 		//	 クランベ－ル
				default:	m_quest_id = 80003; 	break;
				}
			} else {
				m_quest_id = 80000;
			}			
			select_unit_id = GlobalDefines.MainUnitNumber[m_SelectIndex];
			// Mode 71 waits for this request, and on OK fetches units and waits in mode 80.
			Singleton<ComManager>.Instance.EntryTutorialUnit(select_unit_id);
			++m_Mode;
			break;	
			
		case 71:
			if ( ComManager.IsEnd() ){
				Debug.LogWarning(">CHECK : " + m_Mode);
				if(ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK ) {
					StartCoroutine(Singleton<ComManager>.Instance.GetUnits());
					m_Mode = 80;
				}
				
			}
			break;
		
		case 100:
			//	チュートリアルクエスト終了時	チュートリアルクエスト終了メッセージ
			if(m_Dialog == null) {
				m_Dialog = m_FirstMsgDialog;
				m_Dialog.OpenNoWall();
				
				// テキストセットアップ
				m_Dialog.Messages[0].text = GameText.Get("INST_BATTLE_RESULT");
				// Progress is reported while the message shows; mode 101 waits for both the fade
				// and that request before changing scene.
				StartCoroutine(Singleton<ComManager>.Instance.NotifyTutorialProgress(12));
			
			} else if(m_Dialog.button == DlgButton.Ok) {	//ガチャへ遷移
				ResidentManager.Instance.FadeOut(GlobalDefines.FadeTime_ToGacha, Dialog.eLoadingType.NORMAL);
				++m_Mode;
			}
			break;
		case 101:
			//チュートリアルガチャへ
			if(ResidentManager.Instance.isEffectEnd) {
				if(ComManager.IsEnd()) {
					MMGachaCommon.RESULT_MODE = false;
					ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
				}
			}
			break;
			
		case 200:
			//ガチャ終了時	チュートリアル終了メッセージ
			if(m_Dialog == null) {
				m_Dialog = m_FirstMsgDialog;
				m_Dialog.OpenNoWall();
				
				// テキストセットアップ
				m_Dialog.Messages[0].text = GameText.Get("INST_GOOD_LUCK");
				StartCoroutine(Singleton<ComManager>.Instance.NotifyTutorialProgress(13));
			
			} else if(m_Dialog.button == DlgButton.Ok) {	//メインメニューへ遷移
				ResidentManager.Instance.FadeOut(GlobalDefines.FadeTime_ToTutorial, Dialog.eLoadingType.NORMAL);
				++m_Mode;
			}
			break;
		case 201:
			//	メインメニューへ
			if(ResidentManager.Instance.isEffectEnd) {
				if(ComManager.IsEnd()) {
					ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);
				}
			}
			break;

		case 300:
			//	保存データを読んで行き先を決める (TitleMenu)
			SaveDataManager.Load();
			// GetStartMode picks the next mode from the loaded save; modes 301 and 302 sign in
			// first and decide again from the fetched progress.
			m_Mode = TitleMenu.GetStartMode(true);
			break;
		case 301:
			//	保存済みユーザー: サインインしてプレイヤー情報を取得
			StartCoroutine(Singleton<ComManager>.Instance.AuthorizeUser(true));
			++m_Mode;
			break;
		case 302:
			//	取得した進行状況で行き先を決める
			m_Mode = TitleMenu.GetStartMode(false);
			break;

		case 500://	不正な名前 エラー
			if ( m_NgDialog.button != DlgButton.Button1 )
			{
				// Once the error dialog is Deactive, m_Dialog is cleared so that mode 51 reopens
				// the name input.
				if ( m_NgDialog.dmode == Dialog.Mode.Deactive ) {
					m_Dialog = null;
					m_Mode = 51;		//	エラー押下でネーム入力画面に戻る
				}
			}
			break;
		
		case 501:	//	サインアップエラー
			if( ResidentManager.Instance.isEffectEnd) {
				ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
			}
			break;
		
		case 60:	//	名前無	60
			//	名前入力終了画面	エラーメッセージ
			if ( m_Dialog.dmode == Dialog.Mode.Deactive ) {
				m_Dialog = Dialog.Open1B("INST_NAME_ERROR", "BTN_OK", true);
			} else {
				if(m_Dialog.button == DlgButton.Ok) {
					m_Dialog = null;
					m_Mode = 51;
				}
			}
			break;
		case 80: 	//	サインアップ待ち合わせ
			if ( ComManager.IsEnd() ){
				Debug.LogWarning(">CHECK : " + m_Mode);
				// Only OK moves on to mode 5; any other result is logged and the mode stays at 80.
				if ( ComManager.m_LastError == CommunicationRTD.PROC_CODE.OK )
				{
					m_Mode = 5;
				} else {
					Debug.LogError(">Error!!!!!");
				}
			}
			break;
		}
	}

	//============================================================
	/// <summary>
	/// キャラクター選択ボタン
	/// </summary>
	void TouchChara_0()
	{
		SelectChara(0);
	}
	void TouchChara_1()
	{
		SelectChara(1);
	}
	void TouchChara_2()
	{
		SelectChara(2);
	}
	void TouchChara_3()
	{
		SelectChara(3);
	}

	/// <summary>
	/// A non-negative id acts only in mode 2. It restores the previous character (tween off, colour
	/// reset to its start, button scaling back on, default scale), then marks the new one with its
	/// tween, the fixed selected scale and button scaling off. It also enables the select button
	/// and rewrites the dialog text. A negative id clears every highlight and shows the prompt.
	/// </summary>
	void SelectChara(int id)
	{
		if ( id >= 0 )
		{
			if ( m_Mode == 2 )
			{
				if ( m_SelectIndex >= 0 )
				{
					m_Characters[m_SelectIndex].enabled = false;
					TweenColor tc = m_Characters[m_SelectIndex].GetComponent<TweenColor>();
					if(tc != null) {
						m_Characters[m_SelectIndex].color = tc.from;
					}
				}
				
				m_CharacterBtnScale[m_SelectIndex].enabled = true;
				m_DefaultCharaTrans[m_SelectIndex].localScale = m_DefaultCharaScales[m_SelectIndex];
				
				m_SelectIndex = id;
				m_Characters[m_SelectIndex].enabled = true; // キャラクターの表示
				m_CharacterBtnScale[m_SelectIndex].enabled = false;
				m_DefaultCharaTrans[m_SelectIndex].localScale = m_SelectedCharaScales[m_SelectIndex];
				
				m_SelectButton.enabled = true;
				m_SelectButton.gameObject.GetComponent<Collider>().enabled = true;
				
				// メッセージ変更
				string msg = GameText.Get( GetTutoMsgKey( "INST_CHAR_" + m_SelectIndex.ToString() + "_500" ) );
				msg	 += GameText.Get( GetTutoMsgKey( "INST_CHAR_CHECK_500" ) );
				m_SelectDialog.Messages[0].text = msg;
				
				UIBase.PlaySE_SELECT();							//	SEを鳴らす
			}
		}
		else
		{
			for ( int i = 0; i < m_Characters.Length; i++ )
			{
				m_Characters[i].enabled = false;
			}
			
			m_SelectButton.enabled = false;
			m_SelectButton.gameObject.GetComponent<Collider>().enabled = false;
			
			// メッセージ変更
			string msg = GameText.Get( GetTutoMsgKey( "INST_CHAR_SELECT_500" ) );
			m_SelectDialog.Messages[0].text = msg;
		}
	}

	//============================================================
	/// <summary>
	/// 指定したキャラクターをアクティブにする。
	/// </summary>
	void SetCharaActive(int id, bool flag)
	{
		m_Characters[id].gameObject.active = true;
		m_SelectChara[id].SetActive(true);
	}
	
	//============================================================
	internal static CommunicationRTD.HelperData SetUpTutorialData(int select_index)//	フレンドユニット用
	{
		MasterDataRTD.QuestMaster quest_master = ClientData.m_SelectedQuest;
		
		m_HelperUnitData = new CommunicationRTD.HelperData();
		if(quest_master != null && 0 < quest_master.h_id)
		{
			m_HelperUnitData.user_id = 0;
			m_HelperUnitData.user_name = "EventHelper";
			m_HelperUnitData.rank = 1;
			m_HelperUnitData.friend = false;
			m_HelperUnitData.friend_point = false;
			m_HelperUnitData.unit_id = quest_master.h_id;
			m_HelperUnitData.unit_level = quest_master.h_lv;
			m_HelperUnitData.unit_bonus_life = 0;
			m_HelperUnitData.unit_bonus_attack = 0;
			m_HelperUnitData.unit_bonus_heal = 0;
		}
		else
		{
			Debug.LogWarning(">CHECK_01");
			m_HelperUnitData.user_id = 0;
			m_HelperUnitData.user_name = "FIRST_FRIEND";
			m_HelperUnitData.rank = 1;
			m_HelperUnitData.unit_id = GlobalDefines.FIRST_FRIEND_ID[select_index];
			m_HelperUnitData.unit_level = 20;
		}
		
		m_FriendUnitData = new MasterDataRTD.UnitData();
		m_FriendUnitData.SetLevelData(m_HelperUnitData.unit_id, m_HelperUnitData.unit_level);
		return m_HelperUnitData;
	}
	
	
	/// <summary>
	/// Appends "_OLD" for old users or the old tutorial type and "_NEW" otherwise, e.g.
	/// "INST_WELCOME_500" becomes "INST_WELCOME_500_NEW".
	/// </summary>
	private string GetTutoMsgKey( string str_key )
	{
		string key_string = str_key;
		if ( ClientData.IsOldUser() || TitleMenu.GetUserType()==TitleMenu.E_USER_TYPE.OLD_TUTORIAL ) //旧ユーザー
		{
			key_string += "_OLD";
		} else {
			key_string += "_NEW";
		}
		return key_string;
	}
}
