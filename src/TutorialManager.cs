/*
 * Runs the scripted tutorial quests as a state machine kept in one field, m_Phase. Game code calls
 * the public hooks (first field event, panel select, move start and end, battle, boss beaten,
 * error, battle end). Each hook branches on ClientData.m_SelectedQuest.id and the current phase,
 * does that step's work, and usually moves m_Phase on by one. A step's work is some mix of opening
 * a tutorial dialog, locking or unlocking panel selection, showing or hiding one of two pointer
 * objects, and handing the battle back to the party action sequence. Init must run first, because
 * the steps dereference the dialog and both pointers. IsEnd holds the battle, boss and error hooks
 * back while a dialog that must be closed is still open.
 */
using UnityEngine;


/// <summary>
/// Hooks are called one at a time from game flow, and each call moves at most one step, so the same
/// hook is often called several times in a row to walk a tutorial through consecutive phases.
/// </summary>
public class TutorialManager : Singleton<TutorialManager>
{
    public static Dialog m_dialog;
    /// <summary>
    /// Overwritten with hybrid_flag by both OpenEventDialog variants, so it always holds the
    /// setting of the most recently opened dialog.
    /// </summary>
    public static bool hybrid = false;
    /// <summary>
    /// Static and shared, set by Init and set to null by Exit; while it is null, IsEnd returns true
    /// and IsOpenedTutoDialog returns false.
    /// </summary>
    public static TutorialDialog m_TutoDialog;
    public static bool DialogEnable;

    /// <summary>
    /// Cleared at tutorial 3 step 08, after every tutorial 3 battle end, and by both skill dialog
    /// pointer methods; it is set back to true only when tutorial 3 reaches STEP_20 from STEP_22.
    /// </summary>
    public bool mb_UseSkill = true;

    public enum E_ARROW_TYPE
    {
        PANEL = 0,
        LIFE,
        SOUL,
        TURN,
        ICON,

        MAX
    }

    /// <summary>
    /// True from the moment a dialog is opened with must_close until IsEnd sees that dialog closed;
    /// any later dialog open overwrites it with its own must_close value.
    /// </summary>
    private bool mb_MustClose = false;
    /// <summary>
    /// Countdown in seconds used by the pause steps; it drops only by Time.deltaTime on each hook
    /// call, so a 3 second wait lasts 3 seconds only if the hook runs once per frame.
    /// </summary>
    private float m_WaitTime;
    /// <summary>
    /// Shared by the soul, life and turn pointers, so showing one retargets the same object and
    /// hiding any of them hides whichever is showing.
    /// </summary>
    private TutoArrowBattle m_Arrow = null;                 // 演出時矢印
    /// <summary>
    /// Shared by the panel, skill icon, skill dialog and slide pointers, with the same
    /// one-at-a-time behaviour as m_Arrow.
    /// </summary>
    private TutoArrowBattle m_Finger = null;                // その他矢印
    private GameObject m_Arrow_Panel;
    private GameObject m_Arrow_Life;
    private GameObject m_Arrow_Soul;
    private GameObject m_Arrow_Turn;
    private GameObject m_Arrow_Icon;

    /// <summary>
    /// m_Phase holds exactly one of these values, assigned directly, never combined. The NEW_TUTO_n
    /// steps sit in blocks 10000, 11000, 12000 and 13000 and go up by 10. The real order of steps
    /// comes from the assignments in the hooks, not from the numbers: tutorial 3, for example, goes
    /// 04→08 and 12→21→22→20.
    /// </summary>
    public enum TutorialEvent
    {
        INIT = 0x00000000,
        MOVE_EVENT1 = 0x00000001,
        MOVE_EVENT2 = 0x00000002,
        ENEMY_EVENT = 0x00000004,
        BATTLE_START_EVENT1 = 0x00000008,
        BATTLE_WIN_EVENT = 0x00000010,
        UNIT_GET_EVENT = 0x00000020,
        BOSS_SERACH = 0x00000040,
        BOSS_PANEL_ADVICE = 0x00000080,
        BATTLE_START_EVENT2 = 0x00000100,
        BATTLE_START_EVENT3 = 0x00000200,
        MOVE_FREE_EVENT = 0x00000400,
        SOUL_LECTURE_1 = 0x00000800,
        SOUL_LECTURE_2 = 0x00001000,
        SOUL_LECTURE_3 = 0x00002000,
        ENEMY_ENCOUNT_1 = 0x00004000,
        BATTLE_END_EVENT_1 = 0x00008000,
        ENEMY_SERCH_1 = 0x00010000,
        ENEMY_ENCOUNT_2 = 0x00020000,
        BATTLE_END_EVENT_2 = 0x00040000,
        MOVE_POWERUP_1 = 0x00080000,
        MOVE_POWERUP_2 = 0x00100000,
        BOSS_BATTLE = 0x00200000,

        NEW_TUTO_1_STEP_1 = 10000,
        NEW_TUTO_1_STEP_2 = 10010,
        NEW_TUTO_1_STEP_3 = 10020,
        NEW_TUTO_1_STEP_4 = 10030,
        NEW_TUTO_1_STEP_5 = 10040,
        NEW_TUTO_1_STEP_6 = 10050,
        NEW_TUTO_1_STEP_7 = 10060,
        NEW_TUTO_1_STEP_8 = 10070,
        NEW_TUTO_1_STEP_9 = 10080,
        NEW_TUTO_1_STEP_10 = 10090,
        NEW_TUTO_1_STEP_11 = 10100,

        NEW_TUTO_2_STEP_1 = 11000,
        NEW_TUTO_2_STEP_2 = 11010,
        NEW_TUTO_2_STEP_3 = 11020,
        NEW_TUTO_2_STEP_4 = 11030,
        NEW_TUTO_2_STEP_5 = 11040,
        NEW_TUTO_2_STEP_6 = 11050,
        NEW_TUTO_2_STEP_7 = 11060,
        NEW_TUTO_2_STEP_8 = 11070,
        NEW_TUTO_2_STEP_9 = 11080,
        NEW_TUTO_2_STEP_10 = 11090,
        NEW_TUTO_2_STEP_11 = 11100,
        NEW_TUTO_2_STEP_12 = 11110,
        NEW_TUTO_2_STEP_13 = 11120,
        NEW_TUTO_2_STEP_14 = 11130,
        NEW_TUTO_2_STEP_15 = 11140,
        NEW_TUTO_2_STEP_16 = 11150,
        NEW_TUTO_2_STEP_17 = 11160,
        NEW_TUTO_2_STEP_18 = 11170,
        NEW_TUTO_2_STEP_19 = 11180,
        NEW_TUTO_2_STEP_20 = 11190,
        NEW_TUTO_2_STEP_21 = 11200,

        NEW_TUTO_3_STEP_01 = 12000,
        NEW_TUTO_3_STEP_02 = 12010,
        NEW_TUTO_3_STEP_03 = 12020,
        NEW_TUTO_3_STEP_04 = 12030,
        NEW_TUTO_3_STEP_05 = 12040,
        NEW_TUTO_3_STEP_06 = 12050,
        NEW_TUTO_3_STEP_07 = 12060,
        NEW_TUTO_3_STEP_08 = 12070,
        NEW_TUTO_3_STEP_09 = 12080,
        NEW_TUTO_3_STEP_10 = 12090,
        NEW_TUTO_3_STEP_11 = 12100,
        NEW_TUTO_3_STEP_12 = 12110,
        NEW_TUTO_3_STEP_13 = 12120,
        NEW_TUTO_3_STEP_14 = 12130,
        NEW_TUTO_3_STEP_15 = 12140,
        NEW_TUTO_3_STEP_16 = 12150,
        NEW_TUTO_3_STEP_17 = 12160,
        NEW_TUTO_3_STEP_18 = 12170,
        NEW_TUTO_3_STEP_19 = 12180,
        NEW_TUTO_3_STEP_20 = 12190,
        NEW_TUTO_3_STEP_21 = 12200,
        NEW_TUTO_3_STEP_22 = 12210,

        NEW_TUTO_4_STEP_01 = 13000,
        NEW_TUTO_4_STEP_02 = 13010,
        NEW_TUTO_4_STEP_03 = 13020,
        NEW_TUTO_4_STEP_04 = 13030,
        NEW_TUTO_4_STEP_05 = 13040,
        NEW_TUTO_4_STEP_06 = 13050,
        NEW_TUTO_4_STEP_07 = 13060,
        NEW_TUTO_4_STEP_08 = 13070,
        NEW_TUTO_4_STEP_09 = 13080,
        NEW_TUTO_4_STEP_10 = 13090,
        NEW_TUTO_4_STEP_11 = 13100,
        NEW_TUTO_4_STEP_12 = 13110,
        NEW_TUTO_4_STEP_13 = 13120,
        NEW_TUTO_4_STEP_14 = 13130,
        NEW_TUTO_4_STEP_15 = 13140,
        NEW_TUTO_4_STEP_16 = 13150,
        NEW_TUTO_4_STEP_17 = 13160,
        NEW_TUTO_4_STEP_18 = 13170,
        NEW_TUTO_4_STEP_19 = 13180,
        NEW_TUTO_4_STEP_20 = 13190,
        NEW_TUTO_4_STEP_21 = 13200,


        OLD_TUTO_1_STEP_01 = 15000,

        MAX = 15001,
    }

    /// <summary>
    /// A default-constructed enum is 0, which is INIT, so a fresh instance waits for
    /// FieldEvent_First to choose the tutorial's starting step.
    /// </summary>
    TutorialEvent m_Phase = new TutorialEvent();
    public TutorialEvent getPhase { get { return (m_Phase); } }

    /// <summary>
    /// Creates the tutorial dialog through AssetLoader and registers it with UIManager, then
    /// creates the two pointer objects from Resources under the battle tutorial path. Every hook
    /// that opens a dialog or moves a pointer dereferences these, so this must run before them.
    /// </summary>
    public void Init()
    {
        // ダイアログPrefab
        GameObject obj;
        obj  = Instantiate(AssetLoader.Load("Prefab/UI/Dialog_tutorial")) as GameObject;
        // Registering with UIManager comes before the component lookup; the static m_TutoDialog
        // then points into that registered object.
        UIManager.Instance.AddObject(obj.gameObject);
        m_TutoDialog = obj.GetComponent<TutorialDialog>();

        // 矢印Prefab
        string path = "Prefab/UI/Tutorial/Battle/";
        obj = Instantiate(Resources.Load(path + "Tutorial_Here_Arrow")) as GameObject;
        m_Arrow = obj.GetComponent<TutoArrowBattle>();
        // Both pointers start hidden; they appear only when a step calls SetUp on them.
        m_Arrow.SetActive(false); // 矢印

        obj = Instantiate(Resources.Load(path + "Tutorial_Tap_Arrow")) as GameObject;
        m_Finger = obj.GetComponent<TutoArrowBattle>();
        m_Finger.SetActive(false); // 指
    }

    /// <summary>
    /// Drops the static dialog reference without destroying it here, and destroys the two pointer
    /// GameObjects that Init created. After this, IsEnd reports finished and IsOpenedTutoDialog
    /// reports false.
    /// </summary>
    public void Exit()
    {
        m_TutoDialog = null;
        if (m_Arrow != null)
        {
            GameObject.Destroy(m_Arrow.gameObject);
        }
        if (m_Finger != null)
        {
            GameObject.Destroy(m_Finger.gameObject);
        }
    }

    /// <summary>
    /// Sets each tutorial's entry step from INIT and also moves some mid-tutorial steps on. The old
    /// tutorial ids get OLD_TUTO_1_STEP_01 whatever the current phase is. No other hook has a case
    /// for those ids, so their battle and boss hooks fall to the default branches, which release
    /// control or clear the quest.
    /// </summary>
    public void FieldEvent_First()
    {
        Debug.LogWarning(">FieldEvent_First");
        switch (ClientData.m_SelectedQuest.id)
        {
            case 80000: // 新チュートリアル１
                // From INIT it goes to STEP_1, which FieldEvent_MoveEnd picks up. STEP_3, set by
                // MoveEnd, shows a must-close message and moves on to STEP_4 for
                // FieldEvent_SelectPanel.
                switch (m_Phase)
                {
                    case TutorialEvent.INIT:
                        {
                            m_Phase = TutorialEvent.NEW_TUTO_1_STEP_1;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_1_STEP_3:
                        {
                            this.OpenEventDialog(false, "NEW_TUTO_01_MSG_3", true);
                            m_Phase = TutorialEvent.NEW_TUTO_1_STEP_4;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_1_STEP_6:
                        {
                            // Step 6 was entered through a must-close dialog that disabled
                            // selection; this turns selection back on before the battle steps that
                            // start at STEP_7.
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            m_Phase = TutorialEvent.NEW_TUTO_1_STEP_7;
                        }
                        break;
                }
                break;
            case 80001: // 新チュートリアル２
                switch (m_Phase)
                {
                    case TutorialEvent.INIT:
                        {
                            // Tutorial 2 starts at STEP_2, not STEP_1, and FieldEvent_MoveEnd
                            // takes it from there.
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_2;
                        }
                        break;
                }
                break;
            case 80002: // 新チュートリアル３
                switch (m_Phase)
                {
                    case TutorialEvent.INIT:
                        {
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_01;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_14:
                        {
                            // Disables selection before the must-close dialog; the phase moves on
                            // to 15, which FieldEvent_SelectPanel then handles.
                            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
                            this.OpenEventDialog(true, "NEW_TUTO_03_MSG_10", true);
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_15;
                        }
                        break;
                }
                break;
            case 80005: // 新チュートリアル４
                // Only INIT is handled here; every other phase just logs and stays as it is.
                if (m_Phase == TutorialEvent.INIT)
                {
                    m_Phase = TutorialEvent.NEW_TUTO_4_STEP_01;
                }
                else
                {
                    Debug.Log("Sample/");
                }
                break;

            case 80003:
            case 80004:
            case 80006:
            case 80007:
            case 80008: // 旧チュートリアル
                // All these quest ids share one phase value and no further steps.
                m_Phase = TutorialEvent.OLD_TUTO_1_STEP_01;
                break;
        }
    }

    public void FieldEvent_SelectPanel()
    {
        // Declared before the switch because C# switch sections share one scope; only tutorial 3
        // step 11 uses them.
        int party_soul;
        int enemy_soul;
        string msg;
        switch (ClientData.m_SelectedQuest.id)
        {
            case 80000: // 新チュートリアル１
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_1_STEP_4:
                        {
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            m_Phase = TutorialEvent.NEW_TUTO_1_STEP_5;
                        }
                        break;
                }
                break;
            case 80001: // 新チュートリアル２
                break;
            case 80002: // 新チュートリアル３
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_3_STEP_02:
                        {
                            // Selection is re-enabled before a non-must-close dialog, so the
                            // player can act while it is showing.
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            this.OpenEventDialog(true, "NEW_TUTO_03_MSG_2");
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_03;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_09:
                        {
                            this.ArrowSoul_Active();
                            // Starts a 3 second pause: the soul pointer appears and the animations
                            // of both sides freeze while STEP_10 counts down.
                            m_WaitTime = 3f;
                            BattleManager.Instance.PausePartyEnemyAnim_ForTuto();
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_10;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_10:
                        {
                            // Each call subtracts the frame time; the call after the value reaches
                            // 0 or less snaps it to 0 and resumes. At 60 fps that is about 180
                            // calls, plus one final call to leave the step.
                            if (m_WaitTime > 0f)
                            {
                                m_WaitTime -= Time.deltaTime;
                            }
                            else
                            {
                                m_WaitTime = 0f;
                                BattleManager.Instance.ReplayPartyEnemyAnim_ForTuto();
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_11;
                            }
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_11:
                        {
                            party_soul = Party.Soul;
                            // The second value is the soul of the master data of the party unit at
                            // index 3; it becomes argument 1 of the format, after the party's soul
                            // as argument 0.
                            enemy_soul = Party.GetUnit(3).CharaData.m_AsMaster.soul;
                            // The text from GameText is a format string. If Party.Soul is 12 and
                            // that unit's soul is 8, its {0} and {1} become "12" and "8".
                            msg = string.Format(GameText.Get("NEW_TUTO_03_MSG_7"), party_soul.ToString(), enemy_soul.ToString());
                            this.OpenEventDialog_Direct(true, msg, true);
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_12;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_12:
                        {
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            this.ArrowSoul_Deactive();
                            this.OpenEventDialog(true, "NEW_TUTO_03_MSG_8");
                            // Goes to STEP_21, not STEP_13. STEP_21 and STEP_22 are handled in
                            // TutorialEvent_Battle, which ends at STEP_20 for
                            // TutorialEvent_BeatBoss.
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_21;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_13:
                        {
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            this.OpenEventDialog(true, "NEW_TUTO_03_MSG_9");
                            // STEP_14 is then handled by FieldEvent_First, FieldEvent_MoveEnd,
                            // TutorialEvent_Battle and FieldEvent_BattleEnd; only FieldEvent_First
                            // moves it on.
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_14;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_15:
                        {
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_16;
                        }
                        break;
                }
                break;
            case 80005:
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_4_STEP_02:
                        {
                            // Must-close message; the next select call at STEP_03 then shows the
                            // soul pointer and unlocks selection.
                            this.OpenEventDialog(true, "NEW_TUTO_04_MSG_2", true);
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_03;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_4_STEP_03:
                        {
                            this.ArrowSoul_Active();
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_04;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_4_STEP_05:
                        {
                            // STEP_06 then waits in TutorialEvent_Battle, which only releases
                            // control, until FieldEvent_BattleEnd moves it to STEP_07.
                            SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                            this.OpenEventDialog(true, "NEW_TUTO_04_MSG_4");
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_06;
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Acts only at tutorial 1 STEP_2 and leaves the phase there. It hides the finger that MoveEnd
    /// placed at STEP_1, so the next FieldEvent_MoveEnd still sees STEP_2.
    /// </summary>
    public void FieldEvent_MoveStart()
    {
        Debug.LogWarning(">Call FieldEvent_MoveStart");
        switch (ClientData.m_SelectedQuest.id)
        {
            case 80000: // 新チュートリアル１
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_1_STEP_2:
                        ArrowPanel_Deactive();
                        break;
                }
                break;
        }
    }

    public void FieldEvent_MoveEnd()
    {
        Debug.LogWarning(">Call FieldEvent_MoveEnd()");
        switch (ClientData.m_SelectedQuest.id)
        {
            case 80000: // 新チュートリアル１
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_1_STEP_1:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_01_MSG_1");
                            // Index 4 gives 4 / 4 = 1 for the m_RightEndPanels entry and 4 % 4 = 0
                            // LeftPanel hops, so the finger points at that right-end panel itself.
                            this.SetArrowPanel(4);
                            m_Phase = TutorialEvent.NEW_TUTO_1_STEP_2;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_1_STEP_2:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_01_MSG_2", true);
                            m_Phase = TutorialEvent.NEW_TUTO_1_STEP_3;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_1_STEP_5:
                        {
                            // Until the boss line is within 3, the phase stays at STEP_5 and is
                            // checked again on each later move end. At a distance of 4 nothing
                            // happens; at 3 the message shows.
                            if (LevelPanelManager.Instance.GetDistanceToBossLine() <= 3)
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_01_MSG_4", true);
                                m_Phase = TutorialEvent.NEW_TUTO_1_STEP_6;
                            }
                        }
                        break;
                }
                break;
            case 80001: // 新チュートリアル２
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_2_STEP_2:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_02_MSG_1");
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_3;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_2_STEP_3:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_02_MSG_2");
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_4;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_2_STEP_6:
                        {
                            Debug.LogWarning(">TEST_1");
                            this.OpenEventDialog(true, "NEW_TUTO_02_MSG_5");
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_7;
                        }
                        break;
                }
                break;
            case 80002: // 新チュートリアル３
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_3_STEP_01:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_03_MSG_1", true);
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_02;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_08:
                        {
                            // Skill use is blocked before the soul lecture; it comes back only
                            // through tutorial 3 STEP_22 in TutorialEvent_Battle.
                            this.mb_UseSkill = false;
                            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
                            this.OpenEventDialog(true, "NEW_TUTO_03_MSG_6", true);
                            m_Phase = TutorialEvent.NEW_TUTO_3_STEP_09;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_14:
                        {
                            // No phase change here; FieldEvent_First is what moves STEP_14 to
                            // STEP_15.
                            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
                        }
                        break;
                }
                break;
            case 80005: // 新チュートリアル４
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_4_STEP_01:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_04_MSG_1", true);
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_02;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_4_STEP_04:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_04_MSG_3", true);
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_05;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_4_STEP_07:
                        {
                            // STEP_07 and STEP_08 each move on by one per move end. STEP_09 has no
                            // body, so the phase rests there until TutorialEvent_Battle handles
                            // it.
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_08;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_4_STEP_08:
                        {
                            m_Phase = TutorialEvent.NEW_TUTO_4_STEP_09;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_4_STEP_09:
                        {

                        }
                        break;
                }
                break;
        }
    }

    public void TutorialEvent_Battle()
    {
        // IsEnd can clear mb_MustClose, so this check has a side effect. While a must-close dialog
        // is open the whole hook does nothing, and each call moves at most one step. Quest ids
        // with no case here, the old tutorials included, just get control released.
        if (IsEnd())
        {
            Debug.LogWarning(">Call TutorialEvent_Battle");
            switch (ClientData.m_SelectedQuest.id)
            {
                case 80000: // 新チュートリアル１
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_1_STEP_7:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_01_MSG_5", true);
                                m_Phase = TutorialEvent.NEW_TUTO_1_STEP_8;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_1_STEP_8:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_01_MSG_6", true);
                                m_Phase = TutorialEvent.NEW_TUTO_1_STEP_9;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_1_STEP_9:
                            {
                                SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
                                // Returns the battle to the party action sequence after selection
                                // is unlocked; the next step, STEP_10, is taken by
                                // TutorialEvent_BeatBoss.
                                BattleManager.Instance.ChangeSeqToPartyAction_ForTuto();
                                m_Phase = TutorialEvent.NEW_TUTO_1_STEP_10;
                            }
                            break;
                    }
                    break;
                case 80001: // 新チュートリアル２
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_2_STEP_4:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_3", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_5;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_5:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_4");
                                this.ReleaseBattleCtrl();
                                // Goes straight to STEP_7, which FieldEvent_BattleEnd turns into
                                // STEP_8; SetEnemyState then moves STEP_8 to STEP_9 for this hook.
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_7;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_9:
                            {
                                this.ArrowLife_Active();
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_6", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_10;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_10:
                            {
                                this.ArrowLife_Deactive();
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_7");
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_11;
                                // Index 7 gives 7 / 4 = 1 for the right-end entry and 7 % 4 = 3
                                // LeftPanel hops from it.
                                this.SetArrowPanel(7);
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_11:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_8", true);
                                ArrowPanel_Deactive();
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_12;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_12:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_9", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_13;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_13:
                            {
                                ArrowTurnActive();
                                // The same 3 second pause pattern as tutorial 3 step 09, but
                                // counted down by this battle hook; on resume the turn pointer is
                                // hidden and a must-close message opens.
                                m_WaitTime = 3f;
                                BattleManager.Instance.PausePartyEnemyAnim_ForTuto();
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_14;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_14:
                            {
                                if (m_WaitTime > 0f)
                                {
                                    m_WaitTime -= Time.deltaTime;
                                }
                                else
                                {
                                    ArrowTurnDeactive();
                                    m_WaitTime = 0f;
                                    BattleManager.Instance.ReplayPartyEnemyAnim_ForTuto();
                                    this.OpenEventDialog(true, "NEW_TUTO_02_MSG_10", true);
                                    m_Phase = TutorialEvent.NEW_TUTO_2_STEP_15;
                                }
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_15:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_11");
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_16;
                                // Index 0 gives entry 0 with no hops, so the slide finger sits on
                                // the first right-end panel. The phase stays at STEP_16 until
                                // TutorialEvent_Error or FieldEvent_BattleEnd moves it to STEP_17.
                                this.ArrowSlide_Active(0);
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        // STEP_17 can also be reached from TutorialEvent_Error, and that method's
                        // own STEP_17 case sends the phase back to STEP_16, so which hook runs
                        // next decides the path.
                        case TutorialEvent.NEW_TUTO_2_STEP_17:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_14", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_18;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_18:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_15");
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_19;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                    }
                    break;
                case 80002: // 新チュートリアル３
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_3_STEP_03:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_3", true);
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_04;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_04:
                            {
                                // Points the finger at character icon index 3 before the battle
                                // returns to party action; the phase jumps to STEP_08, which
                                // MoveEnd and BattleEnd handle.
                                this.ArrowSkill_Active(3);
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_4", true);
                                BattleManager.Instance.ChangeSeqToPartyAction_ForTuto();
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_08;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_14:
                            {
                                // Releases control without moving the phase on; STEP_14 is left
                                // only through FieldEvent_First.
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_16: // ターン終了演出
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_11");
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_17;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_17: // 敗北演出
                            {
                                // Goes to STEP_19, which TutorialEvent_Error uses to show a
                                // message and move to STEP_20.
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_13");
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_19;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_21:
                            {
                                this.ArrowSkill_Active(3);
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_9", true);
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_22;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_22:
                            {
                                // Polls the dialog directly: only once it is closed are skills
                                // re-enabled and control returned, and the phase then moves to
                                // STEP_20 for TutorialEvent_BeatBoss.
                                if (m_TutoDialog.IsClosed() == true)
                                {
                                    m_Phase = TutorialEvent.NEW_TUTO_3_STEP_20;
                                    this.mb_UseSkill = true;
                                    BattleManager.Instance.ChangeSeqToPartyAction_ForTuto();
                                }
                            }
                            break;
                    }
                    break;
                case 80005: // 新チュートリアル４
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_4_STEP_06:
                            {
                                // Releases control without moving the phase on;
                                // FieldEvent_BattleEnd moves STEP_06 to STEP_07.
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        // ゲーム開始時
                        case TutorialEvent.NEW_TUTO_4_STEP_09:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_04_MSG_6");
                                this.ReleaseBattleCtrl();
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_10;
                            }
                            break;

                        // １ターン目
                        case TutorialEvent.NEW_TUTO_4_STEP_10:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_04_MSG_7");
                                // Goes from STEP_10 straight to STEP_12; STEP_11 is reached only
                                // through TutorialEvent_Error at STEP_10.
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_12;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                    }
                    break;
                default:
                    this.ReleaseBattleCtrl();
                    break;
            }
        }
    }

    // ボス討伐報酬演出後
    public void TutorialEvent_BeatBoss()
    {
        // Each tutorial finishes in two calls: the first shows a must-close message and moves the
        // phase on, and the next call, once IsEnd sees it closed, starts the quest clear. Tutorial
        // 3 clears only at STEP_20. Any other quest id clears at once.
        if (IsEnd())
        {
            switch (ClientData.m_SelectedQuest.id)
            {
                case 80000: // 新チュートリアル１
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_1_STEP_10:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_01_MSG_7", true);
                                m_Phase = TutorialEvent.NEW_TUTO_1_STEP_11;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_1_STEP_11:
                            {
                                BattleManager.Instance.ChangeSeqToQuestClear_ForTuto();
                            }
                            break;
                    }
                    break;
                case 80001: // 新チュートリアル２
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_2_STEP_19:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_17", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_20;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_20:
                            {
                                BattleManager.Instance.ChangeSeqToQuestClear_ForTuto();
                            }
                            break;
                    }
                    break;
                case 80002: // 新チュートリアル３
                    // Any other tutorial 3 phase does nothing here, so the clear waits until
                    // STEP_22 has been reached in TutorialEvent_Battle.
                    if (m_Phase == TutorialEvent.NEW_TUTO_3_STEP_20)
                    {
                        this.ArrowSoul_Deactive();
                        BattleManager.Instance.ChangeSeqToQuestClear_ForTuto();
                    }
                    break;
                case 80005: // 新チュートリアル４
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_4_STEP_12:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_04_MSG_8", true);
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_13;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_4_STEP_13:
                            {
                                BattleManager.Instance.ChangeSeqToQuestClear_ForTuto();
                            }
                            break;
                    }
                    break;
                default:
                    BattleManager.Instance.ChangeSeqToQuestClear_ForTuto();
                    break;
            }
        }
    }

    public void TutorialEvent_Error()
    {
        // Works in pairs of steps: one call shows a must-close message and moves forward, the next
        // steps back and releases control so the player can try again. In tutorial 2, for example,
        // STEP_16 shows message 12 and goes to 17; the next call puts the slide finger back and
        // returns to 16.
        if (IsEnd())
        {
            switch (ClientData.m_SelectedQuest.id)
            {
                case 80001: // 新チュートリアル２
                    switch (m_Phase)
                    {
                        // The slide finger from TutorialEvent_Battle STEP_15 is hidden while the
                        // error message shows.
                        case TutorialEvent.NEW_TUTO_2_STEP_16:
                            {
                                this.ArrowSlide_Deactive();
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_12", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_17;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_17:
                            {
                                this.ArrowSlide_Active(0);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_16;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_19:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_02_MSG_16", true);
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_20;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_2_STEP_20:
                            {
                                m_Phase = TutorialEvent.NEW_TUTO_2_STEP_19;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                    }
                    break;
                case 80002: // 新チュートリアル３
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_3_STEP_17: // 敗北演出
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_12", true);
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_18;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_18:
                            {
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_17;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_19:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_03_MSG_14", true);
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_20;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_3_STEP_20:
                            {
                                // Moves back to STEP_19 so a later error shows the message again,
                                // and TutorialEvent_BeatBoss can still clear from STEP_20 if it
                                // runs first.
                                m_Phase = TutorialEvent.NEW_TUTO_3_STEP_19;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                    }
                    break;
                case 80005: // 新チュートリアル４
                    switch (m_Phase)
                    {
                        case TutorialEvent.NEW_TUTO_4_STEP_10:
                            {
                                // STEP_10 and STEP_11 form a retry pair like the others, with
                                // STEP_12 and STEP_13 as the second pair.
                                this.OpenEventDialog(true, "NEW_TUTO_BTL_ERR_1", true);
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_11;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_4_STEP_11:
                            {
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_10;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_4_STEP_12:
                            {
                                this.OpenEventDialog(true, "NEW_TUTO_BTL_ERR_2", true);
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_13;
                            }
                            break;
                        case TutorialEvent.NEW_TUTO_4_STEP_13:
                            {
                                m_Phase = TutorialEvent.NEW_TUTO_4_STEP_12;
                                this.ReleaseBattleCtrl();
                            }
                            break;
                    }
                    break;
                default:
                    this.ReleaseBattleCtrl();
                    break;
            }
        }
    }

    public void FieldEvent_BattleEnd()
    {
        // Unlike the battle hooks, this runs without checking IsEnd, so it can act while a
        // must-close dialog is still open.
        Debug.LogWarning(">FieldEvent_BattleEnd");
        switch (ClientData.m_SelectedQuest.id)
        {
            case 80000: // 新チュートリアル１
                // バトル終了
                break;
            case 80001: // 新チュートリアル２
                switch (m_Phase)
                {
                    // STEP_7 is set by TutorialEvent_Battle at STEP_5 and by FieldEvent_MoveEnd at
                    // STEP_6; from here, STEP_8 waits for SetEnemyState.
                    case TutorialEvent.NEW_TUTO_2_STEP_7:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_02_MSG_5");
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_8;
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_2_STEP_16:
                        {
                            this.OpenEventDialog(true, "NEW_TUTO_02_MSG_13");
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_17;
                        }
                        break;
                }
                break;
            case 80002: // 新チュートリアル３
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_3_STEP_08:
                        {
                            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
                        }
                        break;
                    case TutorialEvent.NEW_TUTO_3_STEP_14:
                        {
                            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
                        }
                        break;
                }
                // Runs after every tutorial 3 battle end, whatever the phase, so skills stay
                // blocked until STEP_22 sets them again.
                this.mb_UseSkill = false;
                break;
            case 80005: // 新チュートリアル４
                if (m_Phase == TutorialEvent.NEW_TUTO_4_STEP_06)
                {
                    this.ArrowSoul_Deactive();
                    this.OpenEventDialog(true, "NEW_TUTO_04_MSG_5", true);
                    m_Phase = TutorialEvent.NEW_TUTO_4_STEP_07;
                }
                break;
        }
    }

    /// <summary>
    /// The key is resolved by TutorialDialog.OpenMessage. With must_close set, selection is
    /// disabled and IsEnd reports false until the dialog is closed. Opening a non-must-close dialog
    /// clears any earlier pending wait. The system lock is set on every open.
    /// </summary>
    private void OpenEventDialog(bool hybrid_flag, string msg_key, bool must_close = false)
    {
        hybrid = hybrid_flag;

        // ダイアログを閉じるまで選択不可にするかのフラグ取得
        mb_MustClose = must_close;
        if (mb_MustClose == true)
        {
            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
        }

        m_TutoDialog.OpenMessage(msg_key);

        SelectPanelManager.Instance.SetSystemLock(true);
    }

    /// <summary>
    /// Same sequence as OpenEventDialog, but takes finished text rather than a text key;
    /// FieldEvent_SelectPanel uses it for the formatted soul message.
    /// </summary>
    private void OpenEventDialog_Direct(bool hybrid_flag, string msg, bool must_close = false)
    {
        hybrid = hybrid_flag;

        // ダイアログを閉じるまで選択不可にするかのフラグ取得
        mb_MustClose = must_close;
        if (mb_MustClose == true)
        {
            SelectPanelManager.Instance.DisableSelect(SelectPanelManager.DisableBit.Default);
        }

        m_TutoDialog.OpenMessage_Direct(msg);
        SelectPanelManager.Instance.SetSystemLock(true);
    }

    /// <summary>
    /// Returns false only while a must-close dialog is still open. When it sees that dialog closed
    /// it clears mb_MustClose, so later calls return true without checking the dialog again.
    /// </summary>
    public bool IsEnd()
    {
        bool result = false;
        if (m_TutoDialog == null)
        {
            Debug.Log("TEST");
            result = true;
        }
        else if (mb_MustClose == true)
        {
            if (m_TutoDialog.IsClosed() == true)
            {
                mb_MustClose = false;
                result = true;
            }
        }
        else
        {
            result = true;
        }
        return (result);
    }

    /// <summary>
    /// Selection is unlocked before the battle sequence changes, so the party action phase starts
    /// with default selection enabled.
    /// </summary>
    private void ReleaseBattleCtrl()
    {
        SelectPanelManager.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);
        BattleManager.Instance.ChangeSeqToPartyAction_ForTuto();
    }

    public void SetEnemyState(Enemy enemy)
    {
        // Only tutorial 2 at STEP_8 does anything; a null enemy or any other quest or phase leaves
        // the enemy and m_Phase as they are.
        if (enemy != null)
        {
            if (ClientData.m_SelectedQuest.id == 80001)
            {
                switch (m_Phase)
                {
                    case TutorialEvent.NEW_TUTO_2_STEP_8:
                        {
                            // The enemy gets the FIRST_ACTION flag, and the phase moves to STEP_9
                            // for TutorialEvent_Battle.
                            enemy.SetMiscFlagBit(Enemy.MiscFlagBit.FIRST_ACTION, true);
                            m_Phase = TutorialEvent.NEW_TUTO_2_STEP_9;
                        }
                        break;
                }
            }
        }
    }

    private void SetArrowPanel(int index)
    {
        // index / 4 picks the m_RightEndPanels entry and index % 4 is the number of LeftPanel hops
        // from it. If the chain ends early, the loop logs and stops, and the finger goes on the
        // last panel it reached.
        SelectPanel src_panel = SelectPanelManager.Instance.m_RightEndPanels[index / 4];
        for (int i = 0; i < index % 4; i++)
        {
            if (src_panel.LeftPanel != null)
            {
                src_panel = src_panel.LeftPanel;
            }
            else
            {
                Debug.LogError(">Panel is Nothing : " + i);
                break;
            }
        }
        // PANEL_FIRST mode; ArrowSlide_Active walks the panels the same way but uses PANEL_SLIDE.
        m_Finger.SetUp(TutoArrowBattle.E_EVENT_STEP.PANEL_FIRST, src_panel.transform);
    }

    private void ArrowPanel_Deactive()
    {
        m_Finger.SetActive(false);
    }

    private void ArrowTurnActive()
    {
        // The turn pointer targets whatever turn counter BattleManager reports as active at the
        // moment of the call.
        m_Arrow.SetUp(TutoArrowBattle.E_EVENT_STEP.LAST_TURN, BattleManager.Instance.ActiveTurnCounter().transform);
    }

    private void ArrowTurnDeactive()
    {
        m_Arrow.SetActive(false);
    }

    private void ArrowSkill_Active(int id)
    {
        // id indexes UIIconManager's charaIcon array directly; the shown callers pass 3.
        GameObject src_obj = UIIconManager.Instance.charaIcon[id].gameObject;
        m_Finger.SetUp(TutoArrowBattle.E_EVENT_STEP.UNIT_ICON, src_obj.transform);
        Vector3 pos = m_Finger.transform.localPosition;
        // The z offset is applied after SetUp has placed the finger, so it shifts that final local
        // position by 100 toward negative z.
        pos.z -= 100f;
        m_Finger.transform.localPosition = pos;
    }

    public void ArrowSkill_Deactive()
    {
        m_Finger.SetActive(false);
    }

    public void ArrowSkillDialog_Active()
    {
        // Also clears mb_UseSkill while the finger points at the skill dialog.
        this.mb_UseSkill = false;
        m_Finger.SetUp(TutoArrowBattle.E_EVENT_STEP.SKIL_DIALOG, ActiveSkillManager.Instance.Dialog.transform);
    }

    public void ArrowSkillDialog_Deactive()
    {
        // Hiding the skill dialog finger leaves mb_UseSkill false as well; only tutorial 3 STEP_22
        // sets it back to true.
        this.mb_UseSkill = false;
        m_Finger.SetActive(false);
    }

    private void ArrowSoul_Active()
    {
        GameObject src_obj = UISoul.Instance.gameObject;
        // The soul pointer uses m_Arrow; the soul deactivation at tutorial 3 STEP_20 and on
        // tutorial 4 battle end hides it.
        m_Arrow.SetUp(TutoArrowBattle.E_EVENT_STEP.TOTAL_SOUL, src_obj.transform);
    }

    private void ArrowSoul_Deactive()
    {
        m_Arrow.SetActive(false);
    }

    private void ArrowLife_Active()
    {
        // Targets the player life bar through UILifePlayer's LifeBer member; it is shown at
        // tutorial 2 STEP_9 and hidden at STEP_10.
        GameObject src_obj = UILifePlayer.Instance.LifeBer.gameObject;
        m_Arrow.SetUp(TutoArrowBattle.E_EVENT_STEP.LIFE_BAR, src_obj.transform);
    }

    private void ArrowLife_Deactive()
    {
        m_Arrow.SetActive(false);
    }

    private void ArrowSlide_Active(int index)
    {
        // Same panel walk as SetArrowPanel: index 0 gives entry 0 and no hops, and a short chain
        // logs and keeps the last panel found.
        SelectPanel src_panel = SelectPanelManager.Instance.m_RightEndPanels[index / 4];
        for (int i = 0; i < index % 4; i++)
        {
            if (src_panel.LeftPanel != null)
            {
                src_panel = src_panel.LeftPanel;
            }
            else
            {
                Debug.LogError(">Panel is Nothing : " + i);
                break;
            }
        }
        m_Finger.SetUp(TutoArrowBattle.E_EVENT_STEP.PANEL_SLIDE, src_panel.transform);
    }

    public void ArrowSlide_Deactive()
    {
        m_Finger.SetActive(false);
    }

    // 表示されているかチェック
    public bool IsOpenedTutoDialog()
    {
        // Reports false when no dialog exists, otherwise whether the dialog is not closed; unlike
        // IsEnd, it ignores mb_MustClose and changes no state.
        bool result = false;
        if (m_TutoDialog != null)
        {
            result = !(m_TutoDialog.IsClosed());
        }
        return(result);
    }
}
