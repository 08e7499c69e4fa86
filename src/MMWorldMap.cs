/*
 * Runs the world map menu as a state machine in m_Mode, stepped each frame by Update after
 * BaseUpdate. INITIALIZE uses LocalReset to pick a valid world and its opening talk. OPEN_MAP sets
 * up the icons and chooses zoom, icon and cloud animations based on the previous menu.
 * WAIT_ANIMATION then plays a pending quest-clear or opening talk before input is taken. The icon
 * delegates and OnWorldChange act only in WAIT_INPUT, and each sets a next state. That state waits
 * for animations, cloud fades or ComManager requests before changing menu or going back to
 * INITIALIZE.
 */
using UnityEngine;
using System;
//-----------------------------------

public class MMWorldMap : UIMenuCtrl
{
	// 状態値
	private const int INITIALIZE			= 0; // 初期化
	private const int OPEN_MAP				= 1; // マップ終了待ち
	private const int WAIT_ANIMATION		= 2; // マップ開始待ち
	private const int WAIT_INPUT			= 3; // 操作
	private const int WAIT_QUESTCLEARTALK	= 4; // トーク再生中
	private const int TO_FIELDMAP			= 5; // フィールドマップへ
    private const int TO_EVENTLIST          = 6; // イベント参加
    private const int CHECK_MULTI_MAINTENANCE = 7; // マルチメンテチェック
    private const int CHECK_MULTI_MAINTENANCE2 = 8; // マルチメンテチェック完了待ち
    private const int TO_MULTIINTRO         = 9; // マルチ開始
    private const int TO_MULTIINTRO2        = 10; // マルチ開始２
    private const int TO_MULTIINTRO_FAILED  = 11; // マルチ開始→できなかった
    private const int TO_MENU               = 12; // メニューへ
    private const int TO_NEXTWORLD          = 13; // 他のワールドへ
	private const int END					= 99; // 終了

	// チュートリアル用追加ステート
	private const int TUTORIAL_MESSAGE = 20; // クエストインスト完了メッセージ表示

	[SerializeField]
	private	UISprite				m_WorldButtonSprite;		// ワールド変更ボタン
	[SerializeField]
	private	Collider				m_WorldButtonCollision;		// ワールド変更ボタン
	[SerializeField]
	private UIScreenCloud			m_ScreenCloud;				// スクリーン雲演出

	private	bool					m_IsChangeWorld;			// 他ワールドへ行くことに成功したかどうか
	private	bool					m_EnableWorldButton;		// ワールド変更ボタンの有効状態
	/// <summary>
	/// Set by RequestIconUpdate, passed to UIWorldMap.Setup on the next OPEN_MAP and then cleared,
	/// so one request forces one icon refresh.
	/// </summary>
	private	bool					m_ForceUpdate;				// 強制アイコン更新

	// モード変更ダイアログ用
	private Dialog m_Dialog = null;

	/// <summary>
	/// The talk to play once the map has opened: each open sets it to the shown world's talk
	/// (LocalReset), and it is reset to 0 once used.
	/// </summary>
	private	static uint				m_TalkIdOnOpen;

	public override void Reset()
	{
		base.Reset();
		m_MyMode = UIMainMenu.MENU_MODE.WORLD_MAP;
		m_BackMode = UIMainMenu.MENU_MODE.WORLD_MAP;
		m_TitleKey = "MT_WORLD_MAP";
		m_UnderMessageKey = "MS_WORLD_MAP";
		m_HelpKey = "MH_WORLD_MAP";
		m_EnableChangeMenuSE = false;
	}

	private void LocalReset()
	{
		//前回選択中のワールドが、現在表示しているワールドと違っていたら
		//表示中のワールド１番目に戻す
		if (UtilQuest.m_ActiveWorldList != null)
		{
			bool isInList = false;

			// If the stored world id is not among the active worlds, the first active world is
			// chosen.
			for (int cnt = 0; cnt < UtilQuest.m_ActiveWorldList.Count; ++cnt)
			{
				if (ClientData.m_QuestWorldID == UtilQuest.m_ActiveWorldList[cnt].master.id)
				{
					isInList = true;
					break;
				}
			}

			if (isInList == false)
			{
				ClientData.m_QuestWorldID = UtilQuest.m_ActiveWorldList[0].master.id;
			}
		}

		// ワールド名をタイトルに表示する
		MasterDataRTD.QuestWorldMaster worldMaster = ClientData.GetQuestWorldMaster(ClientData.m_QuestWorldID);
		// When no world master exists, both the title and the opening talk keep their previous
		// values.
		if (worldMaster != null)
		{
			m_ForceTitle = worldMaster.name;

			// The WORLD_MAP talk for this world goes through SetTalkIdOnOpen, which stores 0 when
			// that id has no header master.
			uint id = ClientData.GetTalkDialogHeaderMasterID(UITalk.eTalkCondition.WORLD_MAP, ClientData.m_QuestWorldID);
            SetTalkIdOnOpen(id);
		}

		ClientData.m_useLastEventList = false;
	}

	private void Update ()
	{
		if (!BaseUpdate())
		{
			return;
		}

		switch (m_Mode)
		{
			case INITIALIZE:
				LocalReset();
				m_WorldButtonSprite.enabled = false; // 色々弄られてたら困る
				// The world button stays hidden and untouchable until WAIT_ANIMATION has ended.
				m_WorldButtonCollision.enabled = false;
				++m_Mode;
				break;

			case OPEN_MAP:
			{
				// Opening waits until no other menu is closing.
				if (UIMenuCtrl.m_CloseMenuCount == 0)
				{
					Open();

					// アイコン設定
					UIWorldMap.Setup(ClientData.m_QuestWorldID, OnFieldIcon, m_ForceUpdate);
					// Consumes a forced icon refresh so that the next open does not repeat it.
					m_ForceUpdate = false;

					// ワールド変更ボタンの有効状態
					m_EnableWorldButton = (UtilQuest.m_ActiveWorldList != null)
						&& (UtilQuest.m_ActiveWorldList.Count > 1);

					// The world button is offered only when more than one world is active. Its
					// sprite name depends on the current world's map texture.
					if (m_EnableWorldButton)
					{
						string buttonSpriteName	= "world_change_02";
						MasterDataRTD.QuestWorldMaster worldMaster = ClientData.GetQuestWorldMaster(ClientData.m_QuestWorldID);

						// PVRのもの以外は以前のアセットを使用するため
						if (worldMaster != null &&
							worldMaster.map_texture.Equals("wm_w_bg_pvr"))
						{
							buttonSpriteName = "world_change";
						}

						m_WorldButtonSprite.spriteName = buttonSpriteName;
					}

					// 必要なアイコンを表示
					UIFieldMap.SetVisible(false);
					UIWorldMap.SetVisible(true);

					// アニメーションの必要性の判定
					bool	isPlayZoomOutAnime	= false;	// ズームアウト再生
					bool	isPlayIconInAnime	= false;	// アイコンイン再生
					bool	isPlayIconAlphaAnime= false;	// アイコンアルファ再生
					bool	isPreOpenEffect		= false;	// 開く前演出が完了してるか

					// 他ワールドからの切り替え
					if (m_IsChangeWorld)
					{
						// Arriving from another world: the icons slide in and the cloud fades out
						// right away. The flag is cleared so that the next open is judged by the
						// previous menu instead.
						isPlayIconInAnime	= true;
						isPreOpenEffect		= true;
						// 雲からの飛び出し演出をすぐに行う
						m_IsChangeWorld		= false;
					}
					// フィールドからのリターンかつ別のワールドから中央のワールドにいく場合
					else if (MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.FIELD_MAP)
					{
						// Returning from a field map zooms out from that field's icon.
						isPlayZoomOutAnime	= true;
						isPlayIconInAnime	= true;
						isPreOpenEffect		= true;
					}
					// イベント一覧からのリターン
					else if (MainMenu.Instance.m_BeforeMode == UIMainMenu.MENU_MODE.SELECT_AREA_EVENT)
					{
						// Returning from the event list only fades the icons back in with alpha;
						// there is no cloud fade.
						isPlayIconAlphaAnime= true;
					}
					// 何かリターンしてきた
					else
					{
						// Any other return slides the icons in, and fades the cloud out only if
						// the startup fade-in has already finished.
						isPlayIconInAnime = true;

						// 起動演出後に来た場合
						if (UIScreenCloud.GetFadeState() == UIScreenCloud.eState.FADE_IN_END)
						{
							isPreOpenEffect		= true;
						}
					}

					if (isPlayZoomOutAnime)
					{
						// The zoom-out starts at the field's icon position converted to world map
						// coordinates, or at zero when the field master is missing.
						Vector3		pos		= Vector3.zero;
						MasterDataRTD.QuestFieldMaster fieldMaster = ClientData.GetQuestFieldMaster(ClientData.m_QuestFieldID);
						if (fieldMaster != null)
						{
							pos = new Vector3(fieldMaster.icon_pos_x, fieldMaster.icon_pos_y, 0);
							UIWorldMap.ConvertWorldMapPos(ref pos);
						}

						UIWorldMap.PlayZoomOut(pos);
					}
					else
					{
						UIWorldMap.ResetZoom();
					}

					if (isPlayIconInAnime)
					{
						UIWorldMap.PlayIconIn();
					}

					if (isPlayIconAlphaAnime)
					{
						UIWorldMap.PlayIconAlpha(true);
					}

					if (isPreOpenEffect)
					{
						UIScreenCloud.PlayFadeOut();
					}

					// ここからイベント情報をセット
					UIUtil.SetVisibleUISpecialIcon(true);
					UIUtil.SetFunctionUISpecialIcon(OnEventFieldIcon, OnMultiFieldIcon);

					//チュートリアル中か
					if (ClientData.IsTutorialCompleat() == true)
					{
						//通常時
						UIUtil.SetCollisionUISpecialIcon(true);
					}
					else
					{
						//チュートリアルワールドマップ開始前
						UIUtil.SetCollisionUISpecialIcon(false);
						// Before the tutorial is complete, the special icons get no collision, and
						// both the tabs and the back button are disabled.
						MainMenu.Instance.SetTabActive(false);
						MainMenu.BackEnable(false);
					}

					m_Mode = WAIT_ANIMATION;
				}
				break;
			}

			case WAIT_ANIMATION:
				// アニメーション完了待ち
				if (!UIWorldMap.IsPlaying() && UIScreenCloud.IsFadeEnd())
				{
					// Input is enabled only after both the world map animation and the cloud fade
					// have ended.
					m_Mode = WAIT_INPUT;
					menuActive = true;

					// クエストインストのチュートリアル中ならメッセージを挟む
					if (MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.QUEST_FINAL_INST &&
						MainMenu.Instance.m_FirstFieldIconTrans != null)
					{
						//必ず最終チュートリアルのインストクエストになるので特殊
						m_Dialog = Dialog.OpenGuid(
							"TUTO_QUEST_INST_04",
							"BTN_OK",
							true);
						//矢印を調整
						MainMenu.Instance.m_TutoArrowObj.SetUp(TutoArrowMenu.E_TYPE.TUTO_MAP_WORLD, MainMenu.Instance.m_FirstFieldIconTrans);
						MainMenu.Instance.m_TutoArrowObj.gameObject.transform.localScale = Vector3.one;

						// The tutorial path returns before the world button is enabled and before
						// any talk plays. TUTORIAL_MESSAGE opens the follow-up guide once this
						// dialog is gone.
						m_Mode = TUTORIAL_MESSAGE;
						return;
					}

					if (m_EnableWorldButton)
					{
						m_WorldButtonSprite.enabled = true;
						m_WorldButtonCollision.enabled = true;
					}

					// ほかに演出があれば再生する
					uint talkId = 0;

					// 1.クエストクリアトーク
					if (ClientData.m_QuestClearTalkID > 0)
					{
						// A pending quest-clear talk wins over the opening talk. Whichever one is
						// taken is cleared so that it plays once; the other stays pending.
						talkId = ClientData.m_QuestClearTalkID;
						ClientData.m_QuestClearTalkID = 0;
					}
					// 2.開いた時に再生するtalk
					else if (m_TalkIdOnOpen > 0)
					{
						talkId = m_TalkIdOnOpen;
						m_TalkIdOnOpen = 0;
					}

					if (talkId > 0)
					{
						UITalkManager talkMgr = UITalkManager.Instance;
						// If the talk manager is missing or Play returns false, the mode stays at
						// WAIT_INPUT.
						if (talkMgr != null && talkMgr.Play(talkId))
						{
							m_Mode = WAIT_QUESTCLEARTALK;
						}
					}
				}
				break;

			case WAIT_INPUT:
				// Close goes through TO_MENU on the next frame, and a login reset closes at once.
				// A quest list reset hides the special icons and rebuilds from INITIALIZE without
				// closing.
				if (closeRequest)
				{
					UIBase.PlaySE_SELECT();
					m_Mode = TO_MENU;
				}
				//ゲームセーブリセット
				else if (MainMenu.Instance.UpdateLoginReset())
				{
					UIUtil.SetDisableUISpecialIcon();
					Close(true);
					m_Mode = END;
				}
				//クエストリストリセット
				else if (MainMenu.Instance.UpdateQuestListReset())
				{
					UIUtil.SetDisableUISpecialIcon();
					m_Mode = INITIALIZE;
				}
				break;

			case WAIT_QUESTCLEARTALK:
			{
				// 終了待ち
				UITalkManager talkMgr = UITalkManager.Instance;
				// A missing talk manager counts as a finished talk.
				if (talkMgr == null || talkMgr.IsEnd())
				{
					ResetButton();
					m_Mode = WAIT_INPUT;
				}
				break;
			}

			case TO_FIELDMAP:
				// Waits for the zoom-in and cloud fade that OnFieldIcon started.
				if (!UIWorldMap.IsPlaying() && UIScreenCloud.IsFadeEnd())
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.FIELD_MAP);
					UIWorldMap.SetVisible(false);
					UIUtil.SetDisableUISpecialIcon();
					Close(true);
					m_Mode = END;
				}
				break;

			case TO_EVENTLIST:
				// Changes to the event list at once, without waiting for the icon alpha fade
				// started in OnEventFieldIcon.
				MainMenu.m_NowQuestCategory = MainMenu.QuestCategory.Category_Event;
				MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.SELECT_AREA_EVENT);
				UIUtil.SetDisableUISpecialIcon();
				Close(true);
				m_Mode = END;
				break;

			// The maintenance check starts only after any running request has ended. The next
			// state then reads ComManager.m_LastError.
			case CHECK_MULTI_MAINTENANCE:
				//通信が終了していたら
				if (ComManager.IsEnd() == true)
				{
					//通信処理を開始し、フラグを更新する
					StartCoroutine(ComManager.Instance.CheckMultiplayMaintenance());
					m_Mode = CHECK_MULTI_MAINTENANCE2;
				}
				break;

			case CHECK_MULTI_MAINTENANCE2:
				//通信が終了していたら
				if (ComManager.IsEnd() == true)
				{
					//マルチプレイメンテだったら
					if (ComManager.m_LastError == CommunicationRTD.PROC_CODE.MULTI_MAINTENANCE)
					{
						// A MULTI_MAINTENANCE error shows a dialog and returns to input through
						// TO_MULTIINTRO_FAILED. Any other result goes on to the multiplayer intro.
						m_Dialog = Dialog.Open1B(
							"MMM_ERROR_MAINTENANCE",
							"BTN_OK",						//OK
							true);							//背景ON

						//完了待ちへ
						m_Mode = TO_MULTIINTRO_FAILED;
					}
					//通常時
					else
					{
						m_Mode = TO_MULTIINTRO;
					}
				}
				break;

			case TO_MULTIINTRO:
				// Starts the cloud cover; TO_MULTIINTRO2 changes menu once it has ended.
				UIScreenCloud.PlayFadeIn(); // 雲カバー再生
				m_Mode = TO_MULTIINTRO2;
				break;

			case TO_MULTIINTRO2:
				if (!UIWorldMap.IsPlaying() && UIScreenCloud.IsFadeEnd())
				{
					MainMenu.Instance.ChangeMenu(UIMainMenu.MENU_MODE.MULTI_INTRO);
					UIUtil.SetDisableUISpecialIcon();
					UIWorldMap.SetVisible(false);
					Close(true);		// ワールドマップを閉じる
					m_Mode = END;
				}
				break;

			case TO_MULTIINTRO_FAILED:
				//対象のモーダルウィンドウが無ければ
				if (m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive)
				{
					//モーダルウィンドウを参照をクリア
					m_Dialog = null;

					// menuActive is turned back on here, since OnMultiFieldIcon turns it off
					// before the maintenance check.
					menuActive = true;
					m_Mode = WAIT_INPUT;
				}
				break;

			case TO_MENU:
				UIWorldMap.SetVisible(false);
				UIUtil.SetDisableUISpecialIcon();
				Close(true);
				m_Mode = END;
				break;

			case TO_NEXTWORLD:
				// 次のワールドに行くために閉じるアニメ終了後にリセットする
				if (UIScreenCloud.IsFadeEnd())
				{
					// Going back to INITIALIZE reruns LocalReset and OPEN_MAP for the new world,
					// and m_IsChangeWorld then selects the arrival animation.
					m_Mode = INITIALIZE;
				}
				break;

			case TUTORIAL_MESSAGE:
				// Waits for the first guide dialog to close before opening the second one.
				if (m_Dialog == null || m_Dialog.dmode == Dialog.Mode.Deactive)
				{
					m_Dialog = Dialog.OpenGuid(
						"TUTO_QUEST_INST_05",
						"BTN_OK",
						true);

					m_Mode = WAIT_INPUT;
				}
				break;
		}
    }

	// ワールドアイコンでワールドを変える場合
	public void OnWorldChange()
	{
		if (m_Mode != WAIT_INPUT)
		{
			return;
		}

		// 選択可能なワールドを割り出す
		uint currentId	= ClientData.m_QuestWorldID;
		uint nextId		= currentId;

		// Picks the first active world whose id differs from the current one, so with two worlds
		// each press swaps between them. If none differs, only the select sound plays.
		foreach (UtilQuest.WorldMasterParam param in UtilQuest.m_ActiveWorldList)
		{
			if (currentId != param.master.id)
			{
				nextId = param.master.id;
				break;
			}
		}

		// 別のワールドに切り替わった場合
		if (nextId != currentId)
		{
			// 雲のアニメを再生し、終了タイミングでリセットする
			UIScreenCloud.PlayFadeIn();

			ClientData.m_QuestWorldID = nextId;
			m_IsChangeWorld = true;
			menuActive = false; // 操作止め
			// このタイミングでなければうまく動かない
			SaveDataManager.SaveLastWorldMap(true);

			// TO_NEXTWORLD waits for the cloud fade-in before restarting at INITIALIZE.
			m_Mode = TO_NEXTWORLD;
		}

		UIBase.PlaySE_SELECT();
	}

	public void RequestIconUpdate()
	{
		m_ForceUpdate = true;
	}

	// フィールドアイコンを押したときに呼ばれるデリゲート
	public bool OnFieldIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id)
	{
		// クエストクリアモードに移行中だった場合
		if (m_Mode != WAIT_INPUT)
		{
			// Returns false outside WAIT_INPUT, and true once a transition has started.
			return false;
		}

		// Zooms in on the tapped icon's local position while the cloud covers the screen.
		// TO_FIELDMAP waits for both to end before changing menu.
		UIWorldMap.PlayZoomIn(touchObject.transform.localPosition);
		UIScreenCloud.PlayFadeIn(); // 雲カバー再生

		ClientData.m_QuestFieldID = id;

		// 何度も押されるのを防ぐ
		menuActive = false;

		UIBase.PlaySE_SELECT();

		m_Mode = TO_FIELDMAP;

		return true;
	}

	// イベントアイコンを押したときに呼ばれるデリゲート
	public bool OnEventFieldIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id)
	{
		// クエストクリアモードに移行中だった場合
		if (m_Mode != WAIT_INPUT)
		{
			return false;
		}

		// Fades the icons out with alpha; the event list opens on the next Update.
		UIWorldMap.PlayIconAlpha(false);

		m_Mode = TO_EVENTLIST;
		
		UIBase.PlaySE_SELECT();

		return true;
	}

	// マルチクエストアイコンを押したときに呼ばれるデリゲート
	public bool OnMultiFieldIcon(GameObject touchObject, WorldMap.eIconEventType type, uint id)
	{
		// クエストクリアモードに移行中だった場合
		if (m_Mode != WAIT_INPUT)
		{
			return false;
		}

        // A null field param means the quest is not being held. An error dialog is shown, and the
        // method still returns true.
        UtilQuest.FieldMasterParam paramFM = UtilQuest.GetFieldMasterParam(id);

		// クエストが現在開催されているかをチェック
		if (paramFM == null)
		{
			m_Dialog = Dialog.Open1B(
				"MMM_ERROR_QUEST_CLOSE",
				"BTN_OK",						//OK
				true);							//背景ON

			//完了待ちへ
			m_Mode = TO_MULTIINTRO_FAILED;
			return true;
		}

        // Stores the tapped multiplayer field id before the maintenance check starts.
        ClientData.m_QuestMultiFieldID = id;

		// 何度も押されるのを防ぐ
		menuActive = false;

		UIBase.PlaySE_SELECT();

		//対象になるフィールドマスターをセットし、メンテチェック
		m_Mode =CHECK_MULTI_MAINTENANCE;

		return true;
	}

    public static void SetTalkIdOnOpen(uint talkId)
    {
		MasterDataRTD.TalkDialogHeaderMaster master = ClientData.GetTalkDialogHeaderMaster(talkId);
        if (master != null)
        {
            // Only ids that have a header master are kept; otherwise 0 is stored, so
            // WAIT_ANIMATION plays nothing. INITIALIZE overwrites this value whenever the world
            // master exists.
            m_TalkIdOnOpen = talkId;
        }
        else
        {
            m_TalkIdOnOpen = 0;
        }
    }
}
