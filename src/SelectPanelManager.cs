/*
 * Manages a grid of selectable panels on one Unity object. Start sizes the grid from the screen
 * width and spawns PanelX by PanelY panels, linked left and right within each row, and Update
 * slides them into their slots, draws the drag line and pops cleared panels one at a time. Player
 * input builds a selection buffer through AddFirstSelectedPanel and AddSelectedPanel, which check
 * adjacency and soul cost; SendSelectedPanels hands the classes to the battle side and starts a
 * timed clear of that buffer. A bitmask controls whether selection is allowed, and game state
 * handlers switch the panels between field and battle display.
 */
using UnityEngine;

/// <summary>
/// Singleton component that holds every panel reference. Most methods iterate m_Panels without a
/// null check, so they assume Start has already run CreatePanels.
/// </summary>
public class SelectPanelManager : Singleton<SelectPanelManager>
{
    //========================================================
    //########################################################
    // パネル管理
    //########################################################
    //========================================================
    // 全パネル管理
    SelectPanel[] m_Panels;
    // 並びが右端のパネル
    public SelectPanel[] m_RightEndPanels;
    // 選択しているパネル
    SelectPanel[] selectedPanels;
    // 選択しているパネルの数
    public int selectedPanelNum;
    // バトルで消すパネルのインデックスと数
    int selectedPanelClearIndex = -1;
    /// <summary>
    /// selectedPanelClearIndex at -1 means no clear sequence is running. ResetSelectedPanels_ sets
    /// it to 0 and copies the selection size into this count, and UpdateSelectedPanel pops one
    /// panel per step until the index reaches the count.
    /// </summary>
    int selectedPanelClearNum = 0;
    
    //====
    // 初期化
    private bool m_IsInitialized = false;
    /// <summary>
    /// Becomes true only in InitPanel; OnApplicationPause checks it so panels are not reset before
    /// they have been initialised once.
    /// </summary>
    public bool isInitialized
    {
        get { return m_IsInitialized; }
    }

    /// <summary>
    /// Countdown between pops of the clear sequence. It starts at 0, so the very first sequence
    /// pops its first panel on the next Update; later sequences start from whatever remained after
    /// the previous sequence's last step.
    /// </summary>
    float selectPanelClearTime = 0;
    #region アクセサ
    public SelectPanel[] GetPanels
    {
        get { return m_Panels; }
    }

    public int clearPanelNum
    {
        get { return selectedPanelClearNum; }
    }
    #endregion


    //========================================================
    //########################################################
    // パネル管理 設定
    //########################################################
    //========================================================
    // パネルを選択可能にするか
    bool canSelect = true;
    // 現在の選択パネル中なら、直前のパネルと選択点を結ぶ
    bool isSelectedCurrentPosition = false;
    // 選択点
    Vector3 selectedCurrentPosition = Vector3.zero;

    //====
    // サイズ
    public float m_PanelSize = 1.0f;
    /// <summary>
    /// Rows are placed m_PanelSize * PanelSizeHeightScale apart, while panels within a row are
    /// m_PanelSize apart.
    /// </summary>
    public float PanelSizeHeightScale = 0.9f;
    /// <summary>
    /// Multiplied by m_PanelSize once in AlignScreen, then used as the x and y local scale of every
    /// spawned panel.
    /// </summary>
    public float PanelScale = 1.0f;
    // 並びの数
    public int PanelX = 4;
    /// <summary>
    /// PanelX * PanelY fixes the length of m_Panels and of the selection buffer; PanelY is also the
    /// number of rows and of right-end entries.
    /// </summary>
    public int PanelY = 2;
    // 整列の速さ
    public float PanelAlignSpeed = 2.0f;
    // ゲームオブジェクト
    public GameObject PanelObject;
    // 初期化
    public bool RestoreFinish;

    //====
    // 接続線
    [SerializeField]
    private SelectPanelLineRenderer connectLineRenderer = null;

    //====
    // バトル用線
    [SerializeField]
    private BattlePanelManager battlePanelManger = null;

    //========================================================
    //########################################################
    // パネル管理 外部アクセサ
    //########################################################
    //========================================================
    bool isFieldMode = true;
    // バトルかゲームステートが切り替わったらここで色々行う
    float classObjectScaleInterpolater = 0;


    //バトル中効果依存
    public bool m_IsDifferentPanelAttack;
    /// <summary>
    /// When set, AlignPanels returns at once, which freezes panel positions and leaves m_isMoving
    /// unchanged.
    /// </summary>
    public bool m_AlignPanelsStop;
    /// <summary>
    /// Starts true so the first frames after RestoreFinish align the freshly spawned panels;
    /// AlignPanels clears it once every panel has snapped, and MoveToLeftEnd sets it again.
    /// </summary>
    public bool m_isMoving = true;
    public bool TutorialEnd;
    public bool systemlock;
    /// <summary>
    /// Eases a 0..1 value toward 0 in field mode and toward 1 in battle mode at
    /// SelectPanelClassSpriteScaleChangeSpeed per second, then gives each panel's class sprite a
    /// position interpolated between the field and battle positions, with that value as its scale
    /// factor. At a speed of 4, for example, a switch to battle takes a quarter second to go from 0
    /// to 1, and the clamp keeps the last frame's overshoot inside the range.
    /// </summary>
    private void UpdatePanelSize()
    {

		if ( isFieldMode )
		{
			if ( 0 < classObjectScaleInterpolater )
			{
				classObjectScaleInterpolater -= GlobalDefines.SelectPanelClassSpriteScaleChangeSpeed * Time.deltaTime;
			}
		}
		else
		{
			if ( classObjectScaleInterpolater < 1f )
			{
				classObjectScaleInterpolater += GlobalDefines.SelectPanelClassSpriteScaleChangeSpeed * Time.deltaTime;
			}
		}

		classObjectScaleInterpolater = Mathf.Clamp01( classObjectScaleInterpolater );

		Vector3 position = Vector3.Lerp
		( 
			GlobalDefines.SelectPanelFieldClassSpritePosition, 
			GlobalDefines.SelectPanelBattleClassSpritePosition, 
			classObjectScaleInterpolater 
		);
        // The class sprite and the panel object get fixed depths every frame, so a z value set on
        // them elsewhere is overwritten here.
        position.z += 480.0f;

        if(m_Panels != null) {

		    for ( int i = 0; i < m_Panels.Length; ++i )
		    {
			    // Null slots are skipped, which lets this run after UnLoad has nulled the entries.
			    if ( null == m_Panels[i] ) { continue; }

			    m_Panels[i].SetClassObjectPositionAndScale( position, classObjectScaleInterpolater );

			    var pos = m_Panels[i].PanelObject.transform.localPosition;
			    pos.z = -480.0f;

			    m_Panels[i].PanelObject.transform.localPosition = pos;
		    }
        }
	}

    /// <summary>
    /// Drives the clear sequence that SendSelectedPanels starts. Each time the countdown runs out,
    /// the next panel in the selection buffer gets its effect and PopPanel; after the last one the
    /// sequence ends, so AlignPanels and AddFirstSelectedPanel work again.
    /// </summary>
    void UpdateSelectedPanel()
    {
        if (selectedPanelClearIndex >= 0 && selectedPanelClearNum > 0)
        {
            selectPanelClearTime -= Time.deltaTime;
            if (selectPanelClearTime <= 0)
            {
                //チュートリアルバトル中のパネル消去
                if (Singleton<TutorialManager>.Instance != null)
                    TutorialManager.m_TutoDialog.ClickOK();

                // The interval is added to the remaining zero or negative time rather than
                // assigned, so lag carries over. With an interval of 0.2 and a frame that left the
                // timer at -0.05, the next pop comes 0.15 later.
                selectPanelClearTime = selectPanelClearTime + GlobalDefines.SelectPanelBattleDisappearTime;

                // Reads the buffer by clear index, not by selectedPanelNum; the entries survive
                // ClearSelectedPanels, which only resets the count.
                SelectPanel m_BattlePanel = selectedPanels[selectedPanelClearIndex];
                Singleton<ParticleManager>.Instance.PlayEffectDiv1(m_BattlePanel, false);


                m_BattlePanel.PopPanel();
                selectedPanelClearIndex++;

                if (selectedPanelClearIndex >= selectedPanelClearNum)
                {
                    ResetSelectedPanels();
                    Singleton<BattleManager>.Instance.PanelCopyFlg = false;
                }

            }
        }
    }

    /// <summary>
    /// Returns true as soon as any non-null panel reports isDragging; the loop breaks there, so
    /// that true value is what comes back.
    /// </summary>
    public bool GetDragging()
    {
        bool dragging = false;
        for (int i = 0; i < m_Panels.Length; i++)
        {
            if (m_Panels[i] != null)
            {
                dragging = m_Panels[i].isDragging;
                if (dragging)
                    break;
            }
        }
        return dragging;
    }

    //アンロード
    public void UnLoad()
    {
        // Drops every panel, right-end and selection reference. The battle panel manager is
        // unloaded before its own reference is cleared, because it cannot be reached afterwards.
        for (int i = 0; i < m_Panels.Length; i++)
        {
            m_Panels[i] = null;
        }

        for (int i =0;i < m_RightEndPanels.Length;i++)
        {
            m_RightEndPanels[i] = null;
        }

        for (int i = 0; i < selectedPanels.Length; i++)
        {
            selectedPanels[i] = null;
        }

        connectLineRenderer = null;
        battlePanelManger.UnLoad();
        battlePanelManger = null;
        PanelObject = null;

    }

    /// <summary>
    /// Sizes the grid from the screen: each panel is WidthRatio * 2 / PanelX wide, so a ratio of 1
    /// with four columns gives an m_PanelSize of 0.5. The box collider covers four panel widths by
    /// two and is centred one panel size up. Start runs this once, before CreatePanels reads the
    /// size and the scaled PanelScale.
    /// </summary>
    void AlignScreen()
    {
        m_PanelSize = ScreenInfo.WidthRatio * 2.0f / PanelX;
		BoxCollider m_Collider = GetComponent<Collider>() as BoxCollider;

		m_Collider.size = new Vector3(
			m_PanelSize * 4,
			m_PanelSize * 2,
			0.02f
		);
		m_Collider.center = new Vector3(
			0, m_PanelSize, 0
		);
        PanelScale *= m_PanelSize;
    }

    /// <summary>
    /// Allocates the panel, right-end and selection arrays, then spawns the grid row by row. Every
    /// panel of a row is instantiated at the same point, one panel width left of the leftmost slot,
    /// and AlignPanels later spreads them out. With four columns of size 0.5 that point is x =
    /// -1.25, against a leftmost slot of -0.75. Within a row, each panel is linked to the previous
    /// one through LeftPanel and RightPanel, and the last one becomes that row's right end.
    /// </summary>
    void CreatePanels()
    {
        m_Panels = new SelectPanel[PanelX * PanelY];
        m_RightEndPanels = new SelectPanel[PanelY];
        selectedPanels = new SelectPanel[PanelX * PanelY];

        Vector3 firstPos = new Vector3(
            -0.5f * m_PanelSize * (PanelX - 1) - m_PanelSize,
            0.5f * m_PanelSize * PanelSizeHeightScale,
            0);
        // 増加量横
        Vector3 vertSpeed = new Vector3(m_PanelSize, 0, 0);
        // 増加量縦
        Vector3 horiSpeed = new Vector3(0, m_PanelSize * PanelSizeHeightScale, 0);

        // Positions are built in this object's local space and converted to world space, because
        // Instantiate takes a world position.
        firstPos = transform.TransformPoint(firstPos);
        vertSpeed = transform.TransformDirection(vertSpeed);
        horiSpeed = transform.TransformDirection(horiSpeed);

        int count = 0;

        Vector3 itePos = firstPos;
        for (int i = 0; i < PanelY; i++)
        {
            SelectPanel nowLeft = null;
            for (int j = 0; j < PanelX; j++)
            {
                GameObject obj = Instantiate(PanelObject, itePos, Quaternion.identity) as GameObject;
                obj.transform.parent = transform;
                obj.transform.localScale = new Vector3(PanelScale, PanelScale, 0.02f);

                m_Panels[count] = obj.GetComponent<SelectPanel>();
                m_Panels[count].LeftPanel = nowLeft;
                if (nowLeft != null)
                    nowLeft.RightPanel = m_Panels[count];
                nowLeft = m_Panels[count];

                count++;
            }
            m_RightEndPanels[i] = nowLeft;
            // Rows step by the height-scaled size, so with a size of 0.5 and a scale of 0.9 each
            // row starts 0.45 further along the object's y direction.
            firstPos = firstPos + horiSpeed;
            itePos = firstPos;
        }

        // Every UIWidget under this object, including those on the new panels, is registered with
        // this object's UIPanel.
        UIPanel uipanel = GetComponent<UIPanel>() as UIPanel;
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>() as UIWidget[];

        foreach (UIWidget w in widgets)
        {
            uipanel.AddWidget(w);
        }

    }

    /// <summary>
    /// パネルをシステムロックをかける
    /// </summary>
    public void SetSystemLock(bool flg)
    {
        // While flg is true, each panel's data is locked and its collider disabled; false reverses
        // both. GetActivePanelNum counts the panels whose data is not locked.
        foreach (SelectPanel panel in m_Panels)
        {
            panel.PanelData.Lock = flg;
            panel.gameObject.GetComponent<Collider>().enabled = !flg;
        }

        systemlock = flg;
    }


    #region Enable/Disable
    // ========================================================
    /// <summary>
    ///  選択可能か
    /// EnableSelect, DisableSelectを呼ぶ回数を一致させる必要がある
    /// </summary>
    public bool CanSelect()
    {
        return canSelect;
    }

    // フラグのビットマスクに使う。ビットを前半と後半に分ける
    public enum DisableBit
    {
        /// <summary>
        /// Each reason for blocking selection owns one bit: 0, 8, 16, 17 or 31. Bit 31 is the sign
        /// bit, so DebugMenu equals int.MinValue, which is why the cast is unchecked.
        /// </summary>
        Default     = unchecked((int)(1 << 0)),

        QuestChat    = 1 << 8,
        System      = 1 << 16,
        EndQuest    = 1 << 17,
        DebugMenu   = unchecked((int)(1 << 31)),
    }
    /// <summary>
    /// Selection is enabled exactly when this mask is 0. Because each reason is a single bit, two
    /// disables with the same bit are undone by one enable, while two different bits must both be
    /// enabled again.
    /// </summary>
    private int m_DisableFlag = 0;

    public void EnableSelect( DisableBit bit = DisableBit.Default )
    {
        Debug.Log( ">>>> EnableSelect : " + bit + " : " + m_DisableFlag );

        int m_OldFlag = m_DisableFlag;
        m_DisableFlag &= ~(int)bit;

        // Only the change from some bits set to none calls EnableSelect_. Enabling a bit that was
        // never set, or enabling while other bits remain, only updates the mask: with QuestChat
        // and System set, enabling System leaves selection disabled.
        if ( m_OldFlag != 0 && m_DisableFlag == 0 )
        {
            EnableSelect_();
        }
    }

    public void DisableSelect( DisableBit bit = DisableBit.Default )
    {
        Debug.Log( ">>>> DisableSelect : " + bit + " : " + m_DisableFlag );

        int m_OldFlag = m_DisableFlag;
        m_DisableFlag |= (int)bit;

        // Only the first bit to be set calls DisableSelect_; later disables with other reasons
        // just add to the mask.
        if ( m_OldFlag == 0 && m_DisableFlag != 0 )
        {
            DisableSelect_();
        }
    }

    // EnableSelect / DisableSelect の実装
    private void EnableSelect_()
    {
        // Each panel is told the current mode along with the change, so it can pick its field or
        // battle appearance.
        canSelect = true;
        foreach (SelectPanel panel in m_Panels)
        {
            panel.OnEnableSelect(isFieldMode);
        }
        m_DisableFlag = 0;
    }
    private void DisableSelect_()
    {
        canSelect = false;
        foreach (SelectPanel panel in m_Panels)
        {
            panel.OnDisableSelect(isFieldMode);
        }
        // Hiding the battle lines here pairs with UpdateDottedLine, which only shows them while
        // canSelect is true.
        battlePanelManger.HideLines();
    }
    #endregion


    public bool IsFieldMode()
    {
        return isFieldMode;
    }

    /// <summary>
    /// Registered in Start for the field and battle game states. Each handler sets isFieldMode and
    /// passes it to every panel, while UpdatePanelSize eases the class sprites toward the new mode
    /// over the following frames.
    /// </summary>
    private void ChangeGameStateFieldHandler(GameStatusManager.GameState oldState)
    {
        isFieldMode = true;
        foreach (SelectPanel panel in m_Panels)
        {
            panel.ChangeMode(isFieldMode);
        }
    }

    private void ChangeGameStateBattleHandler(GameStatusManager.GameState oldState)
    {
        isFieldMode = false;
        foreach (SelectPanel panel in m_Panels)
        {
            panel.ChangeMode(isFieldMode);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    //========================================================
    //
    // Unityでのデータ更新関数等々

    void Start()
    {
        // The order matters. AlignScreen computes the size and scale that CreatePanels uses,
        // CreatePanels must fill m_Panels before DisableSelect iterates it, and the battle lines
        // are created with the same grid size.
        AlignScreen();

        CreatePanels();

        // The mask starts at 0, so this first disable always reaches DisableSelect_, and play
        // begins with selection off until the Default bit is enabled again.
        DisableSelect(DisableBit.Default);

        battlePanelManger.CreateLines( PanelX, PanelY, m_PanelSize, PanelSizeHeightScale );

        //ゲームステート切り替えた時にスプライトのスケールを切り替えます
        AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
        AppSingleton<GameStatusManager.StatusManager>.Instance.AddChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);

        // Sets the field directly rather than through lastQuest, so mb_PanelReload stays true and
        // the initial alignment still runs.
        if (ClientData.IsLastQuest())
            mb_LastQuest = true;

    }


    protected override void OnDestroy()
    {
        // The status manager may already be gone during shutdown, so the handlers are removed only
        // if it still exists.
        if (AppSingleton<GameStatusManager.StatusManager>.Instance != null)
        {
            AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateField, ChangeGameStateFieldHandler);
            AppSingleton<GameStatusManager.StatusManager>.Instance.RemoveChangeGameStateHandler(GameStatusManager.GameState.GameStateBattle, ChangeGameStateBattleHandler);
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Starts at 8 and only grows, through AddTurnCount.
    /// </summary>
    private int TurnCount = 8;
    public int turnCount
    {
        get { return TurnCount; }
    }
    public void  AddTurnCount()
    {
        TurnCount++;
    }

    /// <summary>
    /// Returns the panel data of the idx-th selected panel in selection order, or null when idx is
    /// past the current selection.
    /// </summary>
    public Panel GetSelectedPanel(int idx)
    {
        if (idx >= selectedPanelNum)
        {
            return null;
        }
        return selectedPanels[idx].PanelData;
    }

    private bool mb_LastQuest = false;
    public bool lastQuest
    {
        get { return mb_LastQuest; }
        // Setting this to true also turns off panel realignment in Update; setting it to false
        // turns realignment back on.
        set { mb_LastQuest = value; mb_PanelReload = !mb_LastQuest;}
    }
    private bool mb_PanelReload = true;
    /// <summary>
    /// Nothing runs until RestoreFinish is set from outside. While panels are moving and
    /// realignment is on, AlignPanels runs. Otherwise lastQuest is set on the last quest, which
    /// stops further alignment, so on that quest the panels align once and then stay where they
    /// are.
    /// </summary>
    void Update()
    {
        if (RestoreFinish == true)
        {
            if (m_isMoving == true && mb_PanelReload == true)
                AlignPanels();
            else
            {
                if (ClientData.IsLastQuest())
                    lastQuest = true;
            }

            // The dotted battle lines are refreshed only in battle mode, once the panels have
            // stopped and selection is allowed.
            if (m_isMoving == false && canSelect == true && isFieldMode == false)
            {
                UpdateDottedLine();
            }

            UpdateConnectLine();
            UpdatePanelSize();
            UpdateSelectedPanel();

            // Unit highlighting follows the global game state rather than isFieldMode.
            if (AppSingleton<GameStatusManager.StatusManager>.Instance.CurrentGameState == GameStatusManager.GameState.GameStateBattle)
            {
                UpdateUnitBrightness();
            }
        }
    }

    private bool m_RequestThunderUpper = false;
    private bool m_RequestThunderLower = false;

    /// <summary>
    /// Thunder requests made by the class-change methods during this frame are played here, at most
    /// one effect per row flag.
    /// </summary>
    void LateUpdate()
    {
        StartThunderEffect();
    }
    //========================================================
    //
    // パネル操作のメインメソッド群

    public void InitPanel()
    {
        // Runs in two passes: every panel is initialised first, and then every panel's mb_Used
        // flag is cleared, so Init cannot leave that flag set.
        for (int i = 0; i < m_Panels.Length; i++)
        {
            if (m_Panels[i] != null)
                m_Panels[i].Init();
        }

        for (int i = 0; i < m_Panels.Length; i++)
        {
            if (m_Panels[i] != null)
                m_Panels[i].mb_Used = false;
        }

        m_IsInitialized = true;
    }

    public void ChangePanelPos_LastQuest990()
    {
        Vector3 pos = base.gameObject.transform.localPosition;
        pos.z = -450.0f;

        base.gameObject.transform.localPosition = pos;

    }

    public int GetActivePanelNum()
    {
        int result = 0;
        foreach (SelectPanel panel in m_Panels)
        {
            if (!panel.PanelData.Lock)
            {
                ++result;
            }
        }
        return result;
    }

    /// <summary>
    /// Highlights each party unit that is not jumping and can attack the class of at least one
    /// selected panel, and returns the other units to normal colour. The shared brightness counter
    /// advances while any unit is highlighted and resets when none is; with no selection, for
    /// example, every unit goes normal and the counter resets.
    /// </summary>
    void UpdateUnitBrightness()
    {
        bool flg = false;
        bool flg2 = false;

        int unitCount = Party.GetUnitNum();

        for (int i = 0; i < unitCount; ++i)
        {
            Character unit = Party.GetUnit(i);
            if (unit == null)
            {
                continue;	// an empty party place
            }

            flg2 = false;
            if (!unit.CharaData.IsJumpping())
            {
                for (int j = 0; j < selectedPanelNum; ++j)
                {
                    if (unit.CharaData.IsCanAttackClass(selectedPanels[j].PanelData.CharacterClass, true))
                    {
                        unit.PlayAnimation_Brightness();
                        flg = true;
                        flg2 = true;
                        break;
                    }
                }
            }

            if (!flg2)
            {
                unit.ChangeNormalColor();
            }
        }

        if (flg)
        {
            Character.AddBrightnessCount();
        }
        else
        {
            Character.ResetBrightnessParam();
        }
    }

    /// <summary>
    /// Eases each row's panels toward their slots, from right to left, by a fraction of the
    /// remaining distance each frame, then rebuilds the up and down links between rows. It does
    /// nothing while m_AlignPanelsStop is set or a clear sequence is running, that is while
    /// selectedPanelClearIndex is 0 or more.
    /// </summary>
    void AlignPanels()
    {
        if (m_AlignPanelsStop == true)
            return;

        if (selectedPanelClearIndex >= 0)
        {
            return;
        }

        bool moveFinish = true;
        for (int i = 0; i < PanelY; i++)
        {
            SelectPanel m_Right = m_RightEndPanels[i];
            if (m_Right.mb_Used == true) m_Right.mb_Used = false;

            // The stored right end is followed through RightPanel links, so the row's current
            // right end is used even if the stored one has since gained a right neighbour.
            while (m_Right.RightPanel != null)
            {
                m_Right = m_Right.RightPanel;
            }
            m_RightEndPanels[i] = m_Right;

            // The right end's slot is half the row width minus half a panel. With four columns of
            // size 0.5, the slots are 0.75, 0.25, -0.25 and -0.75 as the walk moves left.
            float pointx = 0.5f * m_PanelSize * (PanelX - 1);
            while (m_Right != null)
            {
                Vector3 rightPos = m_Right.gameObject.transform.localPosition;
                // t is clamped to 1, so a very long frame puts the panel straight onto its slot.
                // At speed 2 and 60 frames per second, t is about 0.033, so each frame covers
                // about 3.3% of the remaining distance; once a step would be under 0.0001, the
                // panel is placed exactly on the slot.
                float t = Mathf.Clamp01(PanelAlignSpeed * Time.deltaTime);
                float newPos = rightPos.x * (1 - t) + pointx * t;
                if (Mathf.Abs(rightPos.x - newPos) < 0.0001f)
                {
                    rightPos.x = pointx;
                }
                else
                {
                    rightPos.x = newPos;
                    moveFinish = false;
                }
                m_Right.gameObject.transform.localPosition = rightPos;

                m_Right = m_Right.LeftPanel;
                pointx -= m_PanelSize;
            }


        }



        // Walking both rows leftwards from their right ends, each panel in row i gets the matching
        // panel of row i-1 as its DownPanel, and that panel gets it as its UpPanel. The first row
        // built therefore gets no DownPanel here and the last row gets no UpPanel, and
        // ChangeClassPanel_Row picks rows by exactly that.
        for (int i = 1; i < PanelY; i++)
        {
            SelectPanel upPanel = m_RightEndPanels[i - 1];
            SelectPanel downPanel = m_RightEndPanels[i];

            while (downPanel != null)
            {
                downPanel.DownPanel = upPanel;
                upPanel.UpPanel = downPanel;

                downPanel = downPanel.LeftPanel;
                upPanel = upPanel.LeftPanel;
            }
        }

        // m_isMoving stays true until a frame in which every panel was already within the snap
        // distance.
        if (moveFinish)
        {
            m_isMoving = false;
        }
        else
        {
            m_isMoving = true;
        }
    }

    /// <summary>
    /// Puts the panel two panel widths left of its right neighbour, or at the spawn x when it has
    /// none, and restarts alignment so that it slides back into its slot.
    /// </summary>
    public void MoveToLeftEnd(SelectPanel panel)
    {
        Vector3 pos = panel.gameObject.transform.position;
        // ある場合は
        if (panel.RightPanel != null)
        {
            pos.x = panel.RightPanel.transform.position.x - m_PanelSize * 2;
        }
        else
        {
            pos.x = -0.5f * m_PanelSize * (PanelX - 1) - m_PanelSize;
        }

        panel.gameObject.transform.position = pos;
        m_isMoving = true;


    }

    //========================================================
    //パネル選択描画メソッド

    void UpdateDottedLine()
    {
        // The battle lines receive the last selected panel, or null with no selection, plus the
        // soul left after paying for the current selection.
        if (selectedPanelNum > 0)
        {
            battlePanelManger.UpdateLines(selectedPanels[selectedPanelNum - 1], m_RightEndPanels, Party.Soul - GetSoulCount());
        }
        else
        {
            battlePanelManger.UpdateLines(null, m_RightEndPanels, Party.Soul - GetSoulCount());
        }

        battlePanelManger.ShowLines();
    }

    // 予め呼んでおく
    public bool AddFirstSelectedPanel(SelectPanel panel)
    {
        // Refused while a clear sequence is still popping panels, because starting a new selection
        // would overwrite the buffer entries that sequence reads.
        if (selectedPanelClearIndex >= 0)
        {
            return false;
        }

        // 前の状態を削除
        ClearSelectedPanels();
        
        // After the clear, this always fills slot 0 and makes the count 1.
        selectedPanels[selectedPanelNum] = panel;
        selectedPanelNum++;


        Singleton<ParticleManager>.Instance.PlayEffectPut(panel.transform.position);

        m_SelectedPanelDiffer = false;
		{
            // The differ counter is armed for this selection only if the battle manager, its
            // target enemy and that enemy's attack logic all exist and the PANEL_DIFFER_COUNTER
            // pattern is active; any missing link yields false.
            var bm = Singleton< BattleManager >.Instance;
            var e = (null != bm ) ? bm.targetEnemy : null;
            var atkLM = (null != e) ? e.attackLogicManager : null;

			m_EnablePanelDifferCounterLogic = 
                null != atkLM && atkLM.IsAttackPatternActive( Enemy.AttackPattern.PANEL_DIFFER_COUNTER );
		}
        UpdatePanelDifferCounterIcon();

        return true;
    }

    // 選択してないかで
    public bool AddSelectedPanel(SelectPanel panel)
    {
        // Extends a selection begun with AddFirstSelectedPanel, so it fails when nothing is
        // selected.
        if (selectedPanelNum == 0)
        {
            return false;
        }

        Singleton<UIStatusManager>.Instance.SetPlayerUIEnable(false);
        // もし今回のがreturn後のならとり消し
        // 後ろから2番目は今から判定しようとしてるのをとり消すのがここに来る
        for (int i = 0; i < selectedPanelNum; i++)
        {
            if (selectedPanels[i] == panel)
            {
                if (i == selectedPanelNum - 2)
                {
                    for (int j = i + 1; j < selectedPanelNum; j++)
                    {
                        selectedPanels[j].isConnected = false;
                    }
                    selectedPanelNum = i + 1;
                    Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelDisconnect);
                    Singleton<BattleManager>.Instance.m_Chain.CountDown();
                    Singleton<BattleManager>.Instance.m_Chain.SetSoul(GetSoulCount());

                    m_SelectedPanelDiffer = CheckIsDifferentPanel();
                    UpdatePanelDifferCounterIcon();
                    UpdateSelectedClassPanel();
                }
                return true;
            }
        }

        // お互い全く違う場所だったら
        Vector3 v = selectedPanels[selectedPanelNum - 1].gameObject.transform.position - panel.gameObject.transform.position;
        float m = v.magnitude;
        if (m > m_PanelSize * 1.5f)
        {
            return false;
        }

        //Party.Soul現在の魂

        selectedPanels[selectedPanelNum] = panel;
        selectedPanelNum++;


        // The panel was appended first so that GetSoulCount prices the new selection; it is
        // removed again if that cost exceeds the party's soul.
        int soul = GetSoulCount();
        if (soul > Party.Soul)
        {
            selectedPanelNum--;
            return false;
        }


        // 一致していたら
        if (panel.PanelData.CharacterClass == selectedPanels[selectedPanelNum - 2].PanelData.CharacterClass)
        {
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnect);
        }
        else
        {
            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelConnectWeak);
            if (Party.SoulFreeFlg == false && PassiveSkillManager.GetLifeSoulFree() == false)
                UICounterFactory.SoulSubCreate(1);

        }
        Singleton<BattleManager>.Instance.m_Chain.SetSoul(GetSoulCount());
        Singleton<BattleManager>.Instance.m_Chain.CountUp();
        Singleton<ParticleManager>.Instance.PlayEffectPut(panel.transform.position);

        m_SelectedPanelDiffer = CheckIsDifferentPanel();
        UpdatePanelDifferCounterIcon();
        UpdateSelectedClassPanel();
        
        return true;
    }

    /// <summary>
    /// Appends without the adjacency, duplicate, soul or clear-sequence checks of AddSelectedPanel,
    /// and without its sounds or chain updates.
    /// </summary>
    public bool AddSelectedPanel_ForSkill(SelectPanel panel)
    {
        SelectPanel lastpanel = null;
        if (selectedPanelNum > 0)
            lastpanel = selectedPanels[selectedPanelNum - 1];

        selectedPanels[selectedPanelNum] = panel;
        selectedPanelNum++;

        return true;
    }



    /// <summary>
    /// Disconnects the selected panels and resets the count but leaves the buffer entries in place;
    /// the clear sequence started just before in SendSelectedPanels still reads them.
    /// </summary>
    public void ClearSelectedPanels()
    {
        for (int i = 0; i < selectedPanelNum; i++)
        {
            selectedPanels[i].isConnected = false;
        }
        selectedPanelNum = 0;

        m_SelectedPanelDiffer = false;
        UpdatePanelDifferCounterIcon();
    }

    /// <summary>
    /// Does the same as ClearSelectedPanels and also ends dragging on each selected panel.
    /// </summary>
    public void ClearSelectedPanelAll()
    {
        for (int i = 0; i < selectedPanelNum; i++)
        {
            selectedPanels[i].isConnected = false;
            selectedPanels[i].isDragging = false;
        }
        selectedPanelNum = 0;

        m_SelectedPanelDiffer = false;
        UpdatePanelDifferCounterIcon();
    }

    //バトルチェイン処理で使う
    public void ResetSelectedPanels_()
    {
        // Starts the clear sequence over the current selection. It must run before
        // ClearSelectedPanels sets the count to 0, or the sequence would have no panels.
        selectedPanelClearIndex = 0;
        selectedPanelClearNum = selectedPanelNum;
    }

    //バトルチェイン処理で使う
    public void ResetSelectedPanels()
    {
        // Ends or aborts the clear sequence; the value -1 lets AlignPanels and
        // AddFirstSelectedPanel run again.
        selectedPanelClearIndex = -1;
        selectedPanelClearNum = 0;
    }

    public void AddSelectedCurrentPosition(Vector3 pos)
    {
        // UpdateConnectLine draws this pointer position as a trailing segment after the last
        // selected panel until ClearSelectedCurrentPosition is called.
        selectedCurrentPosition = pos;
        isSelectedCurrentPosition = true;
    }

    public void ClearSelectedCurrentPosition()
    {
        isSelectedCurrentPosition = false;
    }

    /// <summary>
    /// Passes the selected classes, in selection order, together with how many of those panels are
    /// special, to skill and battle processing. It then queues the same panels for the timed clear,
    /// empties the selection and calls SetNextPanel on each queued panel. With an empty selection
    /// it does nothing and returns false.
    /// </summary>
    public bool SendSelectedPanels()
    {
        if (selectedPanelNum == 0)
        {
            return false;
        }

        GlobalDefines.PANEL_ACTION_CLASS[] selectedPanelArray = new GlobalDefines.PANEL_ACTION_CLASS[selectedPanelNum];
        for (int i = 0; i < selectedPanelNum; i++)
        {
            selectedPanelArray[i] = selectedPanels[i].PanelData.CharacterClass;
        }

        int spPanelNum = 0;
        for ( int i = 0; i < selectedPanelNum; ++i )
        {
            if ( selectedPanels[i].isSpPanel ) { spPanelNum++; }
        }

        OnSendSelectedPanels_SkillProcess(selectedPanelArray,selectedPanelNum,spPanelNum);


        ResetSelectedPanels_();
        ClearSelectedPanels();
        Singleton<SelectPanelManager>.Instance.SelectedPanelsNextSet();

        return true;
    }

    private void OnSendSelectedPanels_SkillProcess(GlobalDefines.PANEL_ACTION_CLASS[] panelArray,int selectedPanelNum,int spPanelNum)
    {
        // Recorded before the selection is cleared, because CheckIsDifferentPanel reads the live
        // buffer.
        m_IsDifferentPanelAttack = CheckIsDifferentPanel();

        PassiveSkillManager.OnSelectedPanels(panelArray,selectedPanelNum);

        // While time is stopped, the classes are added to the pending battle panels and the chain
        // display fades out; otherwise they are sent normally and the completion skills are
        // checked across the whole board.
        if (Singleton<BattleManager>.Instance.TimeStopFlg)
        {
            battlePanelManger.SendClassPanelsAdd(panelArray, selectedPanelNum);
            Singleton<BattleManager>.Instance.m_Chain.FadeOut(true);
        }
        else
        {
            battlePanelManger.SendClassPanels(panelArray, selectedPanelNum);

            PassiveSkillManager.CheckPanelCompSkill(m_Panels,true,true,true,true);
        }

        PassiveSkillManager.SetSlashPanelLinkNum(selectedPanels,selectedPanelNum);

        Singleton<PanelSkillManager>.Instance.ExecPanelSkill(PanelSkillManager.SkillPhase.BATTLE,spPanelNum, selectedPanelNum);

    }



    /// <summary>
    /// Sends the current selection's classes to the battle side without clearing or popping
    /// anything; it is refused with an empty selection or while time is stopped.
    /// </summary>
    public bool SendBattlePanels()
    {
        if (selectedPanelNum == 0)
        {
            return false;
        }

        if (Singleton<BattleManager>.Instance.TimeStopFlg)
            return false;

        GlobalDefines.PANEL_ACTION_CLASS[] selectedPanelArray = new GlobalDefines.PANEL_ACTION_CLASS[selectedPanelNum];
        for (int i = 0; i < selectedPanelNum; i++)
        {
            selectedPanelArray[i] = selectedPanels[i].PanelData.CharacterClass;
        }

        battlePanelManger.SendClassBattlePanels(selectedPanelArray, selectedPanelNum);

        return true;
    }

    /// <summary>
    /// Returns zero when nothing is selected or life soul is free; otherwise the battle panel
    /// manager prices the selected classes in order.
    /// </summary>
    public int GetSoulCount()
    {
        if (selectedPanelNum == 0)
        {
            return 0;
        }

        if ( PassiveSkillManager.GetLifeSoulFree() )
        {
            return 0;
        }


        GlobalDefines.PANEL_ACTION_CLASS[] selectedPanelArray = new GlobalDefines.PANEL_ACTION_CLASS[selectedPanelNum];
        for (int i = 0; i < selectedPanelNum; i++)
        {
            selectedPanelArray[i] = selectedPanels[i].PanelData.CharacterClass;
        }

        return battlePanelManger.GetSoulCount(selectedPanelArray, selectedPanelNum);
    }

    
    /// <summary>
    /// Returns true as soon as two consecutive selected panels differ in class, which means the
    /// selection is not all one class: A, A, B gives true at the third panel. It reads slot 0, and
    /// every caller here runs it with at least one panel selected.
    /// </summary>
    public bool CheckIsDifferentPanel()
    {
        GlobalDefines.PANEL_ACTION_CLASS temp = selectedPanels[0].PanelData.CharacterClass;
        for (int i = 0; i < selectedPanelNum; i++ )
        {
            if ( temp != selectedPanels[i].PanelData.CharacterClass )
            {
                return true;
            }
            else
            {
                temp = selectedPanels[i].PanelData.CharacterClass;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets one line vertex at the class icon of each selected panel, plus a trailing vertex at the
    /// pointer when one is set and the buffer is not full, then sets the vertex count to match,
    /// which is 0 with no selection.
    /// </summary>
    void UpdateConnectLine()
    {
        
        int sensNum = selectedPanelNum;

        // パネル自体の色変更
        if (selectedPanelNum > 0)
        {
            GlobalDefines.PANEL_ACTION_CLASS now = selectedPanels[0].PanelData.CharacterClass;
            for (int i = 0; i < selectedPanelNum; i++)
            {
                GlobalDefines.PANEL_ACTION_CLASS class_ = selectedPanels[i].PanelData.CharacterClass;

                Color color = GlobalDefines.SelectPanelLineCancelColor;
                // Without a pointer position, every vertex gets the cancel colour. With one, an
                // armed differ counter overrides everything else; otherwise each vertex is
                // coloured by whether its class matches the previous panel's, so the first vertex
                // always counts as the same class.
                if (isSelectedCurrentPosition)
                {
                    if ( EnablePanelDifferCounter() )
                    {
                        color = GlobalDefines.SelectPanelLineConnectDifferentClassColor2;
                    }
                    else if (now == class_)
                    {
                        color = GlobalDefines.SelectPanelLineConnectSameClassColor;
                    }
                    else
                    {
                        color = GlobalDefines.SelectPanelLineConnectDifferentClassColor;
                    }
                }
                connectLineRenderer.SetPosition(i, selectedPanels[i].GetClassIconPosition(), color);

                now = class_;
            }

            if (sensNum < PanelX * PanelY && isSelectedCurrentPosition)
            {
                connectLineRenderer.SetPosition(sensNum, selectedCurrentPosition, GlobalDefines.SelectPanelLineCancelColor);
                sensNum++;
            }
        }

        if (connectLineRenderer != null)
            connectLineRenderer.SetVertexCount(sensNum);
    }




    /// <summary>
    /// Changes panels of class src to dest, or every panel when src equals dest, then refreshes the
    /// completion skill display. With changeSelectPanel false, panels that already hold pending
    /// next data keep their class. Both thunder effects are requested for the next LateUpdate.
    /// </summary>
    public void ChangeClassPanel(GlobalDefines.PANEL_ACTION_CLASS src, GlobalDefines.PANEL_ACTION_CLASS dest,bool changeSelectPanel = true)
    {
        m_RequestThunderUpper = true;
        m_RequestThunderLower = true;

        if (src == dest)//無色なら
        {
            foreach (SelectPanel panel in m_Panels)
            {
                if (changeSelectPanel == false && panel.NextPanelData != null)
                    continue;

                panel.PanelData.CharacterClass = dest;
                panel.UpdatePanel();
            }
        }

        foreach (SelectPanel panel in m_Panels)
        {
            if (changeSelectPanel == false && panel.NextPanelData != null)
                continue;

            if (panel.PanelData.CharacterClass == src)
            {
                panel.PanelData.CharacterClass = dest;
                panel.UpdatePanel();
            }
        }

        PassiveSkillManager.CheckPanelCompSkillUpdateUI(m_Panels);
    }


    /// <summary>
    /// Returns one flag per panel with num of them set: the first num are marked, then three random
    /// swaps are made per panel. idx2 is idx1 plus an offset from 1 to count-1, so with at least
    /// two panels it always names a different slot; with 8 panels that means 24 swaps, and a num at
    /// or above the panel count marks them all.
    /// </summary>
    private bool[] SelectPanelRandom( int num )
    {
        int allCount = m_Panels.Length;

        bool[] changePanels = new bool[allCount]; 

        for (int i = 0; i < allCount; i++)
        {
            changePanels[i] = i < num ? true : false; 
        }

        {
            int shuffleCount = allCount * 3;
            for (int i = 0; i < shuffleCount; ++i)
            {
                int idx1 = Random.Range(0, allCount);
                int idx2 = (Random.Range(1, allCount) + idx1) % allCount;

                bool temp = changePanels[idx1];
                changePanels[idx1] = changePanels[idx2];
                changePanels[idx2] = temp;
            }
        }

        return changePanels;

    }

    /// <summary>
    /// Gives each selected panel its next data first, then changes num randomly chosen panels to
    /// dest.
    /// </summary>
    public void ChangeClassPanel( GlobalDefines.PANEL_ACTION_CLASS dest, int num )
    {
        m_RequestThunderUpper = true;
        m_RequestThunderLower = true;

        if (selectedPanelNum >= 0)
        {
            for (int i = 0; i < selectedPanelNum; i++)
            {
                SelectPanel panel = selectedPanels[i];

                panel.SetNextPanel();
            }
        }



        bool[] changePanels = SelectPanelRandom(num);

        int allCount = m_Panels.Length;
        for (int i = 0; i < allCount; i++)
        {
            if (changePanels[i])
            {
                SelectPanel panel = m_Panels[i];
                panel.ChangeClass(dest);
                panel.UpdatePanel();
            }
        }
    }

    /// <summary>
    /// Changes the top row (panels with no UpPanel) or the bottom row (no DownPanel) to dest, after
    /// giving the selected panels in that row their next data. The thunder flags are OR'd, so a
    /// second call in the same frame for the other row keeps both requests.
    /// </summary>
    public void ChangeClassPanel_Row(GlobalDefines.PANEL_ACTION_CLASS dest, bool isUpper)
    {
        m_RequestThunderUpper |= isUpper;
        m_RequestThunderLower |= !isUpper;

        if (selectedPanelNum >= 0)
        {
            for (int i = 0; i < selectedPanelNum; i++)
            {
                if (isUpper && selectedPanels[i].UpPanel == null)
                {
                    selectedPanels[i].SetNextPanel();
                }
                else if (!isUpper && selectedPanels[i].DownPanel == null)
                {
                    selectedPanels[i].SetNextPanel();
                }
            }
        }

        int allCount = m_Panels.Length;
        for (int i = 0; i < allCount; i++)
        {
            SelectPanel panel = m_Panels[i];
            if (isUpper && panel.UpPanel == null)
            {
                panel.ChangeClass(dest);
                panel.UpdatePanel();
            }
            else if (!isUpper && panel.DownPanel == null)
            {
                panel.ChangeClass(dest);
                panel.UpdatePanel();
            }
        }
    }

    /// <summary>
    /// Adds num randomly chosen panels to the selection through the skill path, in m_Panels order
    /// rather than board order.
    /// </summary>
    public void SelectPanelRandom_ForSkill(int num)
    {
        bool[] changePanels = SelectPanelRandom(num);

        int allCount = m_Panels.Length;
        for (int i = 0; i < allCount; i++)
        {
            if (changePanels[i])
            {
                SelectPanel panel = m_Panels[i];
                AddSelectedPanel_ForSkill(panel);
            }
        }
    }
    /// <summary>
    /// Each requested row plays one thunder effect and its flag is cleared, so several requests
    /// made earlier in the frame merge into one.
    /// </summary>
    private void StartThunderEffect()
    {
        if (m_RequestThunderUpper)
        {
            Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.47f, transform.position.z - 1));
            m_RequestThunderUpper = false;
        }
        if (m_RequestThunderLower)
        {
            Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.15f, transform.position.z - 1));
            m_RequestThunderLower = false;
        }
    }

    /// <summary>
    /// Gives every panel a random class from 0 to 4 and a random way index from 0 to 10, since
    /// Unity's integer Random.Range excludes its upper bound.
    /// </summary>
    public void DebugAllChange()
    {
        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.47f, transform.position.z - 1));
        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.15f, transform.position.z - 1));

        foreach (SelectPanel panel in m_Panels)
        {
            panel.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)((byte)Random.Range(0, 5));
            panel.PanelData.WayIndex = Random.Range(0, 11);
            panel.PanelData.SetWayIndex(panel.PanelData.WayIndex);
            panel.UpdatePanel();
        }
    }

    /// <summary>
    /// Picks changeNum distinct panels by making 100 random swaps of an index list and taking its
    /// first changeNum entries, capped at the panel count. Type 1 rerolls both the way index and
    /// the class, 2 only the way index and 3 only the class; any other type rerolls nothing but
    /// still refreshes those panels and plays their effect.
    /// </summary>
    public void RandomChangePanelNum(int changeNum, int type)
    {
        int count = 0;
        int[] length = new int[m_Panels.Length];
        for (int i = 0; i < m_Panels.Length; ++i)
        {
            length[i] = i;
        }

        for (int i = 0; i < 100; ++i)
        {
            int idx1 = Random.Range(0, length.Length);
            int idx2 = Random.Range(0, length.Length);
            // A swap of a slot with itself is skipped, so fewer than 100 swaps may take effect.
            if (idx1 != idx2)
            {
                int temp = length[idx1];
                length[idx1] = length[idx2];
                length[idx2] = temp;
            }
        }

        if (changeNum > m_Panels.Length)
        {
            changeNum = m_Panels.Length;
        }

        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.47f, transform.position.z - 1));
        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.15f, transform.position.z - 1));

        for (int i = 0; i < changeNum; ++i)
        {
            Panel panel = m_Panels[length[i]].PanelData;

            if (type == 1 || type == 2)
            {
                panel.WayIndex = Random.Range(0, 11);
                panel.SetWayIndex(panel.WayIndex);
            }

            if (type == 1 || type == 3)
            {
                panel.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)((byte)Random.Range(0, 5));
            }

            m_Panels[length[i]].UpdatePanel();
            Singleton<ParticleManager>.Instance.PlayEffectDiv1(m_Panels[length[i]], true);
        }


    }

    /// <summary>
    /// Rerolls every panel using the same type codes as RandomChangePanelNum; an unknown type only
    /// plays the two thunder effects.
    /// </summary>
    public void RandomChangePanel(int type)
    {
        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.47f, transform.position.z - 1));
        Singleton<ParticleManager>.Instance.CreateAutoDestroyParticle(EffectData.EffectID.THUNDER, new Vector3(transform.position.x, transform.position.y + 0.15f, transform.position.z - 1));

        switch (type)
        {
            case 1:
                foreach (SelectPanel panel in m_Panels)
                {
                    panel.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)((byte)Random.Range(0, 5));
                    panel.PanelData.WayIndex = Random.Range(0, 11);
                    panel.PanelData.SetWayIndex(panel.PanelData.WayIndex);
                    panel.UpdatePanel();
                }
                break;
            case 2:
                foreach (SelectPanel panel in m_Panels)
                {
                    panel.PanelData.WayIndex = Random.Range(0, 11);
                    panel.PanelData.SetWayIndex(panel.PanelData.WayIndex);
                    panel.UpdatePanel();
                }
                break;
            case 3:
                foreach (SelectPanel panel in m_Panels)
                {
                    panel.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)((byte)Random.Range(0, 5));
                    panel.UpdatePanel();
                }
                break;
        }
    }

    // 変更するパーセンテージ、変更内容(1は両方,2はway,3はクラス)を引数にとる
    public int RandomChangePanel(int change_par, int type)
    {
        int count = 0;
        foreach (SelectPanel panel in m_Panels)
        {
            // The draw is 0 to 99 and the test is inclusive, so a change_par of 0 still changes a
            // panel when 0 comes up (1 in 100), and 99 or more changes every panel. The return
            // value is how many panels changed.
            if (Random.Range(0, 100) <= change_par)
            {
                if (type == 1 || type == 2)
                {
                    panel.PanelData.WayIndex = Random.Range(0, 11);
                    panel.PanelData.SetWayIndex(panel.PanelData.WayIndex);
                }

                if (type == 1 || type == 3)
                    panel.PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)((byte)Random.Range(0, 5));

                panel.UpdatePanel();
                count++;
                Singleton<ParticleManager>.Instance.PlayEffectDiv1(panel, true);
            }
        }
        return count;
    }

    // 引数として受け取ったパネルを探して、そのパネルが見つかった数を返す
    public int GetClassPanelNum(GlobalDefines.PANEL_ACTION_CLASS panel_class, bool NextPanel = false)
    {
        // With NextPanel true, a panel with pending next data is counted by that class instead of
        // its current one. Before the panels exist, the count is 0.
        int count = 0;
        if (m_Panels != null)
        {
            foreach (SelectPanel panel in m_Panels)
            {
                if (panel != null)
                {
                    if (NextPanel)
                    {
                        if (panel.NextPanelData != null)
                        {
                            if (panel.NextPanelData.CharacterClass == panel_class)
                            {
                                count++;
                            }
                        }
                        else
                        {
                            if (panel.PanelData.CharacterClass == panel_class)
                            {
                                count++;
                            }
                        }
                    }
                    else
                    {
                        if (panel.PanelData.CharacterClass == panel_class)
                        {
                            count++;
                        }
                    }
                }
            }
        }
        return count;
    }

    // 引数として受け取ったパネルを探して、そのパネルを消す。見つかった数を返す
    public int ClassPanelAttack(GlobalDefines.PANEL_ACTION_CLASS useClass)
    {
        // Pops every panel of useClass, with its effect, and returns how many were popped; nothing
        // is sent to the battle side here.
        int count = 0;
        foreach(SelectPanel panel in m_Panels)
        {
            if (panel.PanelData.CharacterClass == useClass)
            {
                Singleton<ParticleManager>.Instance.PlayEffectDiv1(panel, true);
                panel.PopPanel();
                count++;
            }
        }
        return count;
    }

    public int GetSpPanelCount()
    {
        int count = 0;
        foreach (SelectPanel panel in m_Panels)
        {
            if (panel.isSpPanel)
            {
                ++count;
            }
        }
        
        return count;
    }

    

    // パネルを復元する
    public void RestorePanel()
    {
        // Copies the saved class, way index and special flag into each panel by its index in
        // m_Panels, so the save arrays follow creation order. It does nothing unless restore is
        // active and restore data exists. A panel saved as special gets its effect created, while
        // a non-special one has any existing special particle deactivated and stopped.
        if (!SaveDataManager.CheckGameRestoreActive())
        {
            return;
        }

        if (SaveDataManager.m_GameRestore == null)
        {
            return;
        }

        for (int i = 0; i < m_Panels.Length; i++)
        {
            if (m_Panels[i] == null)
            {
                continue;
            }

            m_Panels[i].PanelData.CharacterClass = (GlobalDefines.PANEL_ACTION_CLASS)(byte)SaveDataManager.m_GameRestore.m_PanelAtk[i];
            m_Panels[i].PanelData.WayIndex = SaveDataManager.m_GameRestore.m_PanelWay[i];
            m_Panels[i].PanelData.SetWayIndex(m_Panels[i].PanelData.WayIndex);

            m_Panels[i].isSpPanel = SaveDataManager.m_GameRestore.m_PanelSP[i];
            if (m_Panels[i].isSpPanel)
            {
                m_Panels[i].CreateSpEffect();
            }
            else if(m_Panels[i].m_SpParticle != null)
			{
                m_Panels[i].m_SpParticle.gameObject.SetActiveRecursively(false);
                m_Panels[i].m_SpParticle.Stop();
            }

            m_Panels[i].UpdatePanel();
        }
    }

    /// <summary>
    /// Maps a board index to the panel now at that position by following links, starting from the
    /// last row built and counting from its left end. With four columns and two rows, 0 is the
    /// leftmost panel of the last row, 3 is its right end, and 7 is the right end of the first row.
    /// The walk stops early at a row's left end.
    /// </summary>
    public SelectPanel GetSelectPanel(int Num)
    {
        if (Num >= m_Panels.Length)
        {
            return null;
        }

        int row = Num / PanelX;
        int colom = Num % PanelX;
        row = PanelY - row - 1;
        colom = PanelX - colom - 1;

        SelectPanel pnl = m_RightEndPanels[ row ];
        for (; 0 < colom; --colom)
        {
            if (null == pnl.LeftPanel) { break; }
            pnl = pnl.LeftPanel;
        }

        return pnl;
    }

    /// <summary>
    /// Pops the Num-th panel in m_Panels order, not board order, sends its class alone to the
    /// pending battle panels and reports whether it was special. Returns Num, or -1 when Num is out
    /// of range.
    /// </summary>
    public int SendBattlePanelListAdd(int Num, out bool isSpPanel )
    {
        isSpPanel = false;

        if (Num >= m_Panels.Length)
        {
            return -1;
        }
        int Count = 0;
        GlobalDefines.PANEL_ACTION_CLASS[] selectedPanelArray = new GlobalDefines.PANEL_ACTION_CLASS[1];

        bool flg = false;

        foreach (SelectPanel panel in m_Panels)
        {
            if (Count == Num)
            {
                isSpPanel = panel.isSpPanel;
                selectedPanelArray[0] = panel.PanelData.CharacterClass;
                Singleton<ParticleManager>.Instance.PlayEffectDiv1(panel, true);
                panel.PopPanel();
                flg = true;
                break;
            }
            Count++;
        }

        if (flg)
            battlePanelManger.SendClassPanelsAdd(selectedPanelArray, 1);
        else
            return -1;

        return Count;
    }

    /// <summary>
    /// Pops the first Num panels in board order, as numbered by GetSelectPanel, and sends their
    /// classes together. Returns how many were found, or 0 when Num is not below the panel count.
    /// </summary>
    public int SendBattlePanelAdd(int Num)
    {
        if (Num >= m_Panels.Length)
        {
            return 0;
        }

        GlobalDefines.PANEL_ACTION_CLASS[] selectedPanelArray = new GlobalDefines.PANEL_ACTION_CLASS[Num];

        int realNum = 0;

        for (int i = 0; i < Num; i++)
        {
            SelectPanel panel = GetSelectPanel(i);
            if (panel != null)
            {
                selectedPanelArray[i] = panel.PanelData.CharacterClass;
                Singleton<ParticleManager>.Instance.PlayEffectDiv1(panel, true);
                panel.PopPanel();
                realNum++;
            }
        }

        battlePanelManger.SendClassPanelsAdd(selectedPanelArray, realNum);

        return realNum;
    }

    /// <summary>
    /// Pops every panel and sends all their classes in m_Panels order; the array fits because
    /// m_Panels also has PanelX * PanelY slots.
    /// </summary>
    public void SendBattleAllPanelAdd()
    {
        GlobalDefines.PANEL_ACTION_CLASS[] selectedPanelArray = new GlobalDefines.PANEL_ACTION_CLASS[PanelX * PanelY];
        int Count = 0;
        foreach (SelectPanel panel in m_Panels)
        {
            selectedPanelArray[Count] = panel.PanelData.CharacterClass;
            Count++;
            Singleton<ParticleManager>.Instance.PlayEffectDiv1(panel, true);
            panel.PopPanel();
        }
        battlePanelManger.SendClassPanelsAdd(selectedPanelArray, selectedPanelArray.Length);

    }

    /// <summary>
    /// Acts on the panels queued by ResetSelectedPanels_, which SendSelectedPanels runs just before
    /// this, not on the now-empty selection.
    /// </summary>
    public bool SelectedPanelsNextSet()
    {
        for (int i = 0; i < selectedPanelClearNum; i++)
        {
            selectedPanels[i].SetNextPanel();

        }
        return true;
    }

    /// <summary>
    /// Drops the pending next data of every panel, so GetClassPanelNum and ChangeClassPanel with
    /// changeSelectPanel false go by each panel's current class again.
    /// </summary>
    public bool ResetNextPanel()
    {
        for (int i = 0; i < m_Panels.Length; i++)
        {
            m_Panels[i].NextPanelData = null;
        }
        return true;
    }

    /// <summary>
    /// Turns up to num panels that are not yet special into special ones. Candidate indices fill
    /// the front of the array and the rest are set to -1; the shuffle is given the candidate count,
    /// and only the first min(num, count) entries are used. With 8 panels of which 3 are special
    /// and num 7, all 5 others change.
    /// </summary>
    public void ChangeSpPanel_Random( int num )
    {
        if( num <= 0 ) { return; }

        int panelCount = m_Panels.Length;

        int[] index = new int[panelCount];
        int spanelCount = 0;
        for( int i = 0; i < panelCount; ++i )
        {
            if( !m_Panels[i].isSpPanel )
            {
                index[spanelCount++] = i;               
            }
        }
        for( int i = spanelCount; i < panelCount; ++i ){ index[i] = -1;}

        if( spanelCount <= 0 ) { return; }

        GameUtility.ShuffleArrayRandom( ref index, spanelCount, spanelCount * 10 );

        num = Mathf.Min( num, spanelCount );
        for( int i = 0; i < num; ++i )
        {
            SelectPanel panel = m_Panels[index[i]];
            panel.ChangeSpPanel();
            Singleton<ParticleManager>.Instance.PlayEffectDiv1( panel, true );
        }
    }

    public void ChangeSpPanel_ALL()
    {
        
    }

    /// <summary>
    /// Counts the panels whose mb_Used flag is not set, logs the count and returns it.
    /// </summary>
    public int LastPanelNum()
    {
        int num = m_Panels.Length;
        for (int i = 0; i < m_Panels.Length; i++)
        {
            if (m_Panels[i].mb_Used)
                num--;
        }
        Debug.Log(">LastPanel : " + (num).ToString());
        return num;
    }

    public int AllPanelNum()
    {        
        Debug.Log(">AllPanel : " + (m_Panels.Length).ToString());
        return m_Panels.Length;
    }

    [SerializeField]
    private GameObject m_PanelDifferCounterIcon = null;

    private bool m_SelectedPanelDiffer  = false;
    /// <summary>
    /// The icon shows only while the selection mixes classes and the targeted enemy has the differ
    /// counter pattern; SetActive is called only when that result differs from the icon's current
    /// state.
    /// </summary>
    private void UpdatePanelDifferCounterIcon()
    {
        bool result = m_SelectedPanelDiffer && m_EnablePanelDifferCounterLogic;

        if ( null == m_PanelDifferCounterIcon ) { return; }
        
        bool activeFlag = m_PanelDifferCounterIcon.activeSelf;
        if ( result != activeFlag )
        {
            m_PanelDifferCounterIcon.SetActive( !activeFlag );
        }
    }

    /// <summary>
    /// Uses the same condition as the icon; UpdateConnectLine uses it to colour the whole line.
    /// </summary>
    public bool EnablePanelDifferCounter() { return m_EnablePanelDifferCounterLogic && m_SelectedPanelDiffer; }
    private bool m_EnablePanelDifferCounterLogic= false;

    // 選択されているクラスパネルの、表示を変える
    private void UpdateSelectedClassPanel()
    {
        // Refreshes the class display of each selected panel after every change to the selection.
        for( int idx = 0; idx < selectedPanelNum; ++idx )
        {
            selectedPanels[idx].UpdateClassPanel();
        }

    }

    //右ドラッグが始まった時、ここで選択したパネルの情報を破棄してみる
    public void CancelSelectedPanels()
    {
        // Clears the selection, including drag state, and also aborts any clear sequence, which
        // leaves the remaining queued panels unpopped.
        ClearSelectedPanelAll();
        ResetSelectedPanels();
    }

    public void ResetAllPanels()
    {
        // Resets each panel's status, then the selection count, the differ icon and the clear
        // sequence.
        for (int i = 0; i < m_Panels.Length; ++i)
        {
            m_Panels[i].ResetPanelStatus();;
        }

        selectedPanelNum = 0;

        m_SelectedPanelDiffer = false;
        UpdatePanelDifferCounterIcon();
        ResetSelectedPanels();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Runs when the app is paused after InitPanel has run, so no selection or clear sequence
        // is kept across the pause.
        if (pauseStatus && isInitialized)
        {
            ResetAllPanels();
        }
    }
}
