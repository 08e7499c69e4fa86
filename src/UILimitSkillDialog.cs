/*
 * Drives a dialog for choosing and firing one of three tiered limit skills for one party unit.
 * Open stores the unit number, fills the face icon, header, cost texts and per-level gauges, and
 * starts the "skill_open" animation. Update then steps a state machine from OPEN_ANIMATION to
 * OPEN, then to WARN_DIALOG or EXEC, then to CLOSE_ANIMATION and CLOSE, and back to OPEN_WAIT.
 * ExecSkill checks limit points, soul, seal state and usability; a failed check opens a warning
 * dialog and disables the colliders until it is dismissed. On EXEC, PlaySkill pays the soul cost
 * (or nothing, by chance), subtracts limit points and runs the skill. The stored unit number and
 * the selected level are shared state read by nearly every method.
 */
using UnityEngine;
using System.Linq;
using System;

public class UILimitSkillDialog : MonoBehaviour
{
    /// <summary>
    /// Header sprite names indexed by the selected level (0 to 2) in UpdateBySelectedLevel.
    /// </summary>
    private static readonly string[] m_HeaderLSLvName = {
		"ls_lv1_quest",
		"ls_lv2_quest",
		"ls_lv3_quest"
	};


    /// <summary>
    /// OPEN_WAIT means closed and ready to open again; Open only starts from it and IsClose reports
    /// it.
    /// </summary>
    public enum DIALOG_STATUS
    {
        OPEN_WAIT,
        OPEN_ANIMATION,
        OPEN,
        WARN_DIALOG,
        EXEC,
        CLOSE_ANIMATION,
        CLOSE,
    }

    /// <summary>
    /// One entry per skill level, holding its frame, button pair and gauge; SetLimitPoint fills at
    /// most the first three.
    /// </summary>
    [System.Serializable]
    public class DataSet
    {
        public GameObject m_Frame;
        public GameObject m_ButtonColored;
        public GameObject m_ButtonGray;
        public GameObject m_GaugeTop;
        public UISlicedSprite m_GaugeBar;
        /// <summary>
        /// Full-width scale captured by Init; SetGauge scales from it, so Init must run first.
        /// </summary>
        Vector3 m_GaugeLocalScale;

        public DataSet()
        {
        }

        public void Release()
        {
            m_Frame = null;
            m_ButtonColored = null;
            m_ButtonGray = null;
            m_GaugeTop = null;
            m_GaugeBar = null;
        }

        /// <summary>
        /// Awake calls this. With no gauge bar the base scale falls back to one.
        /// </summary>
        public void Init()
        {
            if (m_GaugeBar != null)
            {
                m_GaugeLocalScale = m_GaugeBar.transform.localScale;
            }
            else
            {
                m_GaugeLocalScale = Vector3.one;
            }
        }

        /// <summary>
        /// Shows exactly one of the two buttons; a missing object is simply skipped.
        /// </summary>
        public void SetButtonColored(bool isColored)
        {
            if (isColored == true)
            {
                if (m_ButtonColored != null)
                {
                    m_ButtonColored.SetActive(true);
                }
                if (m_ButtonGray != null)
                {
                    m_ButtonGray.SetActive(false);
                }
            }
            else
            {
                if (m_ButtonColored != null)
                {
                    m_ButtonColored.SetActive(false);
                }
                if (m_ButtonGray != null)
                {
                    m_ButtonGray.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Shows only the selected level's frame. Rewind before Play restarts the frame-in
        /// animation from its first frame on each selection, even if it is already playing.
        /// </summary>
        public void SetVisibleDependedLevel(bool isVisible)
        {
            if (m_Frame != null)
            {
                m_Frame.SetActive(isVisible);

                if(isVisible == true) 
                {
                    Animation anim = m_Frame.GetComponent<Animation>();

                    if(anim != null)
                    {
                        string key = "limitSkill_Frame_in";

                        anim.Rewind(key);
                        anim.Play(key);
                    }
                }
            }
        }

        /// <summary>
        /// rate is a percentage. The bar width is the scale captured in Init times rate/100, so 40
        /// gives 0.4 of the original width. At 100 or above the top is hidden and the bar is
        /// restored to the full scale captured in Init.
        /// </summary>
        public void SetGauge(int rate)
        {
            rate = Mathf.Clamp(rate, 0, 100);

            if ( rate >= 100 )
            {
                if (m_GaugeTop != null)
                {
                    m_GaugeTop.SetActive(false);
                }
                if (m_GaugeBar != null)
                {
                    m_GaugeBar.transform.localScale = m_GaugeLocalScale;
                    m_GaugeBar.enabled = true;
                }
            }
            else
            {
                if (m_GaugeTop != null)
                {
                    m_GaugeTop.SetActive(true);
                }
                if (m_GaugeBar != null)
                {
                    Vector3 vec = m_GaugeLocalScale;
                    vec.x = vec.x * ((float)rate / 100.0f);

                    m_GaugeBar.transform.localScale = vec;

                    // At rate 0 the width is 0, so the sprite is disabled rather than drawn with
                    // zero width.
                    m_GaugeBar.enabled = (vec.x > float.Epsilon);
                }
            }
        }
    }

    /// <summary>
    /// The header color arrays are indexed by the selected level with no bounds check, so they need
    /// an entry for every level in use.
    /// </summary>
    public UISprite m_HeaderBg = null;
    public UISprite m_HeaderImg = null;
    public UILabel m_HeaderLSLv = null;
    public UISprite[] m_HeaderDots = null;
    public Color[] m_HeaderBgColor;
    
    public Color[] m_HeaderDotColor;

    public UISprite m_CutInIcon = null;

    public UILabel   m_SkillName = null;

    public UILabel   m_CostGauge = null;
    public UILabel   m_CostSoul = null;

    public UILabel   m_SkillDesc = null;

    /// <summary>
    /// Awake loops over this with no null check, so it has to be assigned.
    /// </summary>
    public DataSet[] m_DataSet = null;

    /// <summary>
    /// Open does not reset this, so the last chosen level is kept across openings.
    /// </summary>
    LimitSkillManager.SkillIndex  m_SelectedLevel = LimitSkillManager.SkillIndex.Skill0;

    /// <summary>
    /// Set by Open; GetCharacterData reads it to find the unit.
    /// </summary>
    int m_ExecUnitNo;

    /// <summary>
    /// The warning shown in WARN_DIALOG; Update polls its button to leave that state.
    /// </summary>
    Dialog m_WarnDialog = null;

    /// <summary>
    /// Every collider under this object, toggled together by SetButtonEnable to block input while a
    /// warning is up.
    /// </summary>
    Collider[] m_Colliders = null;

    DIALOG_STATUS m_Status = DIALOG_STATUS.OPEN_WAIT;

    /// <summary>
    /// Releases each DataSet's references and the collider array when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if(m_DataSet != null)
        {
            for(int i=0; i<m_DataSet.Length; ++i)
            {
                m_DataSet[i].Release();
                m_DataSet[i] = null;
            }
            m_DataSet = null;
        }

        m_CostGauge = null;
        m_CostSoul = null;
        m_SkillDesc = null;

        Util.Release(m_Colliders);
        m_Colliders = null;
    }

    private void Awake()
    {
        for(int i=0, max=m_DataSet.Length; i<max; ++i)
        {
            m_DataSet[i].Init();
        }

        // Passing true also collects colliders on inactive children.
        m_Colliders = gameObject.GetComponentsInChildren<Collider>(true);
    }


    // ----------------------------------------------------
    // public

    public bool IsClose()
    {
        // False during the close animation, so Close can still run then; ExitDialog ignores it in
        // that state.
        return (m_Status == DIALOG_STATUS.OPEN_WAIT);
    }

    /// <summary>
    /// Does nothing without a limit skill. Otherwise it re-enables input, then refreshes the texts,
    /// the gauges and the header for m_SelectedLevel.
    /// </summary>
    public void Setup(CharacterData charaData)
    {
        if(charaData == null) { return; }

        if (!charaData.HasLimitSkill())
        {
            return;
        }

        SetButtonEnable(true);

        SetSkillText(charaData.m_LimitSkillMaster, m_SelectedLevel);

        SetLimitPoint(charaData.limitPoint);

        UpdateBySelectedLevel();
    }

    /// <summary>
    /// Splits the points over the three levels, each needing limitNum1Lv. With limitNum1Lv 10 and
    /// point 25, levels 1 and 2 are full and colored, and level 3 gets 5*100/10 = 50 and stays
    /// gray. If limitNum1Lv is 0 or less, no gauge is touched.
    /// </summary>
    public void SetLimitPoint(int point)
    {
        int limitNum1Lv = LimitSkillManager.GetLimitPoint1Lv();

        if(limitNum1Lv > 0)
        {
            int curPoint = point;

            for(int i=0, iMax = 3; (i<iMax)&&(i<m_DataSet.Length); ++i)
            {
                if(curPoint >= limitNum1Lv)
                {
                    // SetGauge clamps to 0..100 and treats it as a percentage, so a full level
                    // is passed in as 100.
                    m_DataSet[i].SetGauge(100);
                    m_DataSet[i].SetButtonColored(true);
                }
                else
                {
                    // Integer division rounds down, so 9 of 10 points gives 90 and 1 of 3 gives
                    // 33.
                    m_DataSet[i].SetGauge((curPoint * 100) / limitNum1Lv);
                    m_DataSet[i].SetButtonColored(false);
                }

                // Carries the remainder to the next level and never goes below zero.
                curPoint = Mathf.Max(0, curPoint - limitNum1Lv);
            }
        }
    }

    /// <summary>
    /// Shows only the selected level's frame and colors the header, its dots, its image and its
    /// level number (1-based) for that level.
    /// </summary>
    private void UpdateBySelectedLevel()
    {
        for (int i = 0, iMax = m_DataSet.Length; i < iMax; ++i)
        {
            m_DataSet[i].SetVisibleDependedLevel((i == (int)m_SelectedLevel) ? true : false);
        }

        int lv = (int)m_SelectedLevel;

        if (m_HeaderBg != null)
            m_HeaderBg.color = (m_HeaderBgColor[lv]);

        if(m_HeaderDots != null)
        {
            foreach (var item in m_HeaderDots)
            {
                item.color = m_HeaderDotColor[lv];
            }
        }

        if (m_HeaderImg != null)
            m_HeaderImg.spriteName = m_HeaderLSLvName[lv];

        if (m_HeaderLSLv != null)
            m_HeaderLSLv.text = (lv + 1).ToString();
    }

    /// <summary>
    /// Leaves the labels unchanged when no active skill master is found. Every label assigned here
    /// must be set, since none is null-checked.
    /// </summary>
    public void SetSkillText(MasterDataRTD.LimitSkillMaster lsMaster, LimitSkillManager.SkillIndex idx)
    {
        if(lsMaster == null) { return; }

        MasterDataRTD.ActiveSkillMaster asMaster = null;
        asMaster = ClientData.GetActiveSkillMaster(lsMaster, idx);

        if(asMaster != null)
        {
            int sklSoul = ActiveSkillManager.GetCorrectedSkillSoul(asMaster);

            m_CostGauge.text = lsMaster.GetGaugeCost((int)idx).ToString();
            m_CostSoul.text  = sklSoul.ToString();

            m_SkillDesc.text = asMaster.text;

            m_SkillName.text = asMaster.name;
        }
    }

    /// <summary>
    /// Ignored unless fully closed. The unit number is stored before GetCharacterData runs, because
    /// that lookup depends on it.
    /// </summary>
    public void Open(int unitNo)
    {
        if( m_Status != DIALOG_STATUS.OPEN_WAIT)
        {
            return;
        }

        m_Status = DIALOG_STATUS.OPEN_ANIMATION;
        m_WarnDialog = null;
        m_ExecUnitNo = unitNo;

        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);

        CharacterData charaData = GetCharacterData();

        if (m_CutInIcon != null)
        {
            string spriteName = null;
            UIAtlas atlas = null;

            m_CutInIcon.atlas = null;
            m_CutInIcon.spriteName = string.Empty;

            Singleton<ResidentManager>.Instance.GetCutinFaceSpriteInfo(charaData.m_UnitMaster.flag_no, out spriteName, out atlas);
            m_CutInIcon.atlas = atlas;
            m_CutInIcon.spriteName = spriteName;
            m_CutInIcon.MakePixelPerfect();
        }

        Setup(charaData);

        GetComponent<Animation>().Play("skill_open");
    }

    /// <summary>
    /// Advances the dialog one step per frame; OPEN_WAIT and OPEN just wait for Open or ExecSkill.
    /// </summary>
    private void Update()
    {
        switch( m_Status )
        {
            case DIALOG_STATUS.OPEN_WAIT:
                break;

            case DIALOG_STATUS.OPEN_ANIMATION:
                {
                    if (gameObject.GetComponent<Animation>().isPlaying == false)
                    {
                        m_Status = DIALOG_STATUS.OPEN;
                    }
                }
                break;

            case DIALOG_STATUS.OPEN:
                break;

            case DIALOG_STATUS.WARN_DIALOG:
                {
                    // Leaves the warning once the dialog is gone or any button was pressed, and
                    // gives input back to the colliders.
                    if ((m_WarnDialog == null) || (m_WarnDialog.button != DlgButton.None))
                    {
                        m_WarnDialog = null;

                        SetButtonEnable(true);

                        m_Status = DIALOG_STATUS.OPEN;
                    }
                }
                break;

            case DIALOG_STATUS.EXEC:
                // EXEC lasts one frame: the skill runs, the "skill" animation closes the dialog,
                // and the state moves on.
                PlaySkill();
                this.GetComponent<Animation>().Play("skill");
                m_Status = DIALOG_STATUS.CLOSE_ANIMATION;
                break;

            case DIALOG_STATUS.CLOSE_ANIMATION:
                {
                    if (gameObject.GetComponent<Animation>().isPlaying == false)
                    {
                        m_Status = DIALOG_STATUS.CLOSE;
                    }
                }
                break;

            case DIALOG_STATUS.CLOSE:
                gameObject.SetActive(false);
                m_Status = DIALOG_STATUS.OPEN_WAIT;
                break;
        }
    }
	
    /// <summary>
    /// Soul cost of the selected skill after correction; falls back to 1 when the character or
    /// skill master is missing.
    /// </summary>
    int CalcCorrectedSkillCost()
    {
        int soul = 1;

        CharacterData charaData = GetCharacterData();
        if (charaData == null) { return soul; }

        MasterDataRTD.ActiveSkillMaster asMaster = null;
        asMaster = ClientData.GetActiveSkillMaster(charaData.m_LimitSkillMaster, m_SelectedLevel);
        if (asMaster == null) { return soul; }

        soul = ActiveSkillManager.GetCorrectedSkillSoul(asMaster);

        return soul;
    }

    public void PlaySkill()
    {
        LevelPanelManager levelPanelMgr = Singleton<LevelPanelManager>.Instance;
        levelPanelMgr.RestoreMoveBossFinishMove = false;

        // Range(0, 100) yields 0 to 99, so a support value of 30 makes the skill free in 30 of 100
        // cases; the skill panel then shows the zero-cost text and the executed soul is recorded
        // as 0.
        if (UnityEngine.Random.Range(0, 100) < PassiveSkillManager.GetSkillZeroSupportNum())
        {
            BattleManager bMgr = Singleton<BattleManager>.Instance;

            bMgr.SkillPanel.Open(SkillPanel.UI_TEXT.SKILL_ZERO);

            ActiveSkillManager asMgr = Singleton<ActiveSkillManager>.Instance;
            asMgr.m_ExecSkillSoul = 0;
        }
        else
        {
            int skillCost = CalcCorrectedSkillCost();

            // Passes the cost to the party soul and shows the subtraction counter; the same cost
            // is recorded as the executed soul.
            Party.FluctuationSoul(skillCost);
            UICounterFactory.SoulSubCreate(skillCost, false);

            ActiveSkillManager asMgr = Singleton<ActiveSkillManager>.Instance;
            asMgr.m_ExecSkillSoul = skillCost;
        }

        CharacterData charaData = GetCharacterData();
        // Limit points are taken before the skill runs, and the use count is raised after the
        // battle sequence change.
        charaData.SubLimitPoint(m_SelectedLevel);

        Singleton<LimitSkillManager>.Instance.ExecSkill(m_ExecUnitNo, charaData, m_SelectedLevel);

        BattleManager batMgr = Singleton<BattleManager>.Instance;

        batMgr.ChangeSeqToUseActiveSkill(false);

        charaData.IncrementLimitSkillCount(m_SelectedLevel);

        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
    }

    /// <summary>
    /// Enables or disables every collected collider at once.
    /// </summary>
    private void SetButtonEnable(bool isEnable)
    {
        foreach (var item in m_Colliders)
        {
            item.enabled = isEnable;
        }
    }

    /// <summary>
    /// Acts only while open, and does nothing when party life is 0. On success it only sets EXEC;
    /// Update runs the skill next frame.
    /// </summary>
    public void ExecSkill()
    {
        if (m_Status != DIALOG_STATUS.OPEN)
        {
            return;
        }

        if (Party.Life == 0)
            return;

        int skillCost = CalcCorrectedSkillCost();

        int soul              = Party.Soul;
        CharacterData charaData   = GetCharacterData();

        bool  isEnoughLimitPoint = charaData.IsEnoughLimitPoint(m_SelectedLevel);
        bool  isEnoughSoul        = ActiveSkillManager.IsEnoughSoul(soul, skillCost);
        bool  isEnableSkill = !charaData.CheckState(CharacterData.StateBit.SealSkill);
        bool  isUsable = CheckUseSkill();
        bool dontUseInMulti = false;
        if (Singleton<ResidentManager>.Instance.isMultiplay)
        {
            MasterDataRTD.ActiveSkillMaster asMaster = GetSelectedSkill();
            dontUseInMulti = ActiveSkillManager.DontUseInMultiplay(asMaster);
        }

        if (isEnoughLimitPoint && 
            isEnoughSoul == true &&
            isUsable     == true &&
            isEnableSkill == true )
        {
            m_Status = DIALOG_STATUS.EXEC;
        }
        else
        {
            // Warnings are checked in order: both points and soul lacking, points lacking, soul
            // lacking, skill sealed, blocked in multiplay, and then a general cannot-use message.
            if(isEnoughLimitPoint == false && 
                isEnoughSoul == false)
            {
                m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_ENOUGH_ALL", "BTN_OK", true);
            }
            else if(isEnoughLimitPoint == false )
            {
                m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_ENOUGH_POINT", "BTN_OK", true);
            }
            else if (isEnoughSoul == false)
            {
                m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_ENOUGH_SOUL", "BTN_OK", true);
            }
            else if (isEnableSkill == false)
            {
                m_WarnDialog = Dialog.Open1B("LS_DLC_SEAL_SKILL", "BTN_OK", true);
            }
            else if (dontUseInMulti == true)
            {
                m_WarnDialog = Dialog.Open1B("MULTI_DONT_USE_SKILL", "BTN_OK", true);
            }
            else
            {
                m_WarnDialog = Dialog.Open1B("LS_DLG_NOT_USE_SKILL", "BTN_OK", true);
            }

            // Blocks all dialog input until Update sees the warning closed.
            SetButtonEnable(false);

            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

            m_Status = DIALOG_STATUS.WARN_DIALOG;
        }
    }

    /// <summary>
    /// Null when the character is missing or has no limit skill.
    /// </summary>
    private MasterDataRTD.ActiveSkillMaster GetSelectedSkill()
    {
        CharacterData charaData = GetCharacterData();

        if (charaData != null && charaData.HasLimitSkill())
        {
            return ClientData.GetActiveSkillMaster(charaData.m_LimitSkillMaster, m_SelectedLevel);
        }
        return null;
    }

    /// <summary>
    /// Fails on a missing skill, while the character is jumping, or once the use count reaches
    /// limit_num (a limit_num of 0 means no cap); otherwise ActiveSkillManager.CheckSkill decides.
    /// </summary>
    private bool CheckUseSkill()
    {
        MasterDataRTD.ActiveSkillMaster asMaster = GetSelectedSkill();
        if (asMaster == null) { return false; }

        CharacterData charaData = GetCharacterData();

        if (charaData.IsJumpping()) { return false; }

        if (asMaster.limit_num > 0)
        {
            if (charaData.GetLimitSkillCount(m_SelectedLevel) >= asMaster.limit_num)
            {
                return false;
            }
        }

        return Singleton<ActiveSkillManager>.Instance.CheckSkill(m_ExecUnitNo, asMaster, true, true, true);
    }

    /// <summary>
    /// Ignored when already closed or closing. Closes a warning still active, plays the closing
    /// animation, re-enables panel selection, and lets Update finish closing.
    /// </summary>
    public void ExitDialog()
    {
        if ((m_Status == DIALOG_STATUS.OPEN_WAIT) || (m_Status == DIALOG_STATUS.CLOSE_ANIMATION) || (m_Status == DIALOG_STATUS.CLOSE))
        {
            return;
        }

        if (m_WarnDialog != null)
        {
            if (m_WarnDialog.dmode != Dialog.Mode.Deactive)
            {
                m_WarnDialog.CloseRequest();
            }
        }

        GetComponent<Animation>().Play("skill");
        Singleton<SelectPanelManager>.Instance.EnableSelect(SelectPanelManager.DisableBit.Default);

        Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);

        m_Status = DIALOG_STATUS.CLOSE_ANIMATION;
    }

    /// <summary>
    /// Safe to call in any state; it only closes when the dialog is not in OPEN_WAIT.
    /// </summary>
    public void Close()
    {
        if (!IsClose())
        {
            ExitDialog();
        }
    }

    // ----------------------------------------------------
    // private method

    private CharacterData GetCharacterData()
    {
        // Valid only after Open has set m_ExecUnitNo.
        return Party.GetUnit(m_ExecUnitNo).CharaData;
    }

    private void ChangePage1()
    {
        this.ChangePage(LimitSkillManager.SkillIndex.Skill0);
    }

    private void ChangePage2()
    {
        this.ChangePage(LimitSkillManager.SkillIndex.Skill1);
    }

    private void ChangePage3()
    {
        this.ChangePage(LimitSkillManager.SkillIndex.Skill2);
    }

    /// <summary>
    /// Reselecting the current level does nothing; a new level refreshes the whole dialog through
    /// Setup and plays the select sound.
    /// </summary>
    private void ChangePage(LimitSkillManager.SkillIndex skillIdx)
    {
        if (m_SelectedLevel != skillIdx)
        {
            m_SelectedLevel = skillIdx;

            CharacterData charaData = GetCharacterData();

            if (charaData != null)
            {
                Setup(charaData);
            }

            Singleton<SoundManager>.Instance.PlaySE(SoundManager.SEID.SEIDPanelSelect);
        }
    }
	
    /// <summary>
    /// Reloads the face icon the same way Open does, but skips it when the character is missing.
    /// </summary>
    public void UpdateIcon()
    {
        CharacterData charaData = GetCharacterData();

        if (m_CutInIcon != null && charaData != null)
        {
            string spriteName = null;
            UIAtlas atlas = null;

            m_CutInIcon.atlas = null;
            m_CutInIcon.spriteName = string.Empty;

            Singleton<ResidentManager>.Instance.GetCutinFaceSpriteInfo(charaData.m_UnitMaster.flag_no, out spriteName, out atlas);
            m_CutInIcon.atlas = atlas;
            m_CutInIcon.spriteName = spriteName;
            m_CutInIcon.MakePixelPerfect();
        }
    }
}
