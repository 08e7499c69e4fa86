/*
 * Drives the multiplayer intro menu as a state machine that Update advances one step per frame
 * through m_Mode. The usual path waits for the previous menu to close, shows the field map and
 * runs the entry fade, then checks the hashes of the masters in MULTIPLAY_MASTERS and downloads
 * changed ones one at a time. After that it plays the invite and quest-board in-animations, shows
 * the tutorial dialog once, and waits for input. The button handlers only set m_Mode to an exit
 * state, and Update then plays the out-animations, changes menu, closes and parks in END.
 */
using System;
using UnityEngine;

/// <summary>
/// マルチプレイ導入メニュー.
/// </summary>
public class MMMultiIntro : UIMenuCtrl
{
	/// <summary>
	/// State IDs for m_Mode. The numeric order is not the run order: after WAIT_IN_ANIMATION (3)
	/// the flow jumps to DOWNLOAD_MASTERDATA (20) and only later returns to START_ANIMATION (4).
	/// </summary>
	private const int INITIALIZE						=  0;
	private const int WAIT_PREV_MENU_CLOSE				=  1;
	private const int MENU_IN							=  2;
	private const int WAIT_IN_ANIMATION					=  3;
	// ここを変えたら GameScene.ReturnMenu を忘れずに修正しよう.
	private const int START_ANIMATION					=  4;
	private const int WAIT_START_ANIMATION				=  5;
	private const int CHECK_TUTORIAL					=  6;
	private const int WAIT_TUTORIAL_DIALOG				=  7;
	private const int DOWNLOAD_MASTERDATA				= 20;
	private const int WAIT_CHECK_HASH					= 21;
	private const int WAIT_DOWNLOAD_MASTERDATA1			= 22;
	private const int WAIT_DOWNLOAD_MASTERDATA2			= 23;	
	private const int WAIT_INPUT_FIRST					= 30;
	private const int WAIT_INPUT						= 31;
	private const int TO_WORLDMAP						= 40;
	private const int TO_WORLDMAP2						= 41;
	private const int TO_WORLDMAP3						= 42;
	private const int TO_FIELDMAP						= 43;
	private const int TO_MULTI_FIELDMAP					= 44;
	private const int TO_MULTI_FIELDMAP2				= 45;
	private const int TO_MULTI_ROOMSELECT				= 46;
	private const int TO_MULTI_ROOMSELECT2				= 47;
	private const int TO_OTHER_MENU						= 48;
	private const int WAIT_MULTIPLAY_GUIDE				= 49;
	private const int END								= 99;	
	// ここを変えたら GameScene.ReturnMenu を忘れずに修正しよう.

	private const int DOWNLOAD_TIME_LIMIT				= 10; // 前回ダウンロードから時間制限（分）

	/// <summary>
	/// Key passed to Dialog.Open1B for the one-time tutorial dialog.
	/// </summary>
	private readonly string TUTORIAL_TEXT				= "MULTI_TUTO_INTRO";
	private readonly string ANIM_QUESTBOARD_IN			= "mlt_select_in";
	private readonly string ANIM_QUESTBOARD_OUT			= "mlt_select_out";

	/// <summary>
	/// Index into SaveDataManager.m_MultiplayTutorialFlags that records whether this menu's
	/// tutorial has been shown.
	/// </summary>
	private readonly int TUTORIAL_INDEX;

	// ダウンロードデータ.
	public static readonly MasterDataRTD.MASTERDB[] MULTIPLAY_MASTERS = new MasterDataRTD.MASTERDB[]
	{
		// マルチクエスト&掲示板.
		MasterDataRTD.MASTERDB.MULTI_QUEST_MASTER,			// マルチクエスト 
		MasterDataRTD.MASTERDB.MULTI_CONTRIBUTION_MASTER,	// マルチクエスト　格付けステータスマスタ
		MasterDataRTD.MASTERDB.MULTI_REWARD_MASTER,			// マルチクエスト　格付け報酬マスタ

		// パーティスキル・アクティブスキル計算用マスタ.
		MasterDataRTD.MASTERDB.UNIT_MASTER,					// ユニットマスタ　
		MasterDataRTD.MASTERDB.PARTY_SKILL_MASTER,			// パーティスキルマスタ　
		MasterDataRTD.MASTERDB.PARTY_SKILL_RANK_MASTER,		// パーティスキルランクマスタ　
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_MASTER,			// アクティブスキルマスタ　
		MasterDataRTD.MASTERDB.ACTIVE_SKILL_RANK_MASTER,	// アクティブスキルランクマスタ　

		MasterDataRTD.MASTERDB.ENEMY_UNIT_MASTER,			// 敵ユニットマスタ

		// クエストの本データ
		MasterDataRTD.MASTERDB.QUEST_MASTER,				// クエストマスタ

		// マルチクエストの敵レベル補正に必要なステータスボーナス
		MasterDataRTD.MASTERDB.SEQUENCE_LOGIN_BONUS_MASTER,		// シーケンシャルログインマスタ
		MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER,				// グローバル定数マスタ

		// チャレンジクエスト情報
		MasterDataRTD.MASTERDB.QUEST_CHALLENGE_MASTER,			// チャレンジクエスト
		MasterDataRTD.MASTERDB.QUEST_CHALLENGE_REWARD_MASTER,	// チャレンジ報酬マスタ

		// パネルスキル
		MasterDataRTD.MASTERDB.PANEL_SKILL_MASTER,			// パネルスキルマスタ　
		MasterDataRTD.MASTERDB.PANEL_SKILL_RANK_MASTER,		// パネルスキルランクマスタ　

		// アクセサリー情報
		MasterDataRTD.MASTERDB.ACCESSORY_MASTER,			// アクセサリーマスタ　

		// 奥義情報
		MasterDataRTD.MASTERDB.LIMIT_SKILL_MASTER,			// 奥義スキルマスタ　
		MasterDataRTD.MASTERDB.LIMIT_SKILL_RANK_MASTER,		// 奥義スキルランクマスタ　

		// 必須AssetBundleマスタ
		MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER,	// ★必須AssetBundleマスタ
		MasterDataRTD.MASTERDB.QUEST_ASSET_BUNDLE_MASTER,	// ★必須AssetBundleマスタ
	};

	// ここから.
	[SerializeField]
	private UIScreenCloud m_ScreenCloud;
	[SerializeField]
	private UIMultiInvite m_Invite;
	/// <summary>
	/// The quest-board helpers and IsPlayingMenuAnim all return early or report idle when this is
	/// left unassigned.
	/// </summary>
	[SerializeField]
	private Animation m_QuestBoradAnim;
	// ここまでインスペクタ接続.

	private UIMainMenu.MENU_MODE m_NextMenuMode;
	/// <summary>
	/// Fetched in LocalReset from m_AnimationObj, and null when that object has no Animation
	/// component. MENU_IN then treats a null value as finished.
	/// </summary>
	private Animation m_RootAnimation;
	/// <summary>
	/// Dialog shared by the tutorial and guide waits. A null value counts as already closed.
	/// </summary>
	private Dialog m_Dialog;
	/// <summary>
	/// Per-master "changed" flags from the hash check, indexed in parallel with MULTIPLAY_MASTERS,
	/// so reordering that array would download the wrong masters. The value is null until
	/// WAIT_CHECK_HASH reads it.
	/// </summary>
	private bool[] m_HashResult;
	/// <summary>
	/// Position of the next flag to scan in WAIT_DOWNLOAD_MASTERDATA1, and the master being saved
	/// in WAIT_DOWNLOAD_MASTERDATA2.
	/// </summary>
	private int m_HashIndex;
	private DateTime m_LastDownloadTimeUTC;	// 時間制限用の保存時刻（UTC）

	protected override void Start()
	{
		base.Start();
		SystemUtility.SetPos_Y( this.gameObject.transform, 0.0f );

		// Set in Start rather than Reset, so the 10-minute download window carries across
		// reopenings of the menu. The distant initial value makes the first visit run the hash
		// check.
		m_LastDownloadTimeUTC = new DateTime( 2000, 1, 1 );
	}
	
	public override void Reset()
	{
		base.Reset();
		// m_BackMode becomes the map the player came from, or the last-used map when they came
		// from anywhere else.
		m_MyMode			= UIMainMenu.MENU_MODE.MULTI_INTRO;
		// ワールドマップで、かつ最終マップからならばワールドマップに戻る.
		switch( MainMenu.Instance.m_BeforeMode )
		{
		case UIMainMenu.MENU_MODE.WORLD_MAP:
		case UIMainMenu.MENU_MODE.FIELD_MAP:
			m_BackMode		= MainMenu.Instance.m_BeforeMode;
			break;
		default:
			m_BackMode		= ClientData.m_useLastMapWorld ? UIMainMenu.MENU_MODE.WORLD_MAP : UIMainMenu.MENU_MODE.FIELD_MAP;
			break;
		}
		m_TitleKey			= "MT_MULTI_INTRO";
		m_UnderMessageKey	= "MS_MULTI_INTRO";
		m_HelpKey			= "MH_MULTI_INTRO";
		m_EnableChangeMenuSE= true;
	}

	/// <summary>
	/// 毎回リセットするパラメータをリセットする
	/// </summary>
	private void LocalReset()
	{
		// Runs from the INITIALIZE state on every entry, so the board is back at its start pose
		// before the in-animation plays.
		SetupQuestBoard();

		m_NextMenuMode		= UIMainMenu.MENU_MODE.MULTI_INTRO;
		m_Dialog			= null;

		m_RootAnimation = null;
		if( null != m_AnimationObj && null != m_AnimationObj.gameObject )
		{
			m_RootAnimation = m_AnimationObj.gameObject.GetComponent<Animation>();
		}
	}

	private void Update()
	{
		if( BaseUpdate() == false ){
			return;
		}

		switch( m_Mode )
		{
		case INITIALIZE:
			LocalReset();
			// 次へ進む.
			m_Mode = WAIT_PREV_MENU_CLOSE;
			break;
		case WAIT_PREV_MENU_CLOSE:
			// 前のメニューアニメーションが終了したら.
			if( 0 == UIMenuCtrl.m_CloseMenuCount ){
				// メニューを開く
				Open();
				// セットアップ.
				bool useLastMap			= ClientData.m_useLastMapWorld;
				// useLastMap is captured before this setup and the disconnect, and written back
				// after them, so the flag keeps the value it had on entry.
				UIFieldMap.Setup( ClientData.m_QuestMultiFieldID, null, null, true, true );
				// マルチプレイ中かもしれないので切断する.
				if( NetworkLib.MatchingManager.inRoom )
				{
					Singleton<MultiplayGameManager>.Instance.DisconnectForcibly();
				}

				UIFieldMap.SetVisible( true );
				UIFieldMap.SetIconAlpha( false );
				UIUtil.SetVisibleUISpecialIcon( false );
				ClientData.m_useLastMapWorld = useLastMap;
					
				// 次へ進む.
				m_Mode = MENU_IN;
			}
			break;
		case MENU_IN:
			// Waits for the root animation if one exists; otherwise it proceeds at once.
			if( (null == m_RootAnimation) || (false == m_RootAnimation.isPlaying) ){
				
				bool isLare		= false;
				bool isPushScreen= false;
				// Only arriving from the world or field map plays the cloud fade-out, and
				// WAIT_IN_ANIMATION then waits for that fade to end.
				switch( MainMenu.Instance.m_BeforeMode )
				{
				case UIMainMenu.MENU_MODE.WORLD_MAP:
					isPushScreen = true;
					break;
				case UIMainMenu.MENU_MODE.FIELD_MAP:
					isPushScreen = true;
					break;
				case UIMainMenu.MENU_MODE.MULTI_FIELD_MAP:
				case UIMainMenu.MENU_MODE.MULTI_ROOM_SELECT:
					// 以下は渡していらないらしい.
					break;
				default:
					isPushScreen = false;
					break;
				}

				if( true == isLare ){
					UIFieldMap.PlayZoomIn( UIFieldMap.eZoomIn.WORLD_TO_FIELD, Vector3.zero );
				} else {
					UIFieldMap.ResetZoom();
				}
				if( isPushScreen ){
					UIScreenCloud.PlayFadeOut();
				}

				// 次へ進む.
				m_Mode = WAIT_IN_ANIMATION;
			}
			break;
		case WAIT_IN_ANIMATION:
			if( (false == UIFieldMap.IsPlaying()) && (true == UIScreenCloud.IsFadeEnd()) ){
				// 次へ進む.
				m_Mode = DOWNLOAD_MASTERDATA;
			}
			break;
		case START_ANIMATION:
			// アニメーションスタート.
			m_Invite.PlayIn();
			PlayQuestBoardIn();
			// 次へ進む.
			m_Mode = WAIT_START_ANIMATION;
			break;
		case WAIT_START_ANIMATION:
			if( false == IsPlayingMenuAnim() ){
				// 次へ進む.
				m_Mode = CHECK_TUTORIAL;
			}
			break;
		case CHECK_TUTORIAL:
			if( false == SaveDataManager.m_MultiplayTutorialFlags[TUTORIAL_INDEX] ){
				UIBase.PlaySE_SELECT();
				m_Dialog = Dialog.Open1B( TUTORIAL_TEXT, "BTN_HAI", true );
				// 次へ進む.
				m_Mode = WAIT_TUTORIAL_DIALOG;
			} else {
				// 次へ進む.
				m_Mode = WAIT_INPUT_FIRST;
			}
			break;
		case WAIT_TUTORIAL_DIALOG:
			if( (null == m_Dialog) || (Dialog.Mode.Deactive == m_Dialog.dmode) ){
				SaveDataManager.m_MultiplayTutorialFlags[TUTORIAL_INDEX] = true;
				m_Dialog	= null;

				// 次へ進む.
				m_Mode	= WAIT_INPUT_FIRST;
			}
			break;

		case DOWNLOAD_MASTERDATA:
			// The minutes are truncated: 9 min 59 s gives 9 and skips the check, while 10 min 0 s
			// gives 10 and checks again.
			TimeSpan timeSpan = ClientData.GetNowTimeUTC() - m_LastDownloadTimeUTC;
			if( (int)timeSpan.TotalMinutes < DOWNLOAD_TIME_LIMIT ){
				// 時間制限未満の場合はダウンロードを省略する.
				m_Mode = START_ANIMATION;
			} else {
				string[] HashArray = SaveDataManager.GetMasterHash( MULTIPLAY_MASTERS );
				// ハッシュチェックを通信で行う
				ComManager.CheckMasterHash( MULTIPLAY_MASTERS, HashArray );

				m_HashResult = null;		// ハッシュチェックの結果が可変配列で入ってくるので、インデックスアクセスのためだけに使う
				m_HashIndex	= 0;			// 可変配列のアクセス用

				// The timer restarts when the request is issued, so re-entering within the window
				// skips the check whatever its outcome.
				m_LastDownloadTimeUTC = ClientData.GetNowTimeUTC();

				// 次へ進む.
				m_Mode = WAIT_CHECK_HASH;
			}
			break;

		case WAIT_CHECK_HASH:
			// ハッシュチェック結果から新規のマスタのリストが帰ってきた場合
			if( ComManager.IsEnd() ){
				// 新規のマスタのリストとして取得に行っているので、１つでも TRUEは新しくGETしているという判定になる
				int MasterHashUpCount = 0;

				// m_HashResult was cleared when the request was sent, so this block reads and
				// counts the flags only on the first finished frame.
				if( m_HashResult == null ){
					m_HashIndex = 0;
					m_HashResult = ComManager.m_MasterHash;

					// Example: flags [false, true, false, true] give a count of 2, which leads to
					// the download loop. A null array or an all-false array goes straight to the
					// animations.
					int MasterHashResultCount = m_HashResult == null ? 0 : m_HashResult.Length;
					for( int i = 0; i < MasterHashResultCount; ++i ){
						if( m_HashResult[i] ){
							++ MasterHashUpCount;
						}
					}
				}

				// 最低1件はダウンロードする必要があるため、先に個数チェック
				if( 0 < MasterHashUpCount && m_HashResult != null ){
					// 次へ進む.
					m_Mode = WAIT_DOWNLOAD_MASTERDATA1;
				} else {
					// ダウンロードするマスタが無いのでアニメ再生へ進む
					m_Mode = START_ANIMATION;
				}
			}
			break;

		case WAIT_DOWNLOAD_MASTERDATA1:
			// マスタの個数分GETに行き、それぞれの通信が終わったか？を2分割しておこなうため、リクエスト前に移動する
			bool abort = true;
			// Searches from m_HashIndex for the next changed master and requests only that one.
			// With [false, true, false, true] it requests 1, then 3, and then finds none at index
			// 4, which triggers the save.
			for( int i = m_HashIndex; i < m_HashResult.Length; ++i ){
				if( m_HashResult[i] ){	// ここを直接書いてもいいが、TweetDataと同じ形式そろえてみた
					// Records the position so WAIT_DOWNLOAD_MASTERDATA2 writes the response under
					// the matching master.
					ComManager.GetMasterDB( MULTIPLAY_MASTERS[i], "0" );
					m_HashIndex = i;
					abort = false;
					break;
				}
			}

			// ファイル更新分が無くなったら通信処理は不要になるのでスキップ
			if( abort ){
				// 次へ進む.
				m_Mode = START_ANIMATION;
				// データのセーブ.
				SaveDataManager.Save();
			} else {
				// 次へ進む.
				m_Mode = WAIT_DOWNLOAD_MASTERDATA2;
			}
			break;

		case WAIT_DOWNLOAD_MASTERDATA2:
			if( true == ComManager.IsEnd() ){
				// マスタデータの書き込み.
				bool isSuccessed		= ClientData.SaveMasterData( MULTIPLAY_MASTERS[m_HashIndex],
																	 ComManager.m_Result,
																	 ComManager.m_ResultBytes,
																	 true );
				// ファイルが無くなるまで繰り返したいので、インデックスは上記で使われているので、同じものを使い回す
				m_HashIndex++;

				// 次へ進む.
				m_Mode = WAIT_DOWNLOAD_MASTERDATA1;
			}
			break;

		case WAIT_INPUT_FIRST:
			// ボタンを有効にする.
			MainMenu.BackEnable( true );
			menuActive	= true;
			// 次へ進む.
			m_Mode = WAIT_INPUT;
			break;
		case WAIT_INPUT:
			// メニュー遷移が要求された.
			if( true == closeRequest && !m_Invite.IsWaitingSNS() ){
				// 行き先によって分ける.
				UIMainMenu.MENU_MODE nextMode = MainMenu.Instance.m_MenuMode;
				// Only the world and field maps get the board out-animation and cloud fade. Every
				// other target closes at once through TO_OTHER_MENU.
				switch( nextMode ){
				// ワールドマップとフィールドマップならば.
				case UIMainMenu.MENU_MODE.WORLD_MAP:
					m_Mode			= TO_WORLDMAP;
					m_NextMenuMode	= UIMainMenu.MENU_MODE.WORLD_MAP;
					break;
				case UIMainMenu.MENU_MODE.FIELD_MAP:
					m_Mode			= TO_FIELDMAP;
					m_NextMenuMode	= UIMainMenu.MENU_MODE.FIELD_MAP;
					break;
				default:
					m_Mode			= TO_OTHER_MENU;
					break;
				}

			} else {
				// Called on every frame in which no exit is taken.
				MainMenu.Instance.UpdateQuestListReset();
			}
			break;
			
		case TO_WORLDMAP:
		case TO_FIELDMAP:
			menuActive				= false;
			m_Invite.PlayOutLeft( false );
			PlayQuestBoardOut();
			UIScreenCloud.PlayFadeIn();
			// メニューアニメーション待ちへ.
			m_Mode = TO_WORLDMAP2;
			break;
		case TO_WORLDMAP2:
			if( false == IsPlayingMenuAnim() ){
				// メニューアニメーション待ちへ.
				m_Mode = TO_WORLDMAP3;
			}
			break;
		case TO_WORLDMAP3:
			if( UIScreenCloud.IsFadeEnd() ){
				UIFieldMap.SetVisible( false );

				// 遷移済みでなければ.
				if( !closeRequest ){
					// メニュー遷移.
					MainMenu.Instance.ChangeMenu( m_NextMenuMode, false );
				}
				Close( true );
				// 終わり.
				m_Mode = END;
			}
			break;
		case TO_MULTI_FIELDMAP:
			menuActive				= false;
			PlayQuestBoardOut();
			m_Mode					= TO_MULTI_FIELDMAP2;
			break;
		case TO_MULTI_FIELDMAP2:
			// Waits for both the board and the invite to stop, using IsPlayingMenuAnim, before
			// handing over to the multiplayer field map.
			if( false == IsPlayingMenuAnim() ){
				// ここで遷移プロシージャを呼び出す.
				MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.MULTI_FIELD_MAP, false );
				
				Close( true );
				// 終わり.
				m_Mode		= END;
			}
			break;
		case TO_MULTI_ROOMSELECT:
			menuActive				= false;
			PlayQuestBoardOut();
			m_Invite.PlayOut( false );
			m_Mode = TO_MULTI_ROOMSELECT2;
			break;
		case TO_MULTI_ROOMSELECT2:
			if( false == IsPlayingMenuAnim() ){
				// ここで遷移プロシージャを呼び出す.
				MainMenu.Instance.ChangeMenu( UIMainMenu.MENU_MODE.MULTI_ROOM_SELECT, false );
	
				Close( true );
				// 終わり.
				m_Mode		= END;
			}
			break;
		case TO_OTHER_MENU:
			menuActive				= false;
			m_Invite.PlayOutLeft( false );
			// Unlike the other exits, this one closes without waiting for the invite's
			// out-animation.
			Close( true );
			// 終わり.
			m_Mode = END;
			break;

		case WAIT_MULTIPLAY_GUIDE:
			// Returns to WAIT_INPUT rather than WAIT_INPUT_FIRST, so the menu stays active while
			// the guide is open and afterwards.
			if( (null == m_Dialog) || (Dialog.Mode.Deactive == m_Dialog.dmode) ){
				m_Dialog = null;
				// 次へ進む.
				m_Mode = WAIT_INPUT;
			}
			break;

		}
	}

	// パターンに該当するアイコンをさがす.
	private string GetPatternIcon( string iconName )
	{
		// The first match wins, checked in the order Scroll, Dragon, Treasure. "DragonTreasure"
		// gives Icon_Dragon, and a name with none of these gives Icon_Document. iconName must not
		// be null, because IndexOf is called on it.
		string[] ICON_KEY = new string[]
		{
			"Icon_Document",
			"Icon_Dragon",
			"Icon_Treasure",
		};
		string ret = ICON_KEY[0];
		if( -1 < iconName.IndexOf("Scroll") ){
			ret = ICON_KEY[0];
		} else if( -1 < iconName.IndexOf("Dragon") ){
			ret = ICON_KEY[1];
		} else if( -1 < iconName.IndexOf("Treasure") ){
			ret = ICON_KEY[2];
		}
		return ret;
	}

	//スタート位置にアニメーションを動かす.
	private void SetupQuestBoard()
	{
		if( null == m_QuestBoradAnim ){ return; }

		// Play, then Sample, then Stop applies the in-clip's first frame at once and leaves the
		// animation stopped, so the board stays at its starting pose until PlayQuestBoardIn.
		m_QuestBoradAnim.Play(ANIM_QUESTBOARD_IN);
		m_QuestBoradAnim.Sample();
		m_QuestBoradAnim.Stop();
	}
	
	//入りアニメーション
	private void PlayQuestBoardIn()
	{
		if( null == m_QuestBoradAnim ){ return; }
		m_QuestBoradAnim.Play(ANIM_QUESTBOARD_IN);
	}
	
	private void PlayQuestBoardOut()
	{
		if( null == m_QuestBoradAnim ){ return; }
		m_QuestBoradAnim.Play(ANIM_QUESTBOARD_OUT);
	}

	// メニューアニメーション中.
	private bool IsPlayingMenuAnim()
	{
		// A missing board counts as idle, so the result then depends only on the invite panel.
		bool board = ( null != m_QuestBoradAnim )	&& m_QuestBoradAnim.isPlaying;
		bool invite = ( null == m_Invite )			|| m_Invite.IsPlaying();

		return ( board || invite );		
	}

	// ホスト申請ボタン.
	public void OnButtonHost()
	{
		if( WAIT_INPUT != m_Mode ){ return; }
		if( m_Invite.IsWaitingSNS() ){ return; }
		UIBase.PlaySE_SELECT();
		// Clears m_EnableChangeMenuSE, which Reset sets true, after the select sound has played
		// here.
		m_EnableChangeMenuSE = false;
		m_Mode = TO_MULTI_FIELDMAP;
		return;
	}

	// ゲスト検索ボタン.
	public void OnButtonGest()
	{
		if( WAIT_INPUT != m_Mode ){ return; }
		if( m_Invite.IsWaitingSNS() ){ return; }
		UIBase.PlaySE_SELECT();
		m_EnableChangeMenuSE = false;
		m_Mode = TO_MULTI_ROOMSELECT;
		return;
	}

	// マルチプレイガイドボタン.
	public void OnButtonGuide()
	{
		if( WAIT_INPUT != m_Mode ){ return; }
		if( m_Invite.IsWaitingSNS() ){ return; }
		UIBase.PlaySE_SELECT();
		// ダイアログを開く.
		string title = GameText.Get("MMM_MULTIPLAY_GUIDE_TITLE");
		string detail = GameText.Get("MMM_MULTIPLAY_GUIDE");
		// While the guide is open, the mode leaves WAIT_INPUT, so other button presses are ignored
		// until WAIT_MULTIPLAY_GUIDE sees the dialog close.
		m_Dialog = Dialog.OpenScroll( title, detail, "BTN_CLOSE", true);
		m_Mode = WAIT_MULTIPLAY_GUIDE;
		return;
	}

}
