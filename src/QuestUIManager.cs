/*
 * Loads and instantiates the quest presentation UI for the active quest system. This covers the
 * start, clear and game-over banners, the boss, dragon and boss-rush appearance animations, the
 * combo evaluation, the emergency raid banner and a clear particle effect. The static Init picks
 * the quest system type. Setup then chooses the matching UISet, loads its prefabs from Resources
 * and instantiates each one, inactive, under its anchor, and the Play and Stop methods drive those
 * instances. The damage counter, total damage and damage number prefabs are loaded but not
 * instantiated; they are only handed out as prefabs through the Get methods. Release destroys the
 * instances and drops the prefab references.
 */
using UnityEngine;

public class QuestUIManager : Singleton<QuestUIManager>
{
    /// <summary>
    /// クエストごとのUIのセットを持つクラス
    /// </summary>
    [System.Serializable]
    public class UISet
    {
        // Inspectorでパスのような入力をさせて、プレハブ名を取得する
        public string m_StartQuest;
        public string m_ClearQuest;
        public string m_GameOver;
        public string m_AppearBoss;
        public string m_AppearDragon;
        public string m_AppearBossRush;
        public string m_ComboEval;
        /// <summary>
        /// The private serialized names are filled in the Inspector and only read inside
        /// LoadResource.
        /// </summary>
        [SerializeField] string m_Emergency;
        public string m_ClearEffect;
        [SerializeField] string m_DamageCounter_Party;
        [SerializeField] string m_DamageCounter_Enemy;
        [SerializeField] string m_TotalDamage;
        [SerializeField] string m_DamageNumber;

        /// <summary>
        /// Anchors are optional. A null anchor makes SetupInstance fall back to the manager's base
        /// transform and keep the prefab's own local transform.
        /// </summary>
        public Transform m_AncRoot;
        public Transform m_AncStartQuest;
        public Transform m_AncClearQuest;
        public Transform m_AncGameOver;
        public Transform m_AncAppearBoss;
        public Transform m_AncAppearDragon;
        public Transform m_AncComboEval;

        // ロードの必要がある為、リソースとして管理する
        [System.NonSerialized] public GameObject m_ResourceStartQuest;
        [System.NonSerialized] public GameObject m_ResourceClearQuest;
        [System.NonSerialized] public GameObject m_ResourceGameOver;
        [System.NonSerialized] public GameObject m_ResourceAppearBoss;
        [System.NonSerialized] public GameObject m_ResourceAppearDragon;
        [System.NonSerialized] public GameObject m_ResourceAppearBossRush;
        [System.NonSerialized] public GameObject m_ResourceComboEval;
        [System.NonSerialized] public GameObject m_ResourceEmergency;
        [System.NonSerialized] public GameObject m_ResourceClearEffect;
        [System.NonSerialized] public GameObject m_ResourceDmgCounter_Party;
        [System.NonSerialized] public GameObject m_ResourceDmgCounter_Enemy;
        [System.NonSerialized] public GameObject m_ResourceTotalDamage;
        [System.NonSerialized] public GameObject m_ResourceDamageNumber;

        /// <summary>
        /// プレハブをロードする
        /// </summary>
        public void LoadResource()
        {
            // Each name resolves to a prefab under UI_RESOURCE_PATH, except the clear effect,
            // which loads from EFFECT_RESOURCE_PATH. A missing or empty name leaves its slot null,
            // and Setup then leaves the matching instance null.
            m_ResourceStartQuest = LoadUI(m_StartQuest);
            m_ResourceClearQuest = LoadUI(m_ClearQuest);
            m_ResourceGameOver = LoadUI(m_GameOver);
            m_ResourceAppearBoss = LoadUI(m_AppearBoss);
            m_ResourceAppearDragon = LoadUI(m_AppearDragon);
            m_ResourceAppearBossRush = LoadUI(m_AppearBossRush);
            m_ResourceComboEval = LoadUI(m_ComboEval);
            m_ResourceEmergency = LoadUI(m_Emergency);
            m_ResourceClearEffect = LoadEffect(m_ClearEffect);
            m_ResourceDmgCounter_Party = LoadUI(m_DamageCounter_Party);
            m_ResourceDmgCounter_Enemy = LoadUI(m_DamageCounter_Enemy);
            m_ResourceTotalDamage = LoadUI(m_TotalDamage);
            m_ResourceDamageNumber = LoadUI(m_DamageNumber);
        }

        /// <summary>
        /// UIプレハブをロードして返すヘルパー関数
        /// </summary>
        GameObject LoadUI(string prefabName)
        {
            // An empty name means the set has no such UI. Otherwise the path is folder plus name,
            // e.g. "Start" loads "Prefab/UI/Quest/Start", and the cast yields null if no
            // GameObject exists there.
            if (string.IsNullOrEmpty(prefabName))
            {
                return null;
            }
            GameObject obj = Resources.Load(UI_RESOURCE_PATH + prefabName, typeof(GameObject)) as GameObject;
            return obj;
        }

        /// <summary>
        /// エフェクトプレハブをロードして返すヘルパー関数
        /// </summary>
        GameObject LoadEffect(string prefabName)
        {
            if (string.IsNullOrEmpty(prefabName))
            {
                return null;
            }
            GameObject obj = Resources.Load(EFFECT_RESOURCE_PATH + prefabName, typeof(GameObject)) as GameObject;
            return obj;
        }

        /// <summary>
        /// リソースへの参照を削除する
        /// </summary>
        public void Release()
        {
            // Only drops the prefab references. The instances created from them are destroyed by
            // QuestUIManager.Release.
            m_ResourceStartQuest = null;
            m_ResourceClearQuest = null;
            m_ResourceGameOver = null;
            m_ResourceAppearBoss = null;
            m_ResourceAppearDragon = null;
            m_ResourceComboEval = null;
            m_ResourceEmergency = null;
            m_ResourceClearEffect = null;
            m_ResourceDmgCounter_Party = null;
            m_ResourceDmgCounter_Enemy = null;
            m_ResourceTotalDamage = null;
            m_ResourceDamageNumber = null;
        }
    }

    /// <summary> UIプレハブの親フォルダのパス </summary>
    private static readonly string UI_RESOURCE_PATH = "Prefab/UI/Quest/";
    /// <summary> エフェクトプレハブの親フォルダのパス </summary>
    private static readonly string EFFECT_RESOURCE_PATH = "Prefab/ParticleEffects/";

    // クエストモード毎のUIのセット
    [SerializeField]
    UISet[] m_UISet;

    // 親にする場合はここにアンカーをセットする
    [SerializeField] Transform m_BaseTransform;

    // 表示するUIのセット
    UISet m_SelectedUISet;
    /// <summary>
    /// Null until Setup has run, and null again after Release.
    /// </summary>
    public UISet selectedUISet
    {
        get { return m_SelectedUISet; }
    }

    // Instance
    UIStageStart m_StartQuest;
    UIGameClear m_ClearQuest;
    UIGameOver m_GameOver;
    BossAppear m_AppearBoss;
    BossAppear m_AppearDragon;
    BossAppear m_AppearBossRush;

    UIComboEval m_ComboEval;
    UIEmergency m_Emergency;

    ParticleSystem m_ClearEffect;

    /// <summary> クエストシステムの種類 </summary>
    private GlobalDefines.E_QUEST_SYSTEM_TYPE m_QuestSysType;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        // Destroys the instantiated UI before the singleton base tears down.
        Release();
        base.OnDestroy();
    }

    /// <summary>
    /// 管理クラスの破棄時後始末を行う。
    /// </summary>
    public void Release()
    {
        // Each call destroys the instance's GameObject and nulls the field, so a second Release
        // finds nothing left to destroy.
        DestroyObjcect(ref m_StartQuest);
        DestroyObjcect(ref m_ClearQuest);
        DestroyObjcect(ref m_GameOver);
        DestroyObjcect(ref m_AppearBoss);
        DestroyObjcect(ref m_AppearDragon);
        DestroyObjcect(ref m_AppearBossRush);

        DestroyObjcect(ref m_ComboEval);
        DestroyObjcect(ref m_Emergency);

        DestroyObjcect(ref m_ClearEffect);

        // The set only loses its loaded prefabs. The same object remains in m_UISet, so a later
        // Setup can load it again.
        if (m_SelectedUISet != null)
        {
            m_SelectedUISet.Release();
            m_SelectedUISet = null;
        }
    }

    /// <summary>
    /// プレハブから生成したオブジェクトを破棄する
    /// </summary>
    void DestroyObjcect(ref GameObject obj)
    {
        if (obj != null)
        {
            Destroy(obj);
            obj = null;
        }
    }

    /// <summary>
    /// プレハブから生成したオブジェクトを破棄する
    /// </summary>
    void DestroyObjcect<T>(ref T comp) where T : Component
    {
        // Destroys the whole GameObject the component lives on, not just the component.
        if (comp != null)
        {
            Destroy(comp.gameObject);
            comp = null;
        }
    }

    void Start()
    {
        // No per-frame work; the component only reacts to calls.
        enabled = false;
    }

    /// <summary>
    /// プログラムの初期化シーケンスの最終段階で呼ばれるので
    /// ここでクエストシステムによって切り替えるようにしておく
    /// </summary>
    public static void Init()
    {
        // Defaults to the RTD system when no GameManager exists. The QuestUIManager instance must
        // already exist, since Setup is called on it without a check.
        GlobalDefines.E_QUEST_SYSTEM_TYPE _mode = GlobalDefines.E_QUEST_SYSTEM_TYPE.RTD;
        if (Singleton<GameManager>.Instance != null)
        {
            _mode = Singleton<GameManager>.Instance.questSytemType;
        }
        Singleton<QuestUIManager>.Instance.Setup(_mode);
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    void Setup(GlobalDefines.E_QUEST_SYSTEM_TYPE mode)
    {
        m_QuestSysType = mode;
        int index = (int)mode;
        // A mode with no matching entry falls back to set 0. For example, mode value 4 with three
        // sets selects set 0.
        if (index < 0 || index >= m_UISet.Length)
        {
            index = 0;
        }

        // セットを取得
        m_SelectedUISet = m_UISet[index];

        if (m_SelectedUISet != null)
        {
            m_SelectedUISet.LoadResource();

            UISet ss = m_SelectedUISet;
            // Each instance goes under its set's anchor; the boss-rush banner shares the dragon
            // anchor.
            SetupInstance<UIStageStart>(out m_StartQuest, ss.m_ResourceStartQuest, ss.m_AncStartQuest);
            SetupInstance<UIGameClear>(out m_ClearQuest, ss.m_ResourceClearQuest, ss.m_AncClearQuest);
            SetupInstance<UIGameOver>(out m_GameOver, ss.m_ResourceGameOver, ss.m_AncGameOver);
            SetupInstance<BossAppear>(out m_AppearBoss, ss.m_ResourceAppearBoss, ss.m_AncAppearBoss);
            SetupInstance<BossAppear>(out m_AppearDragon, ss.m_ResourceAppearDragon, ss.m_AncAppearDragon);
            SetupInstance<BossAppear>(out m_AppearBossRush, ss.m_ResourceAppearBossRush, ss.m_AncAppearDragon);

            SetupInstance<UIComboEval>(out m_ComboEval, ss.m_ResourceComboEval, ss.m_AncComboEval);

            // The emergency banner is only created for quests with a nonzero field_crash_id.
            // Otherwise m_Emergency is left untouched, and the emergency methods that check it do
            // nothing while it is null.
            if (ClientData.m_SelectedQuest.field_crash_id != 0)
            {
                //緊急レイドかチェック
                SetupInstance<UIEmergency>(out m_Emergency, ss.m_ResourceEmergency, ss.m_AncRoot);
            }
            
            // The clear effect has no anchor field, so it goes under this manager's own transform
            // with a reset local transform.
            SetupInstance<ParticleSystem>(out m_ClearEffect, ss.m_ResourceClearEffect);

            if (m_ClearQuest != null)
            {
                // m_QuestSysType is the mode given to Setup, so the clear and game-over banners
                // play the quest system's own animations.
                m_ClearQuest.Setup(m_QuestSysType);
            }

            if (m_GameOver != null)
            {
                m_GameOver.Setup(m_QuestSysType);
            }
        }
    }

    /// <summary>
    /// プレハブから生成して変数にセットする
    /// </summary>
    void SetupInstance(out GameObject instObj, GameObject prefab, Transform anchor)
    {
        if (prefab == null)
        {
            instObj = null;
            return;
        }

        instObj = Instantiate(prefab) as GameObject;
        if (instObj != null)
        {
            Transform baseTransform = (anchor != null) ? anchor : m_BaseTransform;
            SetTransformParentAndDeactive(instObj, baseTransform, anchor != null);
        }
    }

    /// <summary>
    /// プレハブから生成して変数にセットする
    /// </summary>
    void SetupInstance<T>(out T instObj, GameObject prefab, Transform anchor) where T : Component
    {
        // A null prefab gives a null field. GetComponent also gives null when the clone has no T
        // component.
        if (prefab == null)
        {
            instObj = null;
            return;
        }

        GameObject obj = Instantiate(prefab) as GameObject;
        if (obj != null)
        {
            instObj = obj.GetComponent<T>();

            // With an explicit anchor, the clone snaps to the anchor's origin at unit scale.
            // Without one, it goes under m_BaseTransform and keeps the prefab's local position,
            // rotation and scale.
            Transform baseTransform = (anchor != null) ? anchor : m_BaseTransform;
            SetTransformParentAndDeactive(obj, baseTransform, anchor != null);
        }
        else
        {
            instObj = null;
        }
    }

    void SetupInstance<T>(out T instObj, GameObject prefab) where T : Component
    {
        if (prefab == null)
        {
            instObj = null;
            return;
        }

        GameObject obj = Instantiate(prefab) as GameObject;
        if (obj != null)
        {
            instObj = obj.GetComponent<T>();
            SetTransformParentAndDeactive(obj, transform, true);
        }
        else
        {
            instObj = null;
        }
    }

    /// <summary>
    /// 引数で指定したアンカーに親を変更して、非アクティブにする
    /// </summary>
    void SetTransformParentAndDeactive(GameObject go, Transform anchor, bool resetLocalTF)
    {
        if (go == null)
        {
            return;
        }

        // If no anchor is available at all, the object stays at the scene root but is still
        // deactivated.
        if (anchor != null)
        {
            Transform goTrans = go.transform;

            if (resetLocalTF)
            {
                // Assigning parent keeps the world pose, so this path then zeroes the local
                // position and sets scale to one. Rotation keeps whatever the world-preserving
                // reparent produced.
                goTrans.parent = anchor;
                goTrans.localPosition = Vector3.zero;
                goTrans.localScale = Vector3.one;
            }
            else
            {
                // Saving the local values and writing them back after the reparent makes the
                // prefab's own local transform apply relative to the new parent, instead of the
                // world pose kept by default.
                Vector3 localPos = goTrans.localPosition;
                Quaternion localRot = goTrans.localRotation;
                Vector3 localScale = goTrans.localScale;

                goTrans.parent = anchor;
                goTrans.localPosition = localPos;
                goTrans.localRotation = localRot;
                goTrans.localScale = localScale;
            }
        }
        // Every created object starts inactive, whichever branch ran above.
        go.SetActive(false);
    }

    /// <summary>
    /// クエスト（マルチ）開始時の演出
    /// </summary>
    public void PlayQuestStart()
    {
        if (m_StartQuest != null)
        {
            m_StartQuest.Play();
        }
    }

    /// <summary>
    /// クエスト開始演出を終了する。
    /// </summary>
    public void StopQuestStart()
    {
        if (m_StartQuest != null)
        {
            // Dropping the reference after End makes any later PlayQuestStart or StopQuestStart
            // call do nothing.
            m_StartQuest.End();
            m_StartQuest = null;   // 多重呼び出し保険のend対策
        }
    }

    /// <summary>
    /// クエストクリア時の演出再生
    /// </summary>
    public void PlayClearQuest()
    {
        if (m_ClearQuest != null)
        {
            m_ClearQuest.PlayClearAnimation();
        }
    }

    /// <summary>
    /// クリアアニメ再生中かのフラグを返す
    /// </summary>
    public bool IsPlayClearQuest()
    {
        // Expects the clear banner to exist, since there is no null check here.
        return m_ClearQuest.IsPlaying();
    }

    /// <summary>
    /// マルチ、残り時間の演出再生
    /// </summary>
    public void PlayMultiRestTimeAnim()
    {
        if (m_ClearQuest != null)
        {
            m_ClearQuest.PlayMultiRestTimeAnimation();
        }
    }

    /// <summary>
    /// クリアアニメ停止
    /// </summary>
    public void StopClearQuest()
    {
        if (m_ClearQuest != null)
        {
            m_ClearQuest.End();
        }
    }

    /// <summary>
    /// クエストクリア演出の座標を返す
    /// </summary>
    public Vector3 GetClearQuestPosition()
    {
        // Returns the clear banner's world position, or the origin when there is none.
        // PlayClearEffect uses it to place the particles.
        if (m_ClearQuest != null)
        {
            return m_ClearQuest.transform.position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// クエスト失敗時の演出再生
    /// </summary>
    public void PlayGameOver()
    {
        if (m_GameOver != null)
        {
            m_GameOver.Play();
        }
    }

    /// <summary>
    /// クエスト失敗時の演出停止
    /// </summary>
    public void StopGameOver()
    {
        if (m_GameOver != null)
        {
            m_GameOver.End();
        }
    }

    /// <summary>
    /// ボス出現演出再生
    /// </summary>
    public void PlayBossAppear(bool isDragon)
    {
        // isDragon picks which of the two appearance banners plays; the other is left untouched.
        if (isDragon)
        {
            if (m_AppearDragon != null)
            {
                m_AppearDragon.PlayAnimation();
            }
        }
        else
        {
            if (m_AppearBoss != null)
            {
                m_AppearBoss.PlayAnimation();
            }
        }
    }

    /// <summary>
    /// ボス出現演出停止
    /// </summary>
    public void StopBossAppear()
    {
        // Stops both banners regardless of which one was started.
        if (m_AppearDragon != null)
        {
            m_AppearDragon.StopAnimation();
        }
        if (m_AppearBoss != null)
        {
            m_AppearBoss.StopAnimation();
        }
    }

    /// <summary>
    /// ボスラッシュ出現演出再生
    /// </summary>
    public void PlayBossRushAppear()
    {
        if (null == m_AppearBossRush)
        {
            return;
        }
        m_AppearBossRush.PlayAnimation();
    }

    /// <summary>
    /// ボスラッシュ出現演出再生完了チェック
    /// </summary>
    public bool IsPlayingBossRushAppear()
    {
        if (null == m_AppearBossRush)
        {
            return false;
        }
        return m_AppearBossRush.IsPlaying();
    }

    /// <summary>
    /// コンボ評価演出用のオブジェクトを取得する
    /// </summary>
    public UIComboEval GetComboEval()
    {
        return m_ComboEval;
    }

    /// <summary>
    /// クエストクリア時のパーティクル再生
    /// </summary>
    public void PlayClearEffect()
    {
        // Activates the effect first because every instance is created inactive, then moves it to
        // the clear banner's position. It is set to loop so it keeps playing until stopped or
        // destroyed.
        if ( m_ClearEffect != null )
        {
            m_ClearEffect.gameObject.SetActive(true);
            m_ClearEffect.transform.position = GetClearQuestPosition();
            m_ClearEffect.loop = true;
            m_ClearEffect.Play();
        }
    }

    /// <summary>
    /// 緊急クエスト発生演出再生
    /// </summary>
    public void PlayEmargency()
    {
        if(m_Emergency != null)
        {
            m_Emergency.m_ContinueDisplayAfterAnimating = true;
            m_Emergency.Play();
        }
    }

    /// <summary>
    /// 緊急クエスト発生後のループ演出再生
    /// </summary>
    public void PlayEmgLabel()
    {
        if(m_Emergency != null)
        {
            m_Emergency.OpenUnderLabelUI();
        }
    }

    /// <summary>
    /// 緊急クエスト発生後のループ演出停止
    /// </summary>
    public void CloseEmgLabel()
    {
        if (m_Emergency != null)
        {
            m_Emergency.CloseUnderLabelUI();
        }
    }

    /// <summary>
    /// 緊急クエスト発生後のループ演出を閉じる
    /// </summary>
    public void StopEmgLabel()
    {
        if (m_Emergency != null)
        {
            m_Emergency.StopUnderLabelUI();
        }
    }

    /// <summary>
    /// 緊急クエスト発生後のループ演出を見せる
    /// </summary>
    public void SetViewEmgLabel(bool isView)
    {
        // Expects the emergency banner to exist, i.e. a quest with a nonzero field_crash_id,
        // because there is no null check here.
        if (isView)
        {
            m_Emergency.ShowLabelUI();
        }
        else
        {
            m_Emergency.HideLabelUI();
        }
    }

    /// <summary>
    /// 緊急クエスト発生演出が終了したかのフラグを取得する
    /// </summary>
    public bool IsPlayEmargency()
    {
        // Reports false when no emergency banner was created.
        bool bRet = false;

        if (m_Emergency != null)
        {
            bRet = m_Emergency.IsPlaying();
        }
        return bRet;
    }
    /// <summary>
    /// ダメージカウンタのプレハブを取得する
    /// </summary>
    /// <param name="isEnemy">敵判定フラグ</param>
    public GameObject GetDamageCounterPrefab(bool isEnemy)
    {
        // Returns the enemy or party counter prefab from the selected set. It is null before
        // Setup, after Release, or when the set names no such prefab.
        if( m_SelectedUISet != null )
        {
            if( isEnemy )
            {
                return m_SelectedUISet.m_ResourceDmgCounter_Enemy;
            }
            return m_SelectedUISet.m_ResourceDmgCounter_Party;
        }
        return null;
    }

    /// <summary>
    /// 総ダメージのプレハブを取得する
    /// </summary>
    public GameObject GetTotalDamagePrefab()
    {
        // Same null cases as the damage counter getter.
        if( m_SelectedUISet != null )
        {
            return m_SelectedUISet.m_ResourceTotalDamage;
        }
        return null;
    }

    /// <summary>
    /// ダメージ数値のプレハブを取得
    /// </summary>
    public GameObject GetDamageNumberPrefab()
    {
        if( m_SelectedUISet != null )
        {
            return m_SelectedUISet.m_ResourceDamageNumber;
        }
        return null;
    }
}
