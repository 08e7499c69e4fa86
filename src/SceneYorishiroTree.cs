/*
 * Drives the tree scene as a per-frame state machine: Update switches on m_State, and each state
 * either starts a server call or coroutine or polls ComManager.IsEnd() or a manager flag, then
 * calls ChangeState, which resets m_Step to 0 so each state starts at its first step. Startup runs
 * in a fixed order: compare master hashes, download each flagged master, fetch the BGM bundle,
 * fetch units and icons, log in, then initialise, fade in and reach UPDATE. In UPDATE the scene
 * handles touches and harvests, and the static Request methods switch it into one server action
 * that returns to UPDATE on success, or to the title flow on the error code CheckSaverError looks
 * for. A harvest is sent only after a delay, so an action asked for while one is pending first
 * sends the harvest and parks the wanted state in m_DelayState. Time since the last successful
 * call is checked each second and on resume, and once it reaches the limit the scene fades out and
 * logs in again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 宵白の樹シーンで使用する最上位クラスです.
public class SceneYorishiroTree : Singleton<SceneYorishiroTree>
{
    // 状態
    private eState m_State = eState.CHECK_MASTER_HASH;
    // ステップ.
    private int m_Step;

    // 宵白の樹で使用するマスターデータ一覧.
    public readonly MasterDataRTD.MASTERDB[] YORISHIRO_TREE_MASTERS =
    {
        MasterDataRTD.MASTERDB.UNIT_MASTER,
        MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER,
        MasterDataRTD.MASTERDB.GLOBAL_PARAM_MASTER,

        MasterDataRTD.MASTERDB.SPIRITS_TREE,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_POS,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_NUTS_QUEUE,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_ADD,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_COLLECTION,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_ACTION,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_CHIBI_POS,
        MasterDataRTD.MASTERDB.SPIRITS_TREE_PARAM,
    };

    // もろもろ情報.
    private YorishiroTreeData m_Data = null;

    // 宵白の樹で再生するBGM.
    private readonly int BGM_YORISHIROTREE = 14;

    // 状態遷移遅延状態.
    private eState m_DelayState = eState.UPDATE;
    // 実がもらえるまでの時間.
    private float m_FruitDelayTimer;
    /// <summary>
    /// Seconds between a harvest in UpdateTouch and the GetNuts call that UPDATE sends when
    /// m_FruitDelayTimer counts down to zero; each new harvest sets the timer back to this full
    /// value, so quick harvests are gathered into one call made 3 seconds after the last one.
    /// </summary>
    private readonly float TIME_FRUIT_GET_DELAY = 3.0f;

    // 現在実がもらえるまで遅延が発生しているか.
    private bool m_IsGetFruitDelay;

    // ログイン後この時間を超えた場合、リログインをする必要があります.
    private int m_ForceLoginTimeSec;

    // 再ログインチェック間隔タイマー.
    private float m_CheckSpan;

    // 再ログインフェード時間.
    private float m_ReloginFadeTime;

    // 最後に同期した時間.
    private DateTime m_LastSyncDateUTC;
    
    // チビ城主表に生成するルート.
    [SerializeField]
    private GameObject m_ChibiPosRoot;
    // 各チビ城主表に設定されている位置に生成するためのテーブル.
    public static Transform[] ChibiPosTable = null;

	//星箱.
	[SerializeField]
	private Transform m_StarBoxObject;
	/// <summary>
	/// Static copy of m_StarBoxObject, set in Awake only while it is null and cleared in OnDestroy,
	/// so it can be read through the class without an instance while the scene lives.
	/// </summary>
	public static Transform StarBoxObject;
    
    // チビ城主プレハブ.
    [SerializeField]
    private UnityEngine.Object m_PrefabChibishiro;
    // チビ城主生成ルート.
    [SerializeField]
    private Transform m_RootChibishiro;
    
    // スクロール背景.
    [SerializeField]
    private Transform m_SkyBG_Scroll;
    // 回転背景.
    [SerializeField]
    private Transform m_SkyBG_Rotate;

    // UI管理クラス.
    [SerializeField]
    private YorishiroTreeUIManager m_UIManager;

    [SerializeField]
    private UITexture m_TestSkyTexture;

    // チビ城主マネージャ.
    [SerializeField]
    private ChibishiroManager m_ChibishiroManager;

    // 樹の管理.
    [SerializeField]
    private TreeManager m_TreeManager;

    // タッチした時にチビ城主を取得するときに使用されるデリゲート.
    public delegate bool TouchEvent( ChibiAI touchAI );

    // カメラのアニメーション.
    [SerializeField]
    private Animation m_CameraAnim;

    // タッチしたときのエフェクト.
    [SerializeField]
    private ParticleSystem m_TouchEffect;

    // このシーン起動時に選ばれる予定で用意したもの.
    public static eLoginType s_LoginType = eLoginType.TITLE;

    // ログイン方式.
    public enum eLoginType
    {
        SAVE,       // 宴からの帰還.
        TITLE,      // タイトルから.
        MAIN_MENU,  // メインメニューシーンから.
        LOAD,       // リスタート.
    }
    
	// 前処理みたいな.
	protected override void Awake()
	{
		base.Awake();
        if (ChibiPosTable == null)
        {
            // GetComponentsInChildren includes the root's own Transform, which is removed so that
            // only child positions remain. The table is static and is only built when it is still
            // null; OnDestroy clears it so that the next visit builds it from its own scene.
            System.Collections.Generic.List<Transform> list = new System.Collections.Generic.List<Transform>(m_ChibiPosRoot.GetComponentsInChildren<Transform>());
            list.Remove(m_ChibiPosRoot.transform);
            ChibiPosTable = list.ToArray();
        }
		// Like ChibiPosTable, the star box reference is taken only when no earlier value is left,
		// so the first instance keeps it until OnDestroy clears it.
		if(null == StarBoxObject)
		{
			StarBoxObject = m_StarBoxObject;
		}
    }

	// The static tables point into this scene: a later visit must not keep its destroyed objects.
	protected override void OnDestroy()
	{
		base.OnDestroy();
		ChibiPosTable = null;
		StarBoxObject = null;
	}

    // 初期化処理.
	// Use this for initialization
	void Start ()
    {
        // Start puts the state and every counter back to their first values, so the state machine
        // always begins at the master hash check with m_Step 0.
        m_State = eState.CHECK_MASTER_HASH;
        m_Step = 0;
        m_FruitDelayTimer = 0;
        m_IsGetFruitDelay = false;
        m_HashIndex = 0;
        m_HashResult = null;
        // m_Data is the shared YorishiroTreeData instance; the Request methods write their
        // parameters into it before the matching state starts a call that takes no arguments.
        m_Data = YorishiroTreeData.GetInstance();
        m_CheckSpan = 0.0f;
        // Starting the sync time here means the re-login clock runs from scene start until LOGIN
        // succeeds and sets it again.
        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
        m_TouchIntervalCount = 0;
    }

    // 更新処理.
	// Update is called once per frame
	void Update ()
    {
        // Each case is one state; a waiting state only polls this frame, and every move between
        // states goes through ChangeState so m_Step starts again at 0.
        switch (m_State)
        {
            case eState.CHECK_MASTER_HASH:
                {
                    // The locally stored hash of each master in YORISHIRO_TREE_MASTERS is sent in
                    // one request; the reply flags are read in WAIT_CHECK_HASH from
                    // ComManager.m_MasterHash.
                    string[] hashVals = SaveDataManager.GetMasterHash(YORISHIRO_TREE_MASTERS);

                    ComManager.CheckMasterHash( YORISHIRO_TREE_MASTERS, hashVals );

                    ChangeState(eState.WAIT_CHECK_HASH);

                    // Clearing m_HashResult here makes WAIT_CHECK_HASH take its first-check branch
                    // and count the flags of this reply.
                    m_HashResult = null;
                    m_HashIndex = 0;
                } break;

            case eState.WAIT_CHECK_HASH:
                // ComManager.IsEnd() is polled each frame; until it returns true this state does
                // nothing.
                if( ComManager.IsEnd() )
                {
                    // 通信が正常終了したので.
                    // ハッシュ値チェック処理に入る.

                    int downloadNum = 0;

                    // 初回チェック
                    if (m_HashResult == null)
                    {
                        // m_MasterHash is indexed in the same order as YORISHIRO_TREE_MASTERS; a
                        // true flag means that master is downloaded in DOWNLOAD_MASTER.
                        m_HashIndex = 0;
                        m_HashResult = ComManager.m_MasterHash;
                        // A null reply counts as zero downloads and sends the flow straight to
                        // DOWNLOAD_BGM. Example: flags {false, true, false, true} give downloadNum
                        // 2.
                        int length = m_HashResult == null ? 0 : m_HashResult.Length;
                        for (int i = 0; i < length; ++i)
                        {
                            if (m_HashResult[i])
                            {
                                ++downloadNum;
                            }
                        }
                    }

                    // downloadNum is only counted on the first check, and the null test also keeps
                    // DOWNLOAD_MASTER from indexing an absent array.
                    if (downloadNum > 0 && m_HashResult != null)
                    {
                        // ダウンロードリストに何か居る.
                        ChangeState(eState.DOWNLOAD_MASTER);
                    }
                    else
                    {
                        // ダウンロードリストに誰も居ないのでマスターダウンロード終了とする.
                        ChangeState(eState.DOWNLOAD_BGM);
                    }
                }
                break;

            case eState.DOWNLOAD_MASTER:
                {
                    bool isStep = true;
                    // The scan resumes at m_HashIndex, which WAIT_DOWNLOAD moves past the master
                    // just saved, so each flagged master is requested once. Example: flags {false,
                    // true, false, true} request index 1, then index 3, then the scan from 4 finds
                    // nothing and the download ends.
                    for (int i = m_HashIndex; i < m_HashResult.Length; i++)
                    {
                        // ダウンロード対象.
                        if (m_HashResult[i])
                        {
                            // Only one master is requested at a time; m_HashIndex remembers which,
                            // so WAIT_DOWNLOAD knows which master the reply belongs to.
                            ComManager.GetMasterDB(YORISHIRO_TREE_MASTERS[i], "0");
                            m_HashIndex = i;
                            isStep = false;
                            break;
                        }
                    }

                    // isStep stays true when no flag is left from m_HashIndex on, which ends the
                    // master download.
                    if (isStep)
                    {
                        // ダウンロードリストに誰も居ないのでマスターダウンロード終了とする.
                        ChangeState(eState.DOWNLOAD_BGM);

                        // マスターのセットアップ.
                        ClientData.ReadyIcons();
                        // Icon setup and the save run once, after the last flagged master has been
                        // stored by WAIT_DOWNLOAD.
                        SaveDataManager.Save();
                    }
                    else
                    {
                        ChangeState(eState.WAIT_DOWNLOAD);
                    }
                } break;

            case eState.WAIT_DOWNLOAD:
                // Saving uses both the text result and the byte result of the last call, stored
                // under the master at m_HashIndex.
                if( ComManager.IsEnd() )
                {
                    // 通信が正常終了したので.
                    // マスターを保存して完了したらハッシュ値チェックバックに戻る
                    bool isSaveEnd = ClientData.SaveMasterData(YORISHIRO_TREE_MASTERS[m_HashIndex], ComManager.m_Result, ComManager.m_ResultBytes);
                    // When the asset bundle master itself was just replaced, the asset bundle
                    // table is rebuilt from it at once, before the next master or the BGM step
                    // runs.
                    if (YORISHIRO_TREE_MASTERS[m_HashIndex] == MasterDataRTD.MASTERDB.MAIN_ASSET_BUNDLE_MASTER)
                    {
                        AssetBundleDefine.SetupAssetBundleInfoByMDB();
                    }
                    // Moving past the saved index lets DOWNLOAD_MASTER continue its scan from the
                    // next master.
                    m_HashIndex++;
                    ChangeState(eState.DOWNLOAD_MASTER);
                }
                break;

            case eState.DOWNLOAD_BGM:
                {   // 使用するBGMをダウンロードする
                    // Step 0 decides whether a download is needed; step 1 polls the loader until
                    // it leaves its LOADING phase.
                    if (m_Step == 0)
                    {
                        // BGMがDLされているか確認.
                        AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
                        // A null loader or a true result from IsSoundAssetBundle goes straight to
                        // GET_UNITS; otherwise the download coroutine for BGM 14 is started and
                        // step 1 waits for it.
                        if (null == loader || loader.IsSoundAssetBundle(BGM_YORISHIROTREE))
                        {
                            //DLされていない場合はステップ移行.
                            ChangeState(eState.GET_UNITS);
                        }
                        else
                        {
                            // ダウンロード.
                            StartCoroutine(loader.LoadAssetBundle_Sound(BGM_YORISHIROTREE));
                            m_Step++;
                        }
                    }
                    else
                    {
                        //ダウンロードが終わっているかをチェックする
                        AssetBundleLoader loader = Singleton<AssetBundleLoader>.Instance;
                        // singlePhase is read each frame; any phase other than LOADING is taken as
                        // finished.
                        if (null == loader || loader.singlePhase != AssetBundleLoader.E_LOAD_STEP.LOADING)
                        {   //DLされたらステップ移行.
                            ChangeState(eState.GET_UNITS);
                        }
                    }
                } break;

            // ユニットデータの取得.
            case eState.GET_UNITS:
                {
                    // Three steps: start the unit fetch, once it ends ask the icon manager for the
                    // player units' icons, then wait until no icon is loading before LOGIN.
                    if( m_Step == 0 )
                    {
                        // ユニットデータ取得開始.
                        StartCoroutine( ComManager.Instance.GetUnits() );

                        m_Step = 1;
                    }
                    else if( m_Step == 1 )
                    {
                        if( ComManager.IsEnd() )
                        {
                            // ユニットのアイコンちゃん取得.
                            IconAssetBundleManager assetBundleManager = Singleton<IconAssetBundleManager>.Instance;

                            if( null != assetBundleManager )
                            {
                                assetBundleManager.SetRequestUnitIconByPlayerUnits( false );
                            }

                            m_Step = 2;
                        }
                    }
                    else if( m_Step == 2 )
                    {
                        IconAssetBundleManager assetBundleManager = Singleton<IconAssetBundleManager>.Instance;

                        // With a null icon manager the wait is skipped, the same as when no icon
                        // is loading.
                        if (null == assetBundleManager || !assetBundleManager.IsLoading())
                        {
                            ChangeState(eState.LOGIN);
                        }
                    }
                } break;
            // 宵白の樹ログイン.
            case eState.LOGIN:
                {
                    // LoginYorishiroTree is started once at step 0; step 1 polls until it ends.
                    if (m_Step == 0)
                    {
                        // 通信スタート.
                        StartCoroutine(ComManager.Instance.LoginYorishiroTree());

                        m_Step = 1;
                    }
                    else if (m_Step == 1)
                    {
                        if (ComManager.IsEnd())
                        {
                            // A reply with the return-to-title error code sends the scene to the
                            // TO_TITLEMENU dialog instead of starting it.
                            if (CheckSaverError())
                            {
                                ChangeState(eState.TO_TITLEMENU);
                            }
                            else
                            {
                                ChangeState(eState.SCENE_INIT);
                                // After the first login the type is LOAD; RELOGIN keeps LOAD and
                                // LOGOUT switches it to SAVE.
                                SetLoginType(eLoginType.LOAD);
                                // A successful login starts the re-login clock that CheckReLogin
                                // measures from.
                                m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                            }
                        }
                    }
                } break;

            // シーンの初期化.
            case eState.SCENE_INIT:
                {
                    {
                        // The state changes first but the rest of this case still runs in the same
                        // frame; SCENE_INIT_WAIT is handled from the next frame.
                        ChangeState(eState.SCENE_INIT_WAIT);

                        // BGM再生.
                        SoundManager soundManager = Singleton<SoundManager>.Instance;
                        if (null != soundManager)
                        {
                            if (!soundManager.GetOptionBGM())
                            {
                                // BGMオプションがオフの場合は、再生中のBGMを止める.
                                soundManager.StopAllBGM();
                            }
                            // BGM 14 goes into the BGMIDSetting slot, the same slot that SCENE_END
                            // and TO_TITLEMENU later reload with BGM 6.
                            soundManager.LoadBGM(SoundManager.BGMID.BGMIDSetting, BGM_YORISHIROTREE);
                            soundManager.PlayBGM(SoundManager.BGMID.BGMIDSetting);
                        }
                    }

                    // 専用処理.
                    {
                        // The tree model is updated here, after the login reply has arrived and
                        // before the chibi manager is polled in SCENE_INIT_WAIT.
                        m_TreeManager.UpdateTreeModel();
                    }

                    // 強制ログイン間隔時間を取得する.
                    m_ForceLoginTimeSec = 600;
                    // 600 seconds is the default re-login limit; a GlobalParams record with id
                    // 4000 overrides it when found.
                    int globalParamAppIdSpiritsRelogin = 4000;
                    MasterDataRTD.GlobalParamsMaster globalParamsMaster = ClientData.GetGlobalParamsMasterRecord(globalParamAppIdSpiritsRelogin);
                    // The master value goes through a ushort cast, so the limit ends up between 0
                    // and 65535 seconds; a limit of 0 makes every check in CheckReLogin ask for a
                    // re-login.
                    if (globalParamsMaster != null)
                    {
                        // マスタの設定を優先する.
                        m_ForceLoginTimeSec = (ushort)globalParamsMaster.val;
                    }

                    // FrustumCullingで樹が見切れることがあるのでカメラの画角をちょっと広げる.
                    float aspect = Mathf.Max((float)Screen.height / Screen.width, 960f/640f); // HD以上の時は縦長はHD基準で考える.
                    // The field of view is 22 degrees times the height-to-width ratio, with 1.5 as
                    // the lowest ratio. Example: a 1920 by 1080 portrait screen gives 1.78 and
                    // 39.1 degrees; a 960 by 640 portrait or any landscape screen gives 1.5 and 33
                    // degrees.
                    Camera.main.fieldOfView = 22.0f * aspect;
                }break;

            // シーン初期化待ち.
            case eState.SCENE_INIT_WAIT:
                // Waits each frame for the chibi manager to finish its setup before fading in.
                if (m_ChibishiroManager.IsInitialize())
                {
                    ChangeState(eState.SCENE_START);
                    // The fade-in, camera animation, UI animation and field start run only when
                    // ResidentManager exists; without it the state still moves on, and SCENE_START
                    // treats a null manager as a finished fade.
                    if (null != Singleton<ResidentManager>.Instance)
                    {
                        Singleton<ResidentManager>.Instance.FadeIn(0.5f);
                        if (null != m_CameraAnim)
                        {
                            m_CameraAnim.Play();
                        }
                        m_UIManager.StartUIInAnimation();
                        YTFieldManager.PlayStart();
                    }
                }break;

            // シーン内処理.
            case eState.SCENE_START:
                {
                    // Both the fade and the camera animation must be done before the managers'
                    // PlayScene calls; a null Animation counts as finished.
                    bool isCameraAnimEnd = (null == m_CameraAnim || !m_CameraAnim.isPlaying);
                    bool isFadeEnd = (null == Singleton<ResidentManager>.Instance || Singleton<ResidentManager>.Instance.isEffectEnd);

                    if (isFadeEnd)
                    {
                        if (isCameraAnimEnd)
                        {
                            // 初期化が終わったので通常状態へ変更する.
                            ChangeState(eState.UPDATE);
                            // The managers start only after the state is UPDATE, which has also
                            // turned the UI mask off through ChangeState.
                            m_TreeManager.PlayScene();
                            m_ChibishiroManager.PlayScene();
                            m_UIManager.SceneIn();
                        }
                    }

                }break;

            // シーン終了.
            case eState.SCENE_END:
                {
                    // Reached from LOGOUT after its fade-out was started; the scene switch waits
                    // until that fade has finished.
                    bool isFadeEnd = (null == Singleton<ResidentManager>.Instance || Singleton<ResidentManager>.Instance.isEffectEnd);
                    if (isFadeEnd)
                    {
                        // BGM再生.
                        SoundManager soundManager = Singleton<SoundManager>.Instance;
                        if (null != soundManager)
                        {
                            // BGM 6 is loaded into the shared setting slot before leaving; it is
                            // not played here.
                            soundManager.LoadBGM(SoundManager.BGMID.BGMIDSetting, 6);
                        }

                        // ログインボーナスシリーズの反映.
                        ClientData.SetUpSeqLoginBonus();

                        // メインシーンへ戻る.
                        ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU, false);

                        // TO_MAINMENU has no case in this switch, so the scene idles in it until
                        // the scene change replaces it.
                        ChangeState(eState.TO_MAINMENU);
                    }
                } break;

            // シーン内通常処理.
            case eState.UPDATE:
                {
                    // Escape calls the same handler as the UI button, except while the UI reports
                    // an action in progress.
                    if(Input.GetKeyDown(KeyCode.Escape) && !m_UIManager.IsUIAction() )
                    {
                        m_UIManager.OnTouch_UIButtonToRTD();
                    }

                    // カウン終わったら実をもらう.
                    if(0.0f < m_FruitDelayTimer )
                    {
                        // The timer only runs while positive; after a harvest it starts at 3 and
                        // loses the frame time each frame.
                        m_FruitDelayTimer -= Time.deltaTime;
                        if( m_FruitDelayTimer <= 0.0f )
                        {
                            // 収穫通信を行う.
                            ComManager comManager = Singleton<ComManager>.Instance;
                            if (null != comManager)
                            {
                                StartCoroutine(comManager.GetNuts());
                                ChangeState(eState.GET_FRUIT);
                                // This break leaves the whole switch, so touch handling and the
                                // re-login check are skipped on the frame the harvest call starts.
                                break;
                            }
                        }
                    }

                    // タッチチェック.
                    UpdateTouch();

                    // リログインチェック
                    if (CheckReLogin(false))
                    {
                        // The fade-out started here is what RELOGIN step 0 waits on before sending
                        // the login.
                        if (null != Singleton<ResidentManager>.Instance)
                        {
                            Singleton<ResidentManager>.Instance.FadeOut(0.5f, Dialog.eLoadingType.YORISHIRO_TREE);
                        }
                        // A harvest still waiting is sent first; GET_FRUIT then moves on to
                        // RELOGIN through m_DelayState.
                        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
                        {
                            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.RELOGIN);
                        }
                        else
                        {
                            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.RELOGIN);
                        }
                        // The tree stays paused for the whole re-login and is resumed when RELOGIN
                        // returns to UPDATE.
                        m_TreeManager.SetPause(true);
                    }

                } break;

            // レベルアップ要件を満たして、レベルアップリクエストで呼ばれる.
            case eState.LEVELUP_TREE:
                // Like the server actions below, step 0 starts the coroutine and every later frame
                // polls ComManager.IsEnd(); m_Step moves on even when ComManager is null, so the
                // poll then rests on IsEnd alone.
                if (m_Step == 0)
                {
                    // 通信スタート
                    ComManager comManager = Singleton<ComManager>.Instance;
                    if (null != comManager)
                    {
                        StartCoroutine(comManager.LevelupTree());
                    }
                    m_Step++;
                }
                else if (ComManager.IsEnd())
                {
                    // On the return-to-title error code the dialog flow starts; any other end
                    // takes this else branch, updates the sync time and returns to UPDATE.
                    if (CheckSaverError())
                    {
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                        ChangeState(eState.UPDATE);
                    }
                }
                break;

            // 収穫.
            case eState.GET_FRUIT:
                // Entered from UPDATE's countdown or from HurryGetNuts, both of which have already
                // started GetNuts, so this state only polls.
                if (ComManager.IsEnd())
                {
                    if (CheckSaverError())
                    {
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                        // m_DelayState holds the action asked for while the harvest was pending,
                        // or UPDATE after a plain countdown; it is set back to UPDATE after use so
                        // the next harvest returns to normal play.
                        ChangeState(m_DelayState);
                        m_DelayState = eState.UPDATE;
                        m_FruitDelayTimer = 0.0f;
                        // Clearing the flag and timer ends the pending harvest, so later requests
                        // change state directly.
                        m_IsGetFruitDelay = false;
                    }
                }
                break;

            // 宵白の樹に所属しているチビ城主を１つ加える.
            case eState.ADD_CHIBISHIRO:
                if (m_Step == 0)
                {
                    // 通信スタート
                    ComManager comManager = Singleton<ComManager>.Instance;
                    if (null != comManager)
                    {
                        StartCoroutine(comManager.AddSpirits());
                    }
                    m_Step++;
                }
                else if (ComManager.IsEnd())
                {
                    if (CheckSaverError())
                    {
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        // 表示する.
                        MasterDataRTD.Spirits spirits = m_Data.GetSpirits(m_Data.m_AddSpiritsInstanceID);
                        if (spirits != null)
                        {
                            m_ChibishiroManager.GenerateChibishiro(spirits, true);
                        }
                        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                        ChangeState(eState.UPDATE);
                    }
                }
                break;

            // チビ城主を転職させる.
            case eState.CONVERT_CHIBISHIRO:
                if (m_Step == 0)
                {
                    // 通信スタート
                    ComManager comManager = Singleton<ComManager>.Instance;
                    if (null != comManager)
                    {
                        StartCoroutine(comManager.ConvertSpirits());
                    }
                    m_Step++;
                }
                else if (ComManager.IsEnd())
                {
                    if (CheckSaverError())
                    {
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        // Each successful server action sets m_LastSyncDateUTC, which restarts the
                        // re-login clock.
                        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                        ChangeState(eState.UPDATE);
                    }
                }
                break;

            // チビ城主にコマンドを送る.
            case eState.CHIBISHIRO_COMMAND:
                if (m_Step == 0)
                {
                    // 通信スタート
                    ComManager comManager = Singleton<ComManager>.Instance;
                    if (null != comManager)
                    {
                        StartCoroutine(comManager.SpiritsCommand());
                    }
                    m_Step++;
                }
                else if (ComManager.IsEnd())
                {
                    if (CheckSaverError())
                    {
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                        ChangeState(eState.UPDATE);
                    }
                }
                break;

            // 宵白の樹を解雇します.
            case eState.CHIBISHIRO_DEAD:
                if (m_Step == 0)
                {
                    // 通信スタート
                    ComManager comManager = Singleton<ComManager>.Instance;
                    if (null != comManager)
                    {
                        StartCoroutine(comManager.SpiritsDead());
                    }
                    m_Step++;
                }
                else if (ComManager.IsEnd())
                {
                    if (CheckSaverError())
                    {
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                        ChangeState(eState.UPDATE);
                    }
                }
                break;

            // ログアウト.
            case eState.LOGOUT:
                // Logging out reuses LoginYorishiroTree, with the login type set to SAVE before
                // the call starts.
                if (m_Step == 0)
                {
                    // 通信スタート
                    ComManager comManager = ComManager.GetInstance();
                    if (null != comManager)
                    {
                        SetLoginType(eLoginType.SAVE);
                        StartCoroutine(comManager.LoginYorishiroTree());
                    }
                    m_Step++;
                }
                else if (ComManager.IsEnd())
                {
                    if (CheckSaverError())
                    {
                        //エラー確認は書くけど、最初からログインし直して欲しいのでエラーコードで強制的にタイトルに戻ることがあります.
                        ChangeState(eState.TO_TITLEMENU);
                    }
                    else
                    {
                        // 終了前のフェード.
                        if (null != Singleton<ResidentManager>.Instance)
                        {
                            // The fade-out started here is what SCENE_END waits for before
                            // switching scenes.
                            Singleton<ResidentManager>.Instance.FadeOut(0.5f, Dialog.eLoadingType.NORMAL);
                        }

                        ChangeState(eState.SCENE_END);
                    }
                }
                break;

            // リログイン.
            case eState.RELOGIN:
                if (m_Step == 0)
                {
                    // Step 0 waits for the fade-out started by the caller before sending the
                    // login; m_Step stays 0 until then.
                    if (null == Singleton<ResidentManager>.Instance || Singleton<ResidentManager>.Instance.isEffectEnd)
                    {
                        // 通信スタート
                        ComManager comManager = ComManager.GetInstance();
                        if (null != comManager)
                        {
                            // The type is set to LOAD before the call, the same as after the first
                            // login.
                            SetLoginType(eLoginType.LOAD);
                            StartCoroutine(comManager.LoginYorishiroTree());
                        }
                        m_Step = 1;
                    }
                }
                else if (m_Step == 1)
                {
                    if (ComManager.IsEnd())
                    {
                        if (CheckSaverError())
                        {
                            ChangeState(eState.TO_TITLEMENU);
                        }
                        else
                        {
                            m_LastSyncDateUTC = ClientData.GetNowTimeUTC();
                            // On success the field is reset, dialogs are asked to close and the
                            // chibis are reset, and step 2 starts timing the wait before the
                            // fade-in.
                            m_Step = 2;
                            m_ReloginFadeTime = 0.0f;
                            YTFieldManager.Reset();
                            m_UIManager.RequestAllDialogClose();
                            m_ChibishiroManager.ChibishiroReset();
                        }
                    }
                }
                else
                {
                    m_ReloginFadeTime += Time.deltaTime;
                    // The screen stays faded for just over 1 second after the reset, then fades in
                    // over 0.5 seconds as play resumes.
                    if(1.0f < m_ReloginFadeTime)
                    {
                        if (null != Singleton<ResidentManager>.Instance)
                        {
                            Singleton<ResidentManager>.Instance.FadeIn(0.5f);
                        }
                        ChangeState(eState.UPDATE);
                        m_TreeManager.SetPause(false);
                    }
                }
            break;

            // タイトルへ戻る.
            case eState.TO_TITLEMENU:
                if (m_Step == 0)
                {
                    // Step 0 opens a one-button dialog, step 1 waits until it is closed, step 2
                    // fades out unless the mask is already white, step 3 waits for the fade and
                    // loads the title scene, and step 4 idles until the scene is replaced.
                    m_Dialog = Dialog.Open1B("YT_DLG_TIME_SLIPPED", "BTN_OK", true);
                    m_Step++;
                }
                else if (m_Step == 1)
                {
                    // m_Dialog is only read in step 1, after step 0 has set it.
                    if (Dialog.Mode.Deactive == m_Dialog.dmode)
                    {
                        m_Dialog = null;
                        m_Step++;
                    }
                }
                else if (m_Step == 2)
                {
                    // 終了前のフェード.
                    ResidentManager resident = Singleton<ResidentManager>.Instance;
                    // A screen mask that is already fully white is not faded out a second time.
                    if (null != resident && Color.white != resident.m_ScreenMask.color)
                    {
                        resident.FadeOut(0.5f, Dialog.eLoadingType.NORMAL);
                    }
                    m_Step++;
                }
                else if (m_Step == 3)
                {
                    bool isFadeEnd = (null == Singleton<ResidentManager>.Instance || Singleton<ResidentManager>.Instance.isEffectEnd);
                    if (isFadeEnd)
                    {
                        // BGM再生.
                        SoundManager soundManager = Singleton<SoundManager>.Instance;
                        if (null != soundManager)
                        {
                            soundManager.LoadBGM(SoundManager.BGMID.BGMIDSetting, 6);
                        }

                        // メインシーンへ戻る.
                        ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.TITLE, false);
                        // Moving to step 4 keeps the scene change from being requested again on
                        // later frames.
                        m_Step++;
                    }
                }
                else if (m_Step == 4)
                {
                }
                break;
        }
    }

    // 状態を暗転させて変更します.
    private void ChangeState(eState state)
    {
        // Leaving UPDATE turns the UI mask on and entering it turns it off; moves between two
        // other states leave the mask as it is. Example: UPDATE to GET_FRUIT enables it, GET_FRUIT
        // to LEVELUP_TREE keeps it, LEVELUP_TREE to UPDATE disables it.
        if (m_State == eState.UPDATE && state != eState.UPDATE)
        {
            m_UIManager.SetUIMaskEnable(true);
        }
        else if (m_State != eState.UPDATE && state == eState.UPDATE)
        {
            m_UIManager.SetUIMaskEnable(false);
        }

        m_State = state;
        // Resetting the step here means every state begins at step 0, even when ChangeState is
        // called with the current state.
        m_Step = 0;
    }

    // 実の収穫前シーン状態遷移メソッドです.
    private void HurryGetNuts(eState state)
    {
        // The target state is stored before the harvest call so GET_FRUIT can move to it on
        // success; the timer is cleared so the UPDATE countdown does not send GetNuts a second
        // time.
        m_DelayState = state;
        m_FruitDelayTimer = 0.0f;

        // 収穫通信を行う.
        ComManager comManager = Singleton<ComManager>.Instance;
        if (null != comManager)
        {
            StartCoroutine(comManager.GetNuts());
            ChangeState(eState.GET_FRUIT);
        }
    }

    // プレイヤーの実の入手数を取得します.
    public static uint GetFruitNum(uint nuts_id)
    {
        // 実の名前取得.
        uint have_num = 0;
        // Returns 0 when there is no tree data; the held count is cast to uint.
        YorishiroTreeData data = YorishiroTreeData.GetInstance();
        if (null != data)
        {
            have_num = (uint)data.GetHaveFruit(nuts_id);
        }
        return have_num;
    }

    // ログイン時の動作タイプを設定します.
    public static void SetLoginType(eLoginType type)
    {
        // s_LoginType is static, so the value outlives this scene instance.
        s_LoginType = type;
    }

    // ログイン時の動作タイプを取得します.
    public static eLoginType GetLoginType()
    {
        return s_LoginType;
    }

    /// ツリーのレベルアップをリクエストします.
    public static void RequestLevelupTree()
    {
        // Each static Request method uses the same guards: no instance, or a state other than
        // UPDATE, drops the request with no effect, so only one server action runs at a time.
        if (null == Singleton<SceneYorishiroTree>.m_Instance)
        {
            return;
        }

        if (Singleton<SceneYorishiroTree>.m_Instance.m_State != eState.UPDATE)
        {
            return;
        }
        // While a harvest is pending it is sent first and LEVELUP_TREE follows through
        // m_DelayState.
        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.LEVELUP_TREE);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.LEVELUP_TREE);
        }
    }

    /// ツリーのレベルアップ処理が終了したかを確認します.
    public static bool IsLevelupEnd()
    {
        bool result = false;
        // Without a scene instance the result is false.
        if (null != Singleton<SceneYorishiroTree>.m_Instance)
        {
            bool b1 = (eState.LEVELUP_TREE != Singleton<SceneYorishiroTree>.m_Instance.m_State);
            bool b2 = (eState.GET_FRUIT != Singleton<SceneYorishiroTree>.m_Instance.m_State);
            bool b3 = (eState.LEVELUP_TREE != Singleton<SceneYorishiroTree>.m_Instance.m_DelayState);

            // Done means not in LEVELUP_TREE and not in a harvest that leads into one. Example:
            // GET_FRUIT with m_DelayState LEVELUP_TREE gives b1 true, b2 false, b3 false, so
            // false; GET_FRUIT with m_DelayState UPDATE gives true; LEVELUP_TREE gives false.
            result = (b1 && (b2 || b3));
        }
        return result;
    }

    // チビ城主の追加をリクエスト.
    public static void RequestAddChibishiro(uint spirits_add_id)
    {
        if (null == Singleton<SceneYorishiroTree>.m_Instance)
        {
            return;
        }

        if (Singleton<SceneYorishiroTree>.m_Instance.m_State != eState.UPDATE)
        {
            return;
        }
        // The add ID is written before any state change, so it is kept through a pending harvest
        // as well.
        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_AddSpiritsIDRequest = spirits_add_id;
        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.ADD_CHIBISHIRO);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.ADD_CHIBISHIRO);
        }
    }

    // チビ城主の転職リクエスト.
    public static void RequestConvertChibishiro(ulong instance_id, uint unit_id)
    {
        if (null == Singleton<SceneYorishiroTree>.m_Instance)
        {
            return;
        }

        if (Singleton<SceneYorishiroTree>.m_Instance.m_State != eState.UPDATE)
        {
            return;
        }
        // インスタンスIDからマスタへ変換.

        // マスタ取得.
        MasterDataRTD.Spirits spirits = null;
        YorishiroTreeData data = YorishiroTreeData.GetInstance();
        if (null != data && null != data.m_Spirits)
        {
            // Linear search of the shared spirits list by instance_id; with no match or no list,
            // spirits stays null, is still stored, and the request goes ahead.
            for (int i = 0; i < data.m_Spirits.Count; i++)
            {
                if (instance_id == data.m_Spirits[i].instance_id)
                {
                    spirits = data.m_Spirits[i];
                    break;
                }
            }
        }

        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_ConvertRequestSpirits = spirits;
        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_ConvertRequestUnitID = unit_id;
        // The result unit ID is set back to 0 before each conversion request.
        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_ConvertResultUnitID = 0;

        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.CONVERT_CHIBISHIRO);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.CONVERT_CHIBISHIRO);
        }
    }

    // チビ城主の指示をリクエスト.
    public static void RequestChibishiroAction(ulong spirits_instance, uint action_id)
    {
        if (null == Singleton<SceneYorishiroTree>.m_Instance)
        {
            return;
        }

        if (Singleton<SceneYorishiroTree>.m_Instance.m_State != eState.UPDATE)
        {
            return;
        }

        // Both command parameters go into the shared data, since the call CHIBISHIRO_COMMAND
        // starts takes no arguments.
        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_CommandSpiritsInsntanceID = spirits_instance;
        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_CommandID = action_id;

        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.CHIBISHIRO_COMMAND);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.CHIBISHIRO_COMMAND);
        }
    }

    // 解雇リクエスト.
    public static void RequestChibishiroDead(ulong spirits_instance)
    {
        if (null == Singleton<SceneYorishiroTree>.m_Instance)
        {
            return;
        }

        if (Singleton<SceneYorishiroTree>.m_Instance.m_State != eState.UPDATE)
        {
            return;
        }

        // The target is stored in the shared data before any state change, so a pending harvest
        // does not lose it.
        Singleton<SceneYorishiroTree>.m_Instance.m_Data.m_DeadSpiritsInsntanceID = spirits_instance;

        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.CHIBISHIRO_DEAD);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.CHIBISHIRO_DEAD);
        }
    }

    // メインメニューへ戻る.
    public void OnClick_ToMainMenu()
    {
        // Unlike the static requests, this instance method only checks the state before acting.
        if (m_State != eState.UPDATE)
        {
            return;
        }
        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            // A pending harvest is sent first, and LOGOUT then follows through m_DelayState.
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.LOGOUT);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.LOGOUT);
        }
    }

    // 次回起動時間が経過したかを返す.
    private bool CheckReLogin(bool foceCheck)
    {
		// m_CheckSpan collects frame time so the clock is compared at most once a second unless
		// foceCheck is true; each real check sets it back to 0.
		m_CheckSpan += Time.deltaTime;
		if(!foceCheck && m_CheckSpan < 1.0f)
		{
            return false;
        }
        m_CheckSpan = 0.0f;
        // 前回ログインしてから指定時間が経過している場合はリログインしなくてはならない.
        TimeSpan timeSpan = (ClientData.GetNowTimeUTC() - m_LastSyncDateUTC);
        // A negative span means the current time is earlier than the last sync, which is also
        // treated as a reason to log in again.
        if (timeSpan.TotalSeconds < 0.0f)
        {
            // 時間がおかしくなっていた場合.
            return true;
        }
        // Example: with the default limit of 600, a span of 599.5 seconds returns false and 600
        // seconds returns true.
        if (m_ForceLoginTimeSec <= timeSpan.TotalSeconds)
        {
            return true;
        }
        
        return false;
    }

    // アプリケーションのポーズ時にリログインチェック（次回起動時にチェックしないとチェックしにくくなるので）.
    void OnApplicationPause(bool pauseStatus)
    {
        // Only resuming (pauseStatus false) is checked, only from UPDATE, and with a forced check
        // that skips the one-second spacing.
        if(pauseStatus)
        {
            return;
        }

        if(m_State != eState.UPDATE)
        {
            return;
        }

        if(!CheckReLogin(true))
        {
            return;
        }

        // From here it mirrors the re-login path in the UPDATE case: fade out, send any pending
        // harvest, go to RELOGIN, pause the tree.
        if (null != Singleton<ResidentManager>.Instance)
        {
            Singleton<ResidentManager>.Instance.FadeOut(0.5f, Dialog.eLoadingType.YORISHIRO_TREE);
        }
        if (Singleton<SceneYorishiroTree>.m_Instance.m_IsGetFruitDelay)
        {
            Singleton<SceneYorishiroTree>.m_Instance.HurryGetNuts(eState.RELOGIN);
        }
        else
        {
            Singleton<SceneYorishiroTree>.m_Instance.ChangeState(eState.RELOGIN);
        }
        m_TreeManager.SetPause(true);
    }

    // エラーコード処理 この画面処理中にエラーコードで指定された値 が来た場合は強制的にタイトルへ戻る.
    private bool CheckSaverError()
    {
        // Only the code YORITREE_RETURN_TITLE counts; any other value of m_LastError is handled by
        // the callers as a normal end.
        return ComManager.IsEnd() && (CommunicationRTD.PROC_CODE.YORITREE_RETURN_TITLE == ComManager.m_LastError);
    }

	//--------------------------------------------------------------------
	// 各シーン状態.
	//--------------------------------------------------------------------
	private enum eState
	{
		/// <summary>
		/// States run in startup order down to SCENE_END; UPDATE and the states after it form the
		/// in-scene loop.
		/// </summary>
		CHECK_MASTER_HASH,      //!< マスタのハッシュ値チェック.
		WAIT_CHECK_HASH,        //!< マスタのハッシュ値終了待ち.

		DOWNLOAD_MASTER,        //!< マスタのダウンロード.
		WAIT_DOWNLOAD,          //!< マスタのダウンロード終了待ち.

        DOWNLOAD_BGM,           //!< 使用するBGMのダウンロード.
		GET_UNITS,              //!< ユニットデータの取得開始.

		LOGIN,                  //!< 宵白の樹の情報を取得していく.

		SCENE_INIT,             //!< シーンの初期化.
		SCENE_INIT_WAIT,        //!< シーン初期化待ち.
		SCENE_START,            //!< シーン開始.
        SCENE_END,              //!< 終了.

		UPDATE,                 //!< シーン内通常処理.
        LEVELUP_TREE,           //!< ツリーのレベルアップ.
        GET_FRUIT,              //!< 収穫.
        ADD_CHIBISHIRO,         //!< チビ城主を１つ加える.
        CONVERT_CHIBISHIRO,     //!< チビ城主を転職させる.
        CHIBISHIRO_COMMAND,     //!< チビ城主にコマンドを送る.
        CHIBISHIRO_DEAD,        //!< 宵白の樹を解雇.
        LOGOUT,                 //!< ログアウト.
        RELOGIN,                //!< リログイン
        TO_MAINMENU,            //!< メインメニューへ.
        TO_TITLEMENU,           //!< エラーコード処理でタイトルへ.
	};

    /// <summary>
    /// Per-master download flags copied from ComManager.m_MasterHash; null until WAIT_CHECK_HASH
    /// reads the reply.
    /// </summary>
    private bool[] m_HashResult;
    /// <summary>
    /// Index into both m_HashResult and YORISHIRO_TREE_MASTERS for the master being downloaded.
    /// </summary>
    private int m_HashIndex;
    // タッチ継続しているためのカウンタ.
    private float m_TouchIntervalCount;
    // ダイアログデータ.
    private Dialog m_Dialog;

    // タッチ状態
    private void UpdateTouch()
    {
        // No touch is handled while the UI reports an action.
        if(m_UIManager.IsUIAction() )
        {
            return;
        }

        bool isTouch = false;
        bool isHold = false;
        // Only a single-finger touch counts; with none or with two or more fingers both flags stay
        // false.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            isTouch = (TouchPhase.Began == touch.phase);
            isHold = (TouchPhase.Moved == touch.phase);
        }

        if(isTouch )
        {
            Vector3 mousePosition = Input.mousePosition;

            // カメラからRayを作成する.
            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            RaycastHit hit;

            // The touch effect is placed through the UI camera, while the ray that picks objects
            // comes from the main camera.
            if (null != m_TouchEffect)
            {
                Camera currentCamera = UICamera.currentCamera;
                Vector3 worldPos = currentCamera.ScreenToWorldPoint(mousePosition);
                m_TouchEffect.transform.position = worldPos;
                m_TouchEffect.Play();
            }

            // Rayが当たったオブジェクトがあるかチェック.
            if (Physics.Raycast(ray, out hit, 500))
            {
                // Only the first collider within 500 units is looked at, and ChibiAI must sit on
                // that same object, not on a parent.
                GameObject go = hit.collider.gameObject;
                if (null != go)
                {
                    // 重なっていないか初期化.
                    ChibiAI chibiAI = go.GetComponent<ChibiAI>();
                    if (null != chibiAI)
                    {
                        // A grave is removed, its chibi is sent to conversion with unit 0, and nut
                        // 60000 with count 1 at position 0 is added to the tree; the conversion
                        // request goes through because UpdateTouch is only called from UPDATE.
                        if (chibiAI.IsGrave())
                        {
                            // なぜか墓石がタッチに引っかかるので使い回す処理を行う.
                            m_ChibishiroManager.DestroyChibishiro(chibiAI);

                            // 実を渡す.
                            RequestConvertChibishiro(chibiAI.GetChibiInstanceID(), 0);

                            // 果実を作成.
                            MasterDataRTD.SpiritsPutNuts start_nuts = new MasterDataRTD.SpiritsPutNuts();
                            start_nuts.nuts_id = 60000;
                            start_nuts.num = 1;
                            start_nuts.pos_id = 0;
                            m_TreeManager.AddFruitCount((uint)60000, start_nuts);
                        }
                        else
                        {
                            // ステータスを開く.
                            m_UIManager.OpenChibishiroStatus(chibiAI);
                        }
                    }
                }
            }
        }

        // タッチリリース
        if(!isTouch )
        {
            // While the finger moves, m_TouchIntervalCount lets only every second Moved frame
            // through to harvesting. Example: the count goes 1 (blocked), 2 (set to 0, allowed), 1
            // (blocked), and so on.
            if(isHold)
            {
                // サウンド連続再生対策.
                m_TouchIntervalCount++;
                if(2 <= m_TouchIntervalCount )
                {
                    m_TouchIntervalCount = 0;
                }
                else
                {
                    isHold = false;
                }
            }
        }

        // タッチしているときか、離した瞬間
        if (isTouch || isHold)
        {
            Vector3 mousePosition = Input.mousePosition;
            // On Began frames and on passed Moved frames the fruit under the touch is looked up
            // and harvested.
            StarFruit touchFruit = m_TreeManager.GetTouchFruit(mousePosition);
            if (null != touchFruit)
            {
                bool isGetNuts = m_TreeManager.HarvestFruit(touchFruit);
                if(isGetNuts)
                {
                    // ログに出す
                    m_Data.SaveTreeNutsLog();
                    // 驚いてもろうまでの状態に移行.
                    m_Data.AddGetFruitList(touchFruit);
                    // Each successful harvest restarts the 3-second countdown and sets the delay
                    // flag, so the Request methods send GetNuts first while it is set.
                    m_FruitDelayTimer = TIME_FRUIT_GET_DELAY;
                    m_IsGetFruitDelay = true;
                }
            }
        }
    }
}
