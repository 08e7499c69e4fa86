/*
 * Runs the unit library screen as a state machine that advances one step per frame in Update. If
 * no unit collection is held locally it requests one from the server. It then works out which unit
 * icon atlas bundles and unit asset bundles are needed, downloads them one per pass while a
 * progress count is shown, saves them, and switches every menu controller into library mode. The
 * current state is the static m_UpdateStep, so static helpers such as UnitLibrary can redirect the
 * flow. Download states poll AssetBundleLoader.singlePhase, and every failure path ends in
 * DL_ERROR, which shows a dialog and fades back to the title scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MasterDataRTD;
using CommunicationRTD;
using static GlobalDefines;
using ApplicationRTD;

public class UnitViewModeMenu : UIBase
{
	/// <summary>
	/// States in the order Update normally walks them. Each *_DL state starts work and each
	/// *_DL_FINISH state polls for its outcome. UNIT_LIBRARY and UNIT_DETAIL are idle states that
	/// are left only through the public click handlers.
	/// </summary>
	public enum E_STATE
	{
		NONE,
        INIT,						//初期化
        UNIT_COLLECTION_DL,		    //ユニットコレクションリストDL
        UNIT_COLLECTION_DL_FINISH,  //ユニットコレクションリストDL終了
        UNIT_MASTER_DL,             //ユニットマスタリストDL
        UNIT_MASTER_DL_FINISH,      //ユニットマスタリストDL終了
        ICON_ATLAS_DL_START,        //アイコンアトラスDL
        ICON_ATLAS_DL,              //アイコンアトラスDL
        ICON_ATLAS_DL_FINISH,       //アイコンアトラスDL
        UNIT_ASSET_BUNDLE_DL_START,	//ユニットアセットバンドルDL
        UNIT_ASSET_BUNDLE_DL,		//ユニットアセットバンドルDL
        UNIT_ASSET_BUNDLE_DL_FINISH,//ユニットアセットバンドルDL
		ALL_ASSET_DL_FINISH,		//全ユニットアセットバンドルDL終了
        OPEN_UNIT_LIBRARY,          //ユニット図鑑を開く
		WAIT_TOUCH,					//まち
		FADE_IN,					//フェードイン
        UNIT_DETAIL,                //ユニット詳細
		UNIT_LIBRARY,				//ユニット図鑑
		DL_ERROR,					//ダウンロードエラー
        LOST_SERVER,                //サービス終了画面
		WAIT_TITLE_BACK,			//タイトルに戻るまち
	}

    /// <summary>
    /// Static so that static members like UnitLibrary can change the flow. Start sets it back to
    /// INIT each time the screen starts.
    /// </summary>
    public static E_STATE m_UpdateStep = E_STATE.INIT;
    public UIMainMenu.MENU_MODE m_CurrentMode = UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY;
    /// <summary>
    /// Text key that ClickMenuTitle_Help shows. UnitDetail switches it to the detail help key and
    /// UnitLibrary restores the library key.
    /// </summary>
    static String m_HelpKey = "MH_ETC_ZUKAN";

	Dialog m_Dialog;

    public static UnitViewModeMenu Instance;
    /// <summary>
    /// The static helpers below act on this Instance and return early while it is null.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

	/// <summary>
	/// Passed as the timeout argument to both download coroutines.
	/// </summary>
	float TIME_OUT = 60f;

	//メニューのリスト
	public UIMenuCtrl[] m_MenuCtrls;

	public MessageScroll m_UnderMessage;
    [SerializeField]
    UIPanel m_MenuTitle;
    [SerializeField]
    Transform m_MenuTitleArrowScale;
    [SerializeField]
    Transform m_MenuTitleLabelTrans;
    [SerializeField]
    UILabel m_TitleLabel;
    [SerializeField]
    Transform m_IconTabbar;
    [SerializeField]
    Transform m_BgTrans;
    [SerializeField]
    Transform m_ScreenTrans;
    [SerializeField]
    GameObject m_HelpButton;
    
    /// <summary>
    /// Key of the dialog opened in DL_ERROR. Start resets it to the download-error key. Only the
    /// refund-end-day branch in UNIT_COLLECTION_DL switches it to the lost-server key.
    /// </summary>
    String m_DialogKey = "DLG_ERR_LIBRARY_DOWNLOAD";
    readonly String OPEN_DL_ERROR_DIALOG = "DLG_ERR_LIBRARY_DOWNLOAD";
    readonly String OPEN_LOST_SERVER_DIALOG = "DLG_ERR_SERVER_LOST";
    
	/// <summary>
	/// Filled by CalcLoadNumUnitLibraryData and walked in order by m_AssetBundleIndex. The same
	/// index serves both the icon phase and the unit phase, and each phase sets it back to 0 before
	/// it starts.
	/// </summary>
	int[] m_NeedUnitAssetBundleIds;
    int[] m_NeedUnitIconAssetBundleIds;

	int m_AssetBundleIndex;
	/// <summary>
	/// Total shown after the slash in the loading message. It is the sum of both ID array lengths,
	/// so 5 unit bundles and 3 icon atlases give 8.
	/// </summary>
	int m_MaxLoadItemNum;				//アセットバンドルのロードする数
	int m_NowLoadItemNum;				//アセットバンドルのロード済みの数

    bool m_HelpButtonEnable = true;

	/// <summary>
	/// When both fields are set, UNIT_ASSET_BUNDLE_DL_FINISH saves the data locally and then clears
	/// them back to -1 and null.
	/// </summary>
	public int m_LoadBundleID = -1;		//単体DL用、DLしたアセットバンドルID
	public byte[] m_LoadByteData;		//単体DL用、DLしたアセットバンドルデータ

	/// <summary>
	/// Static; LoadUnitAssetBundle sets it to false before starting each unit bundle download.
	/// </summary>
	public static bool m_IsDownLoadSucces;			//一時的にDLが成功したかどうかのフラグ


    void Start()
    {
        // On the iPhone 5 layout, the direct children of the title panel move up by 88 and the tab
        // bar moves down by 88. The background and screen transforms also get new Y positions and
        // heights.
        if (SystemUtility.is_iPhone5_Display())
        {
            Transform[] tra = m_MenuTitle.gameObject.transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < tra.Length; ++i)
            {
                if (tra[i].transform.parent == m_MenuTitle.transform)
                {
                    SystemUtility.MovePos_Y(tra[i], 88);
                }
            }

            SystemUtility.MovePos_Y(m_IconTabbar.gameObject.transform, -88);

            SystemUtility.SetPos_Y(m_BgTrans, -11);
            SystemUtility.SetScal_Y(m_BgTrans, 982);

            SystemUtility.SetPos_Y(m_ScreenTrans, 568);
            SystemUtility.SetScal_Y(m_ScreenTrans, 1136);
        }

        // Static flag on UIMenuCtrl, set before the controllers are reset below.
        UIMenuCtrl.m_Initialized = true;

        for (int i = 0; i < m_MenuCtrls.Length ; i++)
		{
			if(m_MenuCtrls[i] == null)
			{
				continue;
			}

			// Each non-null controller gets this menu as its parent UI and is activated and reset.
			// Init deactivates them again on the first Update.
			m_MenuCtrls[i].GetComponent<UIBase>().parentUI = this;
			m_MenuCtrls[i].SetActive(true);
			m_MenuCtrls[i].Reset();
		}

        m_DialogKey = OPEN_DL_ERROR_DIALOG;
        m_AssetBundleIndex = 0;
        m_UpdateStep = E_STATE.INIT;
    }

	/// <summary>
	/// Runs once from the INIT state. It hides every controller, drops pending open and close
	/// requests, and forgets the needed IDs so that CalcLoadNumUnitLibraryData rebuilds them.
	/// </summary>
	void Init()
	{
		for (int i = 0; i < m_MenuCtrls.Length ; i++)
		{
			if (m_MenuCtrls[i] == null)
			{
				continue;
			}

			m_MenuCtrls[i].SetActive(false);
			m_MenuCtrls[i].openRequest = false;
			m_MenuCtrls[i].closeRequest = false;
		}

		m_MaxLoadItemNum = 0;
		m_NeedUnitAssetBundleIds = null;
        m_NeedUnitIconAssetBundleIds = null;

        m_UnderMessage.Message.text = GameText.Get("MS_ETC_ZUKAN");
        m_UnderMessage.InitScroll();
    }

	/// <summary>
	/// Handles exactly one case per frame. Coroutines and dialogs started here are polled on later
	/// frames instead of being awaited.
	/// </summary>
	void Update()
	{
		switch(m_UpdateStep)
		{
		case E_STATE.NONE:
			break;
        case E_STATE.INIT://初期化
            Init();
            m_UpdateStep = E_STATE.UNIT_COLLECTION_DL;
            break;
        case E_STATE.UNIT_COLLECTION_DL://ユニットコレクションリストDL
            // A null or empty local collection means it must be fetched. After the refund end day
            // no request is made and the lost-server dialog is shown instead.
            if (SaveDataManager.m_LocalKeep_UnitCollection == null || SaveDataManager.m_LocalKeep_UnitCollection.Length == 0)
            {
                if (ResidentManager.IsRefundEndDay())
                {
                    m_DialogKey = OPEN_LOST_SERVER_DIALOG;
                    m_UpdateStep = E_STATE.DL_ERROR;
                }
                else
                {
                    StartCoroutine(Singleton<ComManager>.Instance.GetUnitLibraryData());
                    m_UpdateStep = E_STATE.UNIT_COLLECTION_DL_FINISH;
                }
            }
            else
            {
                // This flag is set and saved in ALL_ASSET_DL_FINISH, so once everything has
                // loaded, later visits go straight to opening the library.
                if (SaveDataManager.m_UnitLibraryDataAllLoaded)
                {
                    m_UpdateStep = E_STATE.OPEN_UNIT_LIBRARY;
                }
                else
                {
                    CalcLoadNumUnitLibraryData();
                    m_UpdateStep = E_STATE.UNIT_MASTER_DL;
                }
            }
            break;
        case E_STATE.UNIT_COLLECTION_DL_FINISH://ユニットコレクションリストDL終了
            // Waits until ComManager reports it has ended. Success needs both no error and a
            // non-null collection; anything else goes to DL_ERROR.
            if (ComManager.IsEnd())
            {
                if (ComManager.m_LastError == ErrorType.NONE)
                {
                    //取得成功
                    if (SaveDataManager.m_LocalKeep_UnitCollection != null)
                    {
                        CalcLoadNumUnitLibraryData();
                        m_UpdateStep = E_STATE.UNIT_MASTER_DL;
                    }
                    else
                    {
                        m_UpdateStep = E_STATE.DL_ERROR;
                    }
                }
                else
                {
                    m_UpdateStep = E_STATE.DL_ERROR;
                }
            }
            break;
        // This state and the next one do no work; each just advances on the following frame.
        case E_STATE.UNIT_MASTER_DL://ユニットマスタリストDL
            m_UpdateStep = E_STATE.UNIT_MASTER_DL_FINISH;
            
            break;
        case E_STATE.UNIT_MASTER_DL_FINISH://ユニットマスタリストDL終了

            m_UpdateStep = E_STATE.ICON_ATLAS_DL_START;
            break;
        case E_STATE.ICON_ATLAS_DL_START://アイコンアトラスDL

            if (SaveDataManager.m_LocalKeep_UnitCollection != null)
			{
                // If the local icon bundle count equals two less than the needed ID count, that
                // count is added to progress and the icon phase is skipped. Otherwise all unit
                // icon bundles are unloaded and loading restarts from index 0.
                if (SaveDataManager.m_LocalKeep_UnitIconAssetBundleData.Count == m_NeedUnitIconAssetBundleIds.Length - 2) 
				{
                    UpdateLoadingMessage(SaveDataManager.m_LocalKeep_UnitIconAssetBundleData.Count);
                    m_UpdateStep = E_STATE.UNIT_ASSET_BUNDLE_DL_START;
				}
				else
				{
					m_AssetBundleIndex = 0;
                    Singleton<AssetBundleLoader>.Instance.UnloadAssetBundleAllUnitIcon(false);
                    m_UpdateStep = E_STATE.ICON_ATLAS_DL;
				}
			}
			else
			{
                m_UpdateStep = E_STATE.DL_ERROR;
			}

            break;
        case E_STATE.ICON_ATLAS_DL://アイコンアトラスDLスタート

            LoadUnitIconAssetBundle();

            break;
        case E_STATE.ICON_ATLAS_DL_FINISH://アイコンアトラスDLフィニッシュ

            // Waits while the loader is in any phase other than FINISH, ERROR or TIME_OUT.
            switch(Singleton<AssetBundleLoader>.Instance.singlePhase)
			{
            case AssetBundleLoader.E_LOAD_STEP.FINISH:
                {
                    UpdateLoadingMessage(1);
                    //全部終了
                    if (SaveDataManager.m_LocalKeep_UnitCollection != null && m_NeedUnitIconAssetBundleIds != null && m_AssetBundleIndex >= m_NeedUnitIconAssetBundleIds.Length - 1)
                    {
                        //アトラスDLフラグ（最後）
                        bool saveSucceed = SaveDataManager.SaveUnitIconAssetBundle_Local();

                        if (!saveSucceed)
                        {
                            m_UpdateStep = E_STATE.DL_ERROR;
                            // This break leaves only the inner switch. The state has already been
                            // set to DL_ERROR.
                            break;
                        }

                        m_NeedUnitIconAssetBundleIds = null;
                        m_UpdateStep = E_STATE.UNIT_ASSET_BUNDLE_DL_START;
                    }
                    //まだDLしていないものがある
                    else
                    {
                        // Before moving past indices 0, 4, 8 and so on, unused assets are unloaded
                        // and a garbage collection runs, so memory is trimmed about every fourth
                        // atlas.
                        if (m_AssetBundleIndex % 4 == 0)
                        {
                            Resources.UnloadUnusedAssets();
                            Util.GcCollect();
                        }

                        m_AssetBundleIndex++;
                        m_UpdateStep = E_STATE.ICON_ATLAS_DL;
                    }
                }
                break;
			case AssetBundleLoader.E_LOAD_STEP.ERROR:
			case AssetBundleLoader.E_LOAD_STEP.TIME_OUT:
				{
					//エラー勝手に状況でエラーが出た
                    m_UpdateStep = E_STATE.DL_ERROR;
				}
				break;
			}
			break;
		case E_STATE.UNIT_ASSET_BUNDLE_DL_START://アセットバンドルDL

			if(SaveDataManager.m_LocalKeep_UnitCollection != null)
			{
                // Equal counts mean every needed unit bundle is already held locally, so that
                // count is added to progress and the library opens without downloading.
                if (SaveDataManager.m_LocalKeep_UnitAssetBundleData.Count == m_NeedUnitAssetBundleIds.Length)
				{
                    UpdateLoadingMessage(SaveDataManager.m_LocalKeep_UnitAssetBundleData.Count);
                    m_UpdateStep = E_STATE.OPEN_UNIT_LIBRARY;
				}
				else
				{
					m_AssetBundleIndex = 0;
                    // Unloads player unit assets before the unit bundles are downloaded from index
                    // 0.
                    Singleton<AssetBundleLoader>.Instance.UnloadAsset_PlayerUnit(false);
					m_UpdateStep = E_STATE.UNIT_ASSET_BUNDLE_DL;
				}
			}
			else
			{
                m_UpdateStep = E_STATE.DL_ERROR;
			}
			break;
		case E_STATE.UNIT_ASSET_BUNDLE_DL:		//アセットバンドルDLスタート
                LoadUnitAssetBundle();
			break;

		case E_STATE.UNIT_ASSET_BUNDLE_DL_FINISH://アセットバンドルDLフィニッシュ

			switch(Singleton<AssetBundleLoader>.Instance.singlePhase)
			{
			case AssetBundleLoader.E_LOAD_STEP.FINISH:
				{
					UpdateLoadingMessage(1);
					
					//単体DLしたものがまだセーブされていない
					if(m_LoadBundleID != -1 && m_LoadByteData != null)
					{
						// If saving fails, the method returns at once and the ID and bytes are not
						// cleared.
						bool saveSucceed = SaveDataManager.SaveUnitAssetBundleOne_Local(m_LoadBundleID, m_LoadByteData);

                        if (!saveSucceed)
                        {
                            m_UpdateStep = E_STATE.DL_ERROR;
                            return;
                        }

						m_LoadBundleID = -1;
						m_LoadByteData = null;
					}

					//全部終了
					if(SaveDataManager.m_LocalKeep_UnitCollection != null && m_NeedUnitAssetBundleIds != null && m_AssetBundleIndex >= m_NeedUnitAssetBundleIds.Length - 1)
					{
						m_UpdateStep = E_STATE.ALL_ASSET_DL_FINISH;
					}
					//まだDLしていないものがある
					else
					{
						m_AssetBundleIndex++;
						m_UpdateStep = E_STATE.UNIT_ASSET_BUNDLE_DL;
					}
				}
				break;
			case AssetBundleLoader.E_LOAD_STEP.ERROR:
			case AssetBundleLoader.E_LOAD_STEP.TIME_OUT:
				{
					//エラー勝手に状況でエラーが出た
					m_UpdateStep = E_STATE.DL_ERROR;
				}
				break;
			}
			break;
		
		// Pins the progress display to max/max and saves the collection. It then clears and nulls
		// both local bundle stores, frees unused memory, and records and saves the all-loaded flag
		// so later visits skip downloading.
		case E_STATE.ALL_ASSET_DL_FINISH://全ユニットアセットバンドルDL終了
			SetLoadingMessage(m_MaxLoadItemNum, m_MaxLoadItemNum);

			SaveDataManager.SaveUnitCollection();

			SaveDataManager.m_LocalKeep_UnitAssetBundleData.Clear();
			SaveDataManager.m_LocalKeep_UnitAssetBundleData = null;

            SaveDataManager.m_LocalKeep_UnitIconAssetBundleData.Clear();
            SaveDataManager.m_LocalKeep_UnitIconAssetBundleData = null;
            
			Resources.UnloadUnusedAssets();
			Util.GcCollect();
						
			SaveDataManager.m_UnitLibraryDataAllLoaded = true;
			SaveDataManager.SaveUnitLibraryLoadFlag();

            m_UpdateStep = E_STATE.OPEN_UNIT_LIBRARY;
			break;
        case E_STATE.OPEN_UNIT_LIBRARY://ユニット図鑑を開く

            // Also reached through UnitLibrary when leaving the detail view, so the controllers
            // return to library mode and the under-message text is restored.
            for (int i = 0; i < m_MenuCtrls.Length; i++)
            {
                if (m_MenuCtrls[i] == null)
                {
                    continue;
                }

                m_MenuCtrls[i].ChangeMenuMode(UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY);
            }

            m_UnderMessage.Message.text = GameText.Get("MS_ETC_ZUKAN");
            m_UnderMessage.InitScroll();

            m_UpdateStep = E_STATE.WAIT_TOUCH;

            break;
		case E_STATE.WAIT_TOUCH:				//まち
			// Waits for MMEtcUnitLibrary.WaitClick. FADE_IN then fades the screen in over 0.5 and
			// parks in UNIT_LIBRARY.
			if (MMEtcUnitLibrary.WaitClick)
            {
				m_UpdateStep = E_STATE.FADE_IN;
			}
			break;
		case E_STATE.FADE_IN:					//フェードイン
			Singleton<ResidentManager>.Instance.FadeIn(0.5f);
			m_UpdateStep = E_STATE.UNIT_LIBRARY;
			break;
        case E_STATE.UNIT_LIBRARY:				//ユニット図鑑

            break;
        case E_STATE.UNIT_DETAIL:		        //ユニット詳細


            break;
		case E_STATE.WAIT_TITLE_BACK:			//タイトルに戻るまち
			// Waits for the fade-out started by the back button or the error dialog to end. It
			// then loads the title scene and parks in NONE so nothing runs again.
			if (Singleton<ResidentManager>.Instance.isEffectEnd)
			{
                SceneManager.ChangeScene(SCENE_INDEX.TITLE, false);		
				m_UpdateStep = E_STATE.NONE;
			}
			break;
		case E_STATE.DL_ERROR:					//ダウンロードエラー
			// The dialog is opened on the first error frame only. Later frames poll its button,
			// and OK plays a sound, fades out over 0.3 and waits for the title transition.
			if (m_Dialog == null)
			{
				m_Dialog = Dialog.Open1B(m_DialogKey, "BTN_CLOSE", true);
			}
			else
			{
				if (m_Dialog.button == DlgButton.Ok)
				{
					Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
					Singleton<ResidentManager>.Instance.FadeOut(0.3f, Dialog.eLoadingType.NORMAL);

					m_UpdateStep = E_STATE.WAIT_TITLE_BACK;
				}
			}
			break;
		}
	}
    
    /// <summary>
    /// Loads the locally stored copy of the atlas at the current index, then starts its download
    /// coroutine. When the index is past the end, the loader phase is forced to FINISH so the
    /// finish state can complete. Both paths then move to ICON_ATLAS_DL_FINISH.
    /// </summary>
    void LoadUnitIconAssetBundle()
    {
        if (SaveDataManager.m_LocalKeep_UnitCollection != null && m_NeedUnitIconAssetBundleIds != null)
        {
            if (m_AssetBundleIndex < m_NeedUnitIconAssetBundleIds.Length)
            {
                int id = m_NeedUnitIconAssetBundleIds[m_AssetBundleIndex];

                SaveDataManager.LoadUnitIconAssetBundle_Local(id);

                StartCoroutine(Singleton<AssetBundleLoader>.Instance.StartDownloadAssetBundle_UnitIcon_NoUseCache(id, TIME_OUT));
            }

            else
            {
                Singleton<AssetBundleLoader>.Instance.m_SinglePhase = AssetBundleLoader.E_LOAD_STEP.FINISH;
            }

            m_UpdateStep = E_STATE.ICON_ATLAS_DL_FINISH;
        }
        else
        {
            m_UpdateStep = E_STATE.DL_ERROR;
        }
    }

    /// <summary>
    /// Counterpart for unit bundles. It downloads the current ID, or forces FINISH when the index
    /// is past the end, and hands over to UNIT_ASSET_BUNDLE_DL_FINISH.
    /// </summary>
    void LoadUnitAssetBundle()
    {
        if (SaveDataManager.m_LocalKeep_UnitCollection != null && m_NeedUnitAssetBundleIds != null)
        {
            if (m_AssetBundleIndex < m_NeedUnitAssetBundleIds.Length)
            {
                int id = m_NeedUnitAssetBundleIds[m_AssetBundleIndex];

                // サーバから取得
                m_IsDownLoadSucces = false;
                StartCoroutine(Singleton<AssetBundleLoader>.Instance.LoadAssetBundle_Single_NoUseCache(id, true, TIME_OUT));
            }
            else
            {
                Singleton<AssetBundleLoader>.Instance.m_SinglePhase = AssetBundleLoader.E_LOAD_STEP.FINISH;
            }

            m_UpdateStep = E_STATE.UNIT_ASSET_BUNDLE_DL_FINISH;
        }
        else
        {
            m_UpdateStep = E_STATE.DL_ERROR;
        }
    }

    /// <summary>
    /// Builds both needed-ID arrays from the local collection and sums their lengths into
    /// m_MaxLoadItemNum. Unit bundle IDs come from AssetBundleLoader. Icon atlas indices come from
    /// the icon names of units whose collection entry passes IsRelease and has a master record.
    /// With a null collection the total stays 0 and the arrays keep their current values.
    /// </summary>
    void CalcLoadNumUnitLibraryData()
    {
        m_MaxLoadItemNum = 0;            //ロードする数

        if (SaveDataManager.m_LocalKeep_UnitCollection == null)
        {
            return;
        }

        // Bundleデータ数
        m_NeedUnitAssetBundleIds = Singleton<AssetBundleLoader>.Instance.GetNeedAssetBundleNum_UnitCollection(SaveDataManager.m_LocalKeep_UnitCollection);

        if (m_NeedUnitAssetBundleIds != null)
        {
            m_MaxLoadItemNum += m_NeedUnitAssetBundleIds.Length;
        }

        // コレクションの数を取得
        int collectionNum = SaveDataManager.m_LocalKeep_UnitCollection.Length;

        List<string> iconList = new List<string>(1712);

        for (int i = 0; i < collectionNum; i++)
        {
            if (SaveDataManager.m_LocalKeep_UnitCollection[i] == null)
            {
                continue;
            }

            UnitCollection pUnitCollection = SaveDataManager.m_LocalKeep_UnitCollection[i];
            // Entries that fail IsRelease add no icon name, so their atlases are not requested.
            if (pUnitCollection == null || !pUnitCollection.IsRelease())
            {
                continue;
            }

            UnitMaster pUnitMaster = ClientData.GetUnitMasterRecord((int)pUnitCollection.unit_id);

            if (pUnitMaster != null)
            {
                iconList.Add(pUnitMaster.icon_name);
            }
        }

        // Without an IconAssetBundleManager instance, no icon IDs are set and the total counts
        // unit bundles only.
        if (Singleton<IconAssetBundleManager>.Instance != null)
        {
            m_NeedUnitIconAssetBundleIds = Singleton<IconAssetBundleManager>.Instance.m_IconAtlasTbl.GetUnitAtlasIndices(iconList.ToArray());

            if (m_NeedUnitIconAssetBundleIds != null)
            {
                m_MaxLoadItemNum += m_NeedUnitIconAssetBundleIds.Length;
            }
        }
    }

    /// <summary>
    /// Adds to the running count and shows it against the total. For example, with a total of 8 and
    /// 3 already loaded, adding 1 shows "4/8".
    /// </summary>
    void UpdateLoadingMessage(int addLoadedAssetNum)
	{
		m_NowLoadItemNum += addLoadedAssetNum;
		string Message = "Loading...\n" + m_NowLoadItemNum + "/" + m_MaxLoadItemNum;

		Singleton<ResidentManager>.Instance.SetLoadingMessage(Message);
	}
	/// <summary>
	/// Overwrites both counters instead of adding, and is used to show the final full count.
	/// </summary>
	void SetLoadingMessage(int now,int max)
	{
		m_NowLoadItemNum  = now;
		m_MaxLoadItemNum = max;
		string Message = "Loading...\n" + m_NowLoadItemNum + "/" + m_MaxLoadItemNum;

		Singleton<ResidentManager>.Instance.SetLoadingMessage(Message);
	}

    /// <summary>
    /// タイトルバックボタン
    /// </summary>
    public void ClickMenuTitle_Back()
    {
        // In the library, this starts the fade back to the title and WAIT_TITLE_BACK finishes the
        // scene change. In the detail view, it returns to the library. In any other state the
        // click is ignored.
        if (m_UpdateStep == E_STATE.UNIT_LIBRARY)
        {
            m_UpdateStep = E_STATE.WAIT_TITLE_BACK;

            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
            Singleton<ResidentManager>.Instance.FadeOut(0.5f, Dialog.eLoadingType.NORMAL);
        }
        else if (m_UpdateStep == E_STATE.UNIT_DETAIL)
        {
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
            UnitLibrary();
        }
    }

    /// <summary>
    /// ユニット詳細
    /// </summary>
    public void UnitDetail()
    {
        m_UnderMessage.Message.text = GameText.Get("MS_UNIT_DETAIL");
        m_UnderMessage.InitScroll();

        m_HelpKey = "MH_UNIT_DETAIL";
        
        if (SystemUtility.is_iPhone5_Display())
        {
            m_CurrentMode = UIMainMenu.MENU_MODE.UNIT_DETAIL_IPHONE_5;
        }
        else
        {
            m_CurrentMode = UIMainMenu.MENU_MODE.UNIT_DETAIL;
        }

        for (int i = 0; i < m_MenuCtrls.Length; i++)
        {
            if (m_MenuCtrls[i] == null)
            {
                continue;
            }

            m_MenuCtrls[i].ChangeMenuMode(m_CurrentMode);
        }
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

        m_UpdateStep = E_STATE.UNIT_DETAIL;
    }

    /// <summary>
    /// ユニット図鑑に戻る
    /// </summary>
    public static void UnitLibrary()
    {
        // Static and only rewrites the help key and state; the OPEN_UNIT_LIBRARY step on the next
        // frame does the actual menu switch.
        m_HelpKey = "MH_ETC_ZUKAN";
        m_UpdateStep = E_STATE.OPEN_UNIT_LIBRARY;
    }

    /// <summary>
    /// ボタンを押した時のサウンドを鳴らす
    /// </summary>
    public static void PlaySE_OK()
    {
        // Skips the sound when no SoundManager instance exists.
        if (null != Singleton<SoundManager>.Instance)
        {
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
        }
    }
   
    /// <summary>
    /// ヘルプボタン
    /// </summary>
    public void ClickMenuTitle_Help()
    {
        // Calls ResetButton while any menu is still opening or closing. An empty or null help key
        // resets the button and shows nothing.
        if (UIMenuCtrl.m_CloseMenuCount > 0 || UIMenuCtrl.m_OpenMenuCount > 0)
        {
            ResetButton();
        }

        if (m_HelpKey == null || m_HelpKey.Length <= 0)
        {
            ResetButton();
            return;
        }

        PlaySE_OK();

        string text = null;
        if (GameText.GetText(m_HelpKey, out text))
        {
            Dialog.OpenStory(text, "BTN_OK", true);
        }
    }
    
    /// <summary>
    /// ヘルプのアニメ
    /// </summary>
    public void HelpEnable(bool sw)
    {
        // Works on the static Instance rather than on this. The animation restarts only when the
        // requested state differs from the stored one, so repeated calls with the same value do
        // nothing.
        if (null == Instance) return;
      
        if (Instance.m_HelpButton != null && Instance.m_HelpButtonEnable != sw)
        {
            Instance.m_HelpButtonEnable = sw;

            if (sw)
            {
                Instance.m_HelpButton.GetComponent<Animation>().Stop();
                Instance.m_HelpButton.GetComponent<Animation>().Play("HelpButton_in");
            }
            else
            {
                Instance.m_HelpButton.GetComponent<Animation>().Stop();
                Instance.m_HelpButton.GetComponent<Animation>().Play("HelpButton_out");
            }
        }
    }

    /// <summary>
    /// ヘルプがが生成されているか
    /// </summary>
    public static bool GetHelpEnable()
    {
        if (null == Instance) return false;

        // True only while a help button is assigned and was last set to enabled; it defaults to
        // enabled.
        return (Instance.m_HelpButton != null && Instance.m_HelpButtonEnable);
    }

    /// <summary>
    /// Titleの文字
    /// </summary>
    public static void SetMenuTitleKey(string key, float scaleMax = 1f)
    {
        SetMenuTitle(GameText.Get(key), scaleMax);
    }
    /// <summary>
    /// Titleの文字
    /// </summary>
    public static void SetMenuTitle(string title, float scaleMax = 1f)
    {
        // Widens the arrow and shifts the label by titleScale times the label's relative width,
        // with that width clamped to 3..10. For example, a scale of 20 and width 5 give an arrow
        // scale of 170 + 100 = 270 and a label x of 80 + 100 = 180. A width of 12 is treated as
        // 10.
        if (null == Instance) return;

        Instance.m_TitleLabel.text = title;
        
        float relativeSize = Instance.m_TitleLabel.relativeSize.x;
        relativeSize = Mathf.Min(Mathf.Max(3f, relativeSize), 10f);
        float titleScale = Instance.m_TitleLabel.transform.localScale.x;
        
        float arrowScaleOrg = 170;
        Vector3 arrowScale = Instance.m_MenuTitleArrowScale.localScale;
        arrowScale.x = arrowScaleOrg + titleScale * relativeSize;
        Instance.m_MenuTitleArrowScale.localScale = arrowScale;

        float titlePosOrg = 80;
        Vector3 menuTitlePos = Instance.m_MenuTitleLabelTrans.localPosition;
        menuTitlePos.x = titlePosOrg + titleScale * relativeSize;
        Instance.m_MenuTitleLabelTrans.localPosition = menuTitlePos;
    }
}
