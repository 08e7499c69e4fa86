/*
 * Shows a login bonus dialog in one of two modes, a monthly calendar of bonus icons or a
 * seven-step consecutive-login meter, switched with a tab. Open sets the mode and calls Init,
 * which hides the panels and starts the state machine. Update then requests the unit icon
 * downloads and waits for them. It builds the calendar in SetupUI, waits a set number of frames
 * and for any animation to end, then stamps today's icon. ClickOK or ReqestClose plays the close
 * animation, after which Close destroys the built icons, hides the dialog and, unless told
 * otherwise, gives input back to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILoginBonusDialog : MonoBehaviour {

	/// <summary>
	/// One row of the consecutive-login meter; its index in m_ContinuityItems is the day number
	/// minus one, as SetupContinuityBonus reads the master with i + 1.
	/// </summary>
	[System.Serializable]
	public class ContinuityItem
	{
		public UISprite m_Mask;						// 影マスク.
		public UILabel m_Desc;						// 説明文.
		public UISprite m_ImageMono;				// 画像≪透明度.
		public UISprite m_ImageCol;					// 画像≪色情報.
		public Color m_Color;						// 色.

		/// <summary>
		/// Offset of this row's grey image from the first row's grey image, filled in Awake and
		/// used to slide the character sprite along the meter.
		/// </summary>
		[System.NonSerialized] public Vector3 m_OffsetPos = Vector3.zero;		// ドラスケの位置オフセット値.
	};

	// 進捗.
	private enum EPROGRESS{

		/// <summary>
		/// Update moves through these as DOWNLOAD_ASSETBUNDLE, SETUP_UI, WAIT, START_ANIME, UPDATE,
		/// END_ANIME, END and END_AFTER, which is not the declaration order; END_AFTER is the idle
		/// state before Open and after Close.
		/// </summary>
		WAIT = 0,				// 待機.
		START_ANIME,			// アニメーション開始.
		DOWNLOAD_ASSETBUNDLE,	// AssetBundleからのダウンロード指示.
		SETUP_UI,				// UIの生成.
		UPDATE,					// ダイアログが開いている状態			
		END_ANIME,				// ダイアログを閉じるアニメーションの終了待ち
		END,					// 終了

		END_AFTER,				// すでに終了した状態
	};

	[SerializeField] private LoginBonusIcon	m_OriginalButton = null;		// フレーム.
	/// <summary>
	/// Indexed directly by the present type of today's icon in SetupUI, so it needs an entry at
	/// each present type index that occurs.
	/// </summary>
	[SerializeField] private UISprite[] 	m_DetailIconArray = null;		// アイコン画像.
	[SerializeField] private UILabel		m_DetailUnitLevel = null;      	// レベル表示ユニット
	[SerializeField] private UILabel		m_LabelLoginDays = null;		// ログイン日数.
	[SerializeField] private UILabel		m_LabelPresent = null;			// プレゼントラベル.

	[SerializeField] private UIDraggablePanel	m_DraggablePanel = null;		// ドラッグパネル.
	[SerializeField] private GameObject m_Drasuke = null;						// ドラスケ.

	/// <summary>
	/// Saved in Awake so SetupContinuityBonus always places the character relative to its starting
	/// spot instead of moving it further on each open.
	/// </summary>
	private Vector3 m_DrasukeDefaultPos = Vector3.zero;			// ドラスケの位置情報保存用.

	private List<LoginBonusIcon> m_IconList = null;				// アイコンリスト.
	private LoginBonusIcon m_IconActive = null;					// 現在アクティブなアイコン.
	/// <summary>
	/// Frame counter for the WAIT state, reset to zero by Init.
	/// </summary>
	private int 		  m_Count = 0;					// 処理ごとのカウント
	/// <summary>
	/// Drag offset applied by the last SetupUI; it is undone before the new one is applied so
	/// repeated opens do not add up.
	/// </summary>
	private Vector3		  m_beforMove = Vector3.zero ;  // 前の移動量
	/// <summary>
	/// WAIT ends once m_Count exceeds this; m_Count starts at 0, so with 30 the state changes on
	/// the 32nd Update spent in WAIT.
	/// </summary>
	public int			  m_WaitCount = 30 ;			// 待ち時間

	//---- Continuity ----
	public GameObject m_MonthlyTop;		// 月間ログインボーナスのタイトル.
	public GameObject m_ContinuityTop;	// 連続ログインボーナスのタイトル.
	public UILabel m_TabTitle;			// タブオープン時のテキスト.
	public UILabel m_TabButtonText;		// ボタンのテキスト.
	public ContinuityItem[] m_ContinuityItems;	// 連続ログインボーナスのアイテム設定.

	//---- 連続ログインボーナスのメーター部分 ----
	public UILabel m_ContinuityDays;		// 演出用日数.
	public UILabel m_ContinuityEffectNum;	// 演出用数値.

	/// <summary>
	/// Set by ReqestClose and read only in the UPDATE state, so a request made earlier stays
	/// pending until the dialog reaches that state.
	/// </summary>
	private bool m_RequestClose = false;
	//---- Continuity ----

	private EPROGRESS m_eProgress = EPROGRESS.END_AFTER;
	/// <summary>
	/// True while closed; it starts true so IsOpen reports false before the first Open.
	/// </summary>
	private bool	  m_IsEnd = true ;
	public bool		m_ModeMonthly = true;		// true:月間ログインボーナス.

	/// <summary>
	/// When false, Close leaves the main menu tabs disabled and the dialog collider on; ReqestClose
	/// sets it and Init resets it to true.
	/// </summary>
	private bool m_RestoreInput = true;

	/**
	 * 初期化.
	 */
 	private void Init()
	{
		m_Count = 0;

		m_IsEnd = false;

		m_RequestClose = false;
		m_RestoreInput = true;

		// The hierarchy is activated first because Update only runs while the object is active.
		base.gameObject.SetActiveRecursively(true);

		// ドロアブルパネルに対するコンポーネント
		UIPanel panel;

		// 生成前にコンポーネントを切る
		panel = base.gameObject.GetComponent<UIPanel>();
		if(panel != null)
		{
			// Panels stay disabled until SetupUI enables them, so nothing is drawn while icons
			// download.
			panel.enabled = false;
		}

		// ドラッグパネルのコンポーネントを切る
		if(m_DraggablePanel != null)
		{
			panel = m_DraggablePanel.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.enabled = false;
			}
		}

		if(m_Drasuke != null)
		{
			m_Drasuke.SetActive(false);
		}

		// Starts the state machine; the next Update issues the icon download request.
		m_eProgress = EPROGRESS.DOWNLOAD_ASSETBUNDLE;

		// If Close runs here, it sets END_AFTER and so overrides the state set just above.
		if(ClientData.m_MonthlyLoginBonusMaster == null)
		{
			// マスターデータが登録されていない場合、
			// アイコンが生成できないので終了.
			Close();
			return;
		}

		//---- Continuity ----
		UpdateTab();
		SetupContinuityBonus();

		m_MonthlyTop.gameObject.SetActive(m_ModeMonthly);
		m_ContinuityTop.gameObject.SetActive(!m_ModeMonthly);
		//---- Continuity ----
	}

	/**
	 * オープン.
	 */
	public void Open(bool isMonthly)
	{
		// 連続ログインモードかどうか.
		m_ModeMonthly = isMonthly;
		
		// Called before Init so the reset happens before any icon of this opening is created.
		LoginBonusIcon.ClearRandom();

		Init();

		if(MainMenu.Instance)
		{
			// Disables the main menu tabs and turns on the dialog collider; Close undoes both
			// unless m_RestoreInput is false.
			MainMenu.Instance.SetTabActive(false);
		}
		ResidentManager.SetDialogCollider(true);
	}

	/**
	 * UIのセットアップ.
	 */
	private void SetupUI()
	{
		// コンポーネントを有効にする.
		UIPanel panel = base.gameObject.GetComponent<UIPanel>();
		if(panel != null)
		{
			panel.enabled = true ;
		}
		if(m_DraggablePanel != null)
		{
			panel = m_DraggablePanel.GetComponent<UIPanel>();
			if(panel != null)
			{
				panel.enabled = true;
			}
		}
		if(m_Drasuke != null)
		{
			m_Drasuke.SetActive(true);
		}

		// login_days is compared with each entry's day of month: icons up to it count as
		// collected, and the one equal to it is today's.
		int login_days = ClientData.m_PlayerLogin.login_days;
		DateTime dt = ClientData.m_PlayerLoginTime;
		bool isNext = false;

		// The capacity is only a hint; entries from other months are skipped, so the list may hold
		// fewer icons.
		m_IconList = new List<LoginBonusIcon>( ClientData.m_MonthlyLoginBonusMaster.Length );

		// マスター分生成.
		for(int i = 0 ; i < ClientData.m_MonthlyLoginBonusMaster.Length ; i++)
		{
			// "day":"2013-06-8"
			string str = ClientData.m_MonthlyLoginBonusMaster[i].day;

			panel = base.gameObject.GetComponent<UIPanel>();
			panel.enabled = true ;

			// The string is split at its first two dashes as year-month-day; with dashes at 4 and
			// 7 the month is characters 5 to 6 and the day is everything after 7.
			int d1 = str.IndexOf('-');
			int d2 = str.IndexOf('-', d1 + 1);

			// 月日情報取得
			string month_str = str.Substring(d1+1, d2-d1-1);
			string day_str   = str.Substring(d2+1);

			int month=0;
			int day=0;
			bool flag = true;
			flag &= Int32.TryParse(month_str, out month);
			flag &= Int32.TryParse(day_str, out day);

			// An entry whose month or day does not parse is skipped without an icon.
			if(!flag) {
				continue;
			}

			// Only entries in the month of the player's login time are shown.
			if(dt.Month != month) {
				continue;
			}

			// Records that at least one icon was built; if none was, the detail area is hidden
			// after the loop.
			isNext = true;

			// アクティブかどうか.
			bool isActive = (day == login_days && m_ModeMonthly == true);

			// 生成.
			LoginBonusIcon icon = GameObject.Instantiate(m_OriginalButton, Vector3.zero, Quaternion.identity) as LoginBonusIcon;
				
			// Each copy goes under the template's parent so the grid repositioned later lays it
			// out with the others.
			icon.transform.parent        = m_OriginalButton.transform.parent;
			icon.transform.localPosition = Vector3.zero;
			icon.transform.localScale    = Vector3.one;

			bool isLogin = day <= login_days;	// ログイン済み？

			icon.Init(ClientData.m_MonthlyLoginBonusMaster[i], month, day, isLogin, isActive);

			// Today's entry fills the detail area: all detail icons are hidden, then the one at
			// the present type index is shown.
			if(day == login_days )
			{
				// In continuity mode m_IconActive stays null, so START_ANIME plays no stamp.
				if(m_ModeMonthly)
				{
					m_IconActive = icon;
				} else
				{
					m_IconActive = null;
				}
				m_LabelPresent.text = icon.GetPresentText();

				for(int j=0;j<m_DetailIconArray.Length;j++)
				{
					if(m_DetailIconArray[j])
					{
						m_DetailIconArray[j].gameObject.SetActiveRecursively(false);
					}
				}

				m_DetailUnitLevel.gameObject.active = false;
				m_DetailIconArray[icon.m_PresentType].gameObject.SetActiveRecursively(true);

				switch( icon.m_PresentType )
				{
				// Type 4 is a unit: its sprite comes from the unit master with the fire attribute
				// and a fixed level label; the other listed types need no extra setup.
				case 4:
				{
					// ユニット.
					string unit_icon_name = ClientData.GetUnitMasterRecord(icon.m_PresentParam).icon_name;
					Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite(m_DetailIconArray[icon.m_PresentType],unit_icon_name,PlayerUnitData.UnitAttribute.FIRE);
					m_DetailUnitLevel.gameObject.active = true;
					m_DetailUnitLevel.text = "Lv.1";
				}
					break;
				case 1:
					break;
				case 2:
					break;
				case 3:
					break;
				}
			}

			m_IconList.Add(icon);
		}

		if(!isNext)
		{
			for(int i=0;i<m_DetailIconArray.Length;i++)
			{
				if(m_DetailIconArray[i])
				{
					m_DetailIconArray[i].gameObject.SetActive(false);
				}
			}

			if(m_DetailUnitLevel != null)
			{
				m_DetailUnitLevel.gameObject.SetActive(false);
			}
			if(m_LabelPresent != null)
			{
				m_LabelPresent.gameObject.SetActive(false);
			}
		}

		// The template itself is hidden after copying so only the copies appear in the grid.
		m_OriginalButton.gameObject.SetActiveRecursively(false);

		// リポジション.
		UIGrid grid = (m_OriginalButton.transform.parent).GetComponent<UIGrid>();
		if(grid)
		{
			grid.Reposition();
		}

		// ログイン日数セット
		m_LabelLoginDays.text = login_days.ToString();

		// 位置調整.
		Vector3 v = new Vector3(0, 100*( (login_days - 1) / 5), 0);
		// The previous offset is reversed first so the panel ends at v however many times the
		// dialog was opened.
		m_DraggablePanel.MoveRelative(-m_beforMove);
		m_DraggablePanel.MoveRelative(v);
		m_beforMove = v;

		// スケール調整.
		base.gameObject.transform.localScale = Vector3.one;
	}

	/**
	 * アイコンを開放する.
	 */
	public void ReleaseIcon()
	{
		if(m_IconList != null)
		{
			for(int i = 0 ; i < m_IconList.Count ; i++)
			{
				// Destroys the copies built by SetupUI; the template is not in the list.
				GameObject.Destroy(m_IconList[i].gameObject);
			}

			m_IconList.Clear();
			// With the list set to null, a second call does nothing.
			m_IconList = null;
			m_IconActive = null;
		}
	}

	/**
	 * アウェイク.
	 */
	private void Awake()
	{
		// ドラスケの位置情報保存.
		if(m_Drasuke != null)
		{
			m_DrasukeDefaultPos = m_Drasuke.transform.position;
		}

		if(m_ContinuityItems != null && m_ContinuityItems.Length > 0)
		{
			int iItem = m_ContinuityItems.Length;
			// All offsets are relative to the first row's grey image, so row 0 gets zero.
			Vector3 def = m_ContinuityItems[0].m_ImageMono.transform.position;

			for(int i = 0; i < iItem; ++i)
			{
				ContinuityItem info = m_ContinuityItems[i];
				if(info.m_ImageMono != null)
				{
					info.m_OffsetPos = info.m_ImageMono.transform.position - def;
				}
				else
				{
					// Rows without a grey image get zero offset.
					info.m_OffsetPos = Vector3.zero;
				}
			}
		}
	}

	/**
	 * フレーム更新.
	 */
	private void Update()
	{
		// Without the main menu, the dialog closes itself if open and the state machine does not
		// run.
		if(!MainMenu.Instance)
		{
			// 外部的に終了された場合はダイアログを破棄する.
			if(IsOpen())
			{
				Close();
			}

			return ;
		}

		switch(m_eProgress)
		{
		case EPROGRESS.DOWNLOAD_ASSETBUNDLE :
			{
				// アイコンのダウンロード要求.
				Singleton<IconAssetBundleManager>.Instance.SetRequestUnitIconByLoginBonus();	// 要求.
				m_eProgress = EPROGRESS.SETUP_UI;
			}
			break ;
		case EPROGRESS.SETUP_UI:
			{
				// SetupUI runs only once loading has finished, so the unit icon sprites exist when
				// the calendar is built.
				if( !Singleton<IconAssetBundleManager>.Instance.IsLoading())
				{
					// アイコンのダウンロードが終わったのでUI生成.
					SetupUI();

					if(!m_ModeMonthly)
					{
						// Only continuity mode plays the open animation here; START_ANIME then
						// proceeds once no animation is playing.
						GetComponent<Animation>().Play("dialog_open");
					}
					m_eProgress = EPROGRESS.WAIT;
				}
			}
		break ;
		case EPROGRESS.WAIT:
			{
				// 一定の時間待って.
				if(m_WaitCount < m_Count)
				{
					m_eProgress = EPROGRESS.START_ANIME;
				}
				m_Count++;
			}
			break ;
		case EPROGRESS.START_ANIME:
			{
				// アニメーションが終了していたら.
				if(!GetComponent<Animation>().isPlaying)
				{
					m_eProgress = EPROGRESS.UPDATE;

					// アクティブアイコン.
					if(m_IconActive)
					{
						// Today's icon gets its stamp only after the open animation has finished.
						m_IconActive.PlayStump();
					}
				}
			}
		break ;
		case EPROGRESS.UPDATE:
			// Close requests are acted on only here; StartClose does nothing while an animation
			// plays, and since the flag stays set, it is tried again each frame.
			if(m_RequestClose)
			{
				StartClose(false);
				break;
			}
			break ;
		case EPROGRESS.END_ANIME:
			{
				// 終了アニメーション側が終了するのを待っている.
				if(!GetComponent<Animation>().isPlaying)
				{
					// END adds one frame before Close runs.
					m_eProgress = EPROGRESS.END;
				}
			}
			break ;
		case EPROGRESS.END:		// 終了.
			{
				Close();
			}
			break ;
		case EPROGRESS.END_AFTER:
			break ;
		}
	}

	/// <summary>
	/// Queues a close for the UPDATE state; pass false to keep the main menu input disabled after
	/// the dialog closes.
	/// </summary>
	public void ReqestClose(bool restoreInput = true)
	{
		m_RequestClose = true;
		m_RestoreInput = restoreInput;
	}

	/*
	 * OKボタンのイベント.
	 */
	public void ClickOK()
	{
		// Unlike ReqestClose, this starts closing at once with the OK sound, whatever the state,
		// but does nothing while an animation plays.
		StartClose(true);
	}

	/*
	 * 終了時の再生.
	 */
	private void StartClose(bool closeSE)
	{
		// Ignored while any animation plays so the close animation does not start over another
		// one; Update then waits in END_ANIME for it to finish.
		if( !GetComponent<Animation>().isPlaying)
		{
			if(closeSE && Singleton<SoundManager>.Instance != null)
			{
				Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
			}

			m_eProgress = EPROGRESS.END_ANIME;

			GetComponent<Animation>().Play("dialog_close");		
		}
	}

	public bool IsOpen()
	{
		return !m_IsEnd;
	}

	//---- Common Method. ----
	//---- Continuity ----
	/**
	 * 連続ログインボーナスのセットアップ.
	 */
	private void SetupContinuityBonus()
	{
		if(m_ContinuityItems != null)
		{
			int iItemMaster = m_ContinuityItems.Length;

			// 連続ログインボーナスの項目の総数は 7 日分なので固定で設定.
			int iItem = 7;

			int iLogin = ClientData.m_ComPlayerData.sequence_login_days;
			Vector3 posReal = Vector3.zero;

			// Rows beyond seven or beyond the array are left untouched.
			for(int i = 0; i < iItemMaster && i < iItem; ++i)
			{
				ContinuityItem info = m_ContinuityItems[i];

				// ログイン済みかどうか.
				bool isLogin = (i < iLogin);

				// 連続ログインボーナスマスターから取得.
				// 0存在しないので+1で取得.
				MasterDataRTD.SequenceLoginBonusMaster m = ClientData.GetSequenceLoginBonusMaster(i + 1);
				if(m != null)
				{
					// 説明文は、マスターから取得.
					info.m_Desc.text = m.text;
				}

				if(info.m_ImageMono != null)
				{
					// With no colour image, the grey image is tinted with m_Color once reached and
					// stays white otherwise; with one, the two images are swapped.
					if(info.m_ImageCol == null)
					{
						// アイコンはまだグレー.
						info.m_ImageMono.color = (isLogin == false) ? Color.white : info.m_Color;
					}
					else if(info.m_ImageCol != null)
					{
						// 取得済みなので、表示非表示のみで実現.
						info.m_ImageMono.enabled = !isLogin;
						info.m_ImageCol.enabled  =  isLogin;
					}

					if(isLogin)
					{
						// Keeps the offset of the last reached row; with 3 days that is row 2, and
						// with 0 days it stays zero, so the character sits at its saved position.
						posReal = info.m_OffsetPos;
					}
				}

				// マスク設定.
				if(info.m_Mask != null)
				{
					info.m_Mask.enabled = !isLogin;
				}
			}

			// ドラスケの位置を調整.
			if(m_Drasuke != null)
			{
				Vector3 pos = m_DrasukeDefaultPos;
				// Only x moves, and always from the position saved in Awake, so repeated setups do
				// not drift.
				pos.x = pos.x + posReal.x;
				m_Drasuke.transform.position = pos;
			}

			// アイテムのメーター部分に、ログインした日数を表示.
			if(m_ContinuityDays != null)
			{
				m_ContinuityDays.text = iLogin.ToString();
			}

			// 演出用の数値を表示.
			if(m_ContinuityEffectNum != null)
			{
				m_ContinuityEffectNum.text = iLogin.ToString();
			}
		}
	}

	/**
	 * タブの表示更新.
	 */
	private void UpdateTab()
	{
		if(m_MonthlyTop != null)
		{
			m_MonthlyTop.SetActive(m_ModeMonthly);
			
			// リポジション.
			UIGrid grid = (m_OriginalButton.transform.parent).GetComponent<UIGrid>();
			if(grid)
			{
				grid.Reposition();
			}
		}

		if(m_ContinuityTop != null)
		{
			m_ContinuityTop.SetActive(!m_ModeMonthly);
		}

		if(m_TabTitle != null)
		{
			// テキスト.
			m_TabTitle.text = GameText.Get((m_ModeMonthly == false) ? "LOGINBONUS_CONTINUITY_1" : "LOGINNONUS_MONTHLY_1");
		}

		if(m_TabButtonText != null)
		{
			// テキスト.
			m_TabButtonText.text = GameText.Get((m_ModeMonthly == false) ? "LOGINBONUS_MONTHLY_S" : "LOGINBONUS_CONTINUITY_S");
		}
	}

	/**
	 * タブが変更されたとき.
	 */
	public void OnChange()
	{
		// Only the tab visuals change here; neither the calendar icons nor the meter are rebuilt.
		m_ModeMonthly = !m_ModeMonthly;
		
		Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

		// タブ情報の更新.
		UpdateTab();
	}
	//---- Continuity ----

	/**
	 * ダイアログを閉じる.
	 */
	public void Close()
	{		
		this.ReleaseIcon();

		// Hiding the hierarchy stops Update until the next Open.
		base.gameObject.SetActiveRecursively(false);

		m_RequestClose = false;
		m_IsEnd = true;

		if(m_RestoreInput)
		{
			if(MainMenu.Instance)
			{
				MainMenu.Instance.SetTabActive(true);
			}
			ResidentManager.SetDialogCollider(false);
		}

		m_eProgress = EPROGRESS.END_AFTER;
	}
}
