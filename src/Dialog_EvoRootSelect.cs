/*
 * Runs a pop-up that lists the evolution targets of one unit and lets the player pick one. Open
 * builds up to three level-1 candidate units from the unit's master data, shows their icons and
 * selects a default. The icon clicks move a pulsing cursor and refill the stat, skill, rarity and
 * attribute labels. Select or close records the outcome in m_ResultAttribute and starts the close
 * animation. Update then settles m_State into STAY_OPEN or STAY_CLOSE once each animation ends,
 * which IsStayOpen and IsStayClose report.
 */
using UnityEngine;
/////////////////////////////////////////////////////////////////////////////////
//
// Dialog_EvoRootSelect
//

public sealed class Dialog_EvoRootSelect : MonoBehaviour
{
    /// <summary>
    /// The unit being evolved, as passed to Open; its master ids decide which candidates appear and
    /// how ClickSelect maps the pick to an attribute.
    /// </summary>
    [SerializeField] private MasterDataRTD.UnitData m_UnitData;
    /// <summary>
    /// Candidate slots, one per icon button; a null slot means its button is hidden.
    /// </summary>
    [SerializeField] private MasterDataRTD.UnitData[] m_EvoUnit = new MasterDataRTD.UnitData[3];
    public GameObject[] m_UnitIconButton;
    public UISprite[] m_UnitIcon;
    public UILabel m_LabelUnitName;
    public UILabel m_LabelLevel;
    public UILabel m_LabelMaxLevel;
    public UILabel m_LabelTotalBonus;
    public UILabel m_LabelMaxBonus;
    public UILabel m_LabelHP;
    public UILabel m_LabelAttack;
    public UILabel m_LabelHeal;
    public UILabel m_LabelHPBonus;
    public UILabel m_LabelAttackBonus;
    public UILabel m_LabelHealBonsu;
    [SerializeField] private UILabel m_LabelRare;
    [SerializeField] private UILabel m_LabelPartySkillName;
    [SerializeField] private UILabel m_LabelPartySkillDetail;
    [SerializeField] private UILabel m_LabelSkillCategory;
    [SerializeField] private UILabel m_LabelActiveSkillName;
    [SerializeField] private UILabel m_LabelActiveSkillDetail;
    [SerializeField] private UISprite[] m_SpriteAttributs = null;

    /// <summary>
    /// Alpha change per second for the cursor pulse; Update flips its sign at each bound to reverse
    /// direction.
    /// </summary>
    private float m_SpriteAnimeSpeed = 1.5f;
    public GameObject m_IconCircle = null;
    public UISprite[] m_IconCircleParts = null;
    /// <summary>
    /// Starts at 0, so the first Update clamps it to 0.15 and flips the speed to -1.5, after which
    /// alpha rises toward 1.
    /// </summary>
    private float m_IconAlpha = 0.0f;

    /// <summary>
    /// -1 means nothing selected, so the next SetSelectUnit call never takes its same-id early
    /// return.
    /// </summary>
    private int m_SelectId = -1;
    public bool m_isClose = false;
    /// <summary>
    /// Outcome of the dialog: an attribute for a chosen attribute-specific target, NONE for a
    /// confirmed single target, ALL for a cancel or an unmatched pick.
    /// </summary>
    public PlayerUnitData.UnitAttribute m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;
    [SerializeField]
    private UIPanel m_Panel_NameBg;
    /////////////////////////////////////////////////////////////////
    private void Update()
    {
        // Frame-rate independent: at speed 1.5 and 0.02 s per frame, alpha moves by 0.03 each
        // frame.
        m_IconAlpha -= Time.deltaTime * m_SpriteAnimeSpeed;

        if( m_IconAlpha < 0.15f )
        {
            m_IconAlpha = 0.15f;
            m_SpriteAnimeSpeed *= -1;
        }
        else if( m_IconAlpha > 1.0f  )
        {
            m_IconAlpha = 1.0f;
            m_SpriteAnimeSpeed *= -1;
        }

        // Every cursor part gets the same alpha, so the cursor pulses as a whole.
        for( int i = 0; i < m_IconCircleParts.Length; i++ )
        {
            m_IconCircleParts[i].alpha = m_IconAlpha;
        }
        // Only the two animated states move on; they become their resting state once the dialog's
        // Animation stops playing.
        if( m_State == E_STATE.OPEN || m_State == E_STATE.CLOSE )
        {
            if( this.GetComponent<Animation>().isPlaying == false )
            {
                switch( m_State )
                {
                case E_STATE.OPEN:      m_State = E_STATE.STAY_OPEN; break;
                default:                m_State = E_STATE.STAY_CLOSE; break;
                }
            }
        }
    }
    /////////////////////////////////////////////////////////////////
    public enum E_STATE
    {
        /// <summary>
        /// States cycle STAY_CLOSE, OPEN, STAY_OPEN, CLOSE and back to STAY_CLOSE; MAX is only a
        /// count.
        /// </summary>
        STAY_CLOSE      = 0,
        OPEN            = 1,
        STAY_OPEN       = 2,
        CLOSE           = 3,
        MAX             = 4,
    }
    public E_STATE m_State = E_STATE.STAY_CLOSE;
    //ダイアログ開始
    public void Open( MasterDataRTD.UnitData unitData )
    {
        // Activating recursively also re-shows icon buttons hidden by an earlier Open, so each
        // Open starts with every button visible and hides only what it needs to.
        this.gameObject.SetActiveRecursively( true );
        ResidentManager.SetDialogCollider( true );
        this.GetComponent<Animation>().Play( "dialog_open" );

        // Slots are cleared first so no candidate from an earlier unit survives in an unused slot.
        for( int i = 0; i < m_EvoUnit.Length; i++ )
        {
            m_EvoUnit[i] = null;
        }
        m_UnitData = unitData;
        // Resetting the selection here keeps SetSelectUnit from skipping the refresh when the
        // default slot equals the last selection.
        m_SelectId = -1;
        m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;

        int[] evoId = new int[4];
        // A nonzero rev_unit_id means a single evolution target and takes precedence over the four
        // per-attribute ids.
        if( 0 != m_UnitData.master.rev_unit_id )
        {//合成で進化
            evoId[0] = m_UnitData.master.rev_unit_id;
            evoId[1] = 0;
            evoId[2] = 0;
            evoId[3] = 0;
        }
        else
        {//属性ごとに進化
            evoId[0] = m_UnitData.master.ultimate_rev_unit_id_fire;
            evoId[1] = m_UnitData.master.ultimate_rev_unit_id_water;
            evoId[2] = m_UnitData.master.ultimate_rev_unit_id_shine;
            evoId[3] = m_UnitData.master.ultimate_rev_unit_id_dark;
        }

        //0埋めされているので詰める
        int count = 0;
        // Compacts the nonzero ids into the front slots in fire, water, shine, dark order; for
        // example ids {0, 12, 0, 40} fill slot 0 with 12 and slot 1 with 40.
        for( int i = 0; i < evoId.Length; i++ )
        {
            if( 0 == evoId[i] ) { continue; }
            
            m_EvoUnit[count] = new MasterDataRTD.UnitData();
            // Candidates inherit the current unit's bonus values, so the preview shows stats with
            // the same bonuses at level 1.
            m_EvoUnit[count].bonus_life = unitData.bonus_life;
            m_EvoUnit[count].bonus_attack = unitData.bonus_attack;
            m_EvoUnit[count].bonus_heal = unitData.bonus_heal;
            m_EvoUnit[count].SetLevelData( evoId[i], 1 ); //レベルは１で
            ++count;
            // Stops once all three slots are full, so at most three candidates are kept.
            if( m_EvoUnit.Length <= count ) { break; }
        }
        

        if( 0 != m_UnitData.master.rev_unit_id )
        {
            // The single target moves from slot 0 to the middle slot 1, leaving slots 0 and 2
            // empty so their buttons get hidden below.
            MasterDataRTD.UnitData temp = m_EvoUnit[0];
            m_EvoUnit[1] = temp;
            m_EvoUnit[0] = null;

            for( int i = 0; i < m_UnitIconButton.Length; i++ )
            {
                if( m_EvoUnit[i] != null )
                {
                    string iconName = m_EvoUnit[i].master.GetIconSpriteName( );
                    Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_UnitIcon[i], iconName,PlayerUnitData.UnitAttribute.FIRE, false , null);
                }
                else
                {
                    m_UnitIconButton[i].SetActiveRecursively(false);
                }
            }
            // Selects the middle slot, which holds the only candidate.
            SetSelectUnit( 1 );
        }
        else
        {
            for( int i = 0; i < m_EvoUnit.Length; i++ )
            {
                if( m_EvoUnit[i] != null )
                {
                    string iconName = m_EvoUnit[i].master.GetIconSpriteName( );
                    Singleton<UnitIconManager>.Instance.SetUpUnitIconSprite( m_UnitIcon[i], iconName,PlayerUnitData.UnitAttribute.FIRE, false, null);
                }
                else
                {
                    m_UnitIconButton[i].SetActiveRecursively(false);
                }
            }
            // Defaults to the first slot; if no id was nonzero it is null, and ShowUnitParameter
            // then leaves the labels unchanged.
            SetSelectUnit( 0 );
        }

        m_isClose = false;
        // The field is nulled after one refresh, so the name background panel is refreshed on the
        // first Open only.
        if( m_Panel_NameBg != null )
        {
            m_Panel_NameBg.Refresh( );
            m_Panel_NameBg = null;
        }
        m_State = E_STATE.OPEN;
    }
    /////////////////////////////////////////////////////////////////
    //ダイアログ終了
    public void Close( )
    {
        // m_ResultAttribute is left as the caller set it; the state becomes STAY_CLOSE in Update
        // once this animation finishes.
        this.GetComponent<Animation>().Play( "dialog_close" );
        m_isClose = true;
        for( int i = 0; i < m_EvoUnit.Length; i++ )
        {
            m_EvoUnit[i] = null;
        }
        m_State = E_STATE.CLOSE;
    }
    /////////////////////////////////////////////////////////////////
    public void ClickUnitIcon1()
    {
        // Clicks are ignored while the open or close animation plays; clicking the already
        // selected icon is ignored before the sound plays.
        if( this.GetComponent<Animation>().isPlaying == true ) { return; }
        if( m_SelectId == 0) return;
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        SetSelectUnit( 0 );
    }
    public void ClickUnitIcon2()
    {
        if( this.GetComponent<Animation>().isPlaying == true ) { return; }
        if( m_SelectId == 1) return;
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        SetSelectUnit( 1 );
    }
    public void ClickUnitIcon3()
    {
        if( this.GetComponent<Animation>().isPlaying == true ) { return; }
        if( m_SelectId == 2) return;
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        SetSelectUnit( 2 );
    }
    public void ClickSelect()
    {
        if( this.GetComponent<Animation>().isPlaying == true ) { return; }
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        // With a single target there is nothing to choose between, so the result is NONE rather
        // than an attribute.
        if( 0 != m_UnitData.master.rev_unit_id )
        {
            m_ResultAttribute = PlayerUnitData.UnitAttribute.NONE;

            //進化先が一通りなので今回は「選択」はしない
            if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO )
            {
                // During the evolution step of the new-player tutorial, the guide arrow is hidden
                // once the player confirms.
                MainMenu.Instance.m_TutoArrowObj.SetActive( false );
            }
        }
        else
        {
            //図鑑用に属性もセット
            if( m_EvoUnit[m_SelectId].unit_id == m_UnitData.master.ultimate_rev_unit_id_fire)
            {
                m_ResultAttribute = PlayerUnitData.UnitAttribute.FIRE;
            }
            else
            if( m_EvoUnit[m_SelectId].unit_id == m_UnitData.master.ultimate_rev_unit_id_water)
            {
                m_ResultAttribute = PlayerUnitData.UnitAttribute.WATER;
            }
            else
            if( m_EvoUnit[m_SelectId].unit_id == m_UnitData.master.ultimate_rev_unit_id_shine)
            {
                m_ResultAttribute = PlayerUnitData.UnitAttribute.LIGHT;
            }
            else
            if( m_EvoUnit[m_SelectId].unit_id == m_UnitData.master.ultimate_rev_unit_id_dark)
            {
                m_ResultAttribute = PlayerUnitData.UnitAttribute.DARK;
            }
            else
            {
                m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;
            }
        }

        Close( );
    }
    /////////////////////////////////////////////////////////////////
    public void ClickClose()
    {
        // During the tutorial's evolution step the dialog cannot be dismissed; the player has to
        // use Select.
        if( MainMenu.curTutoFlow_New == GlobalDefines.E_TUTO_NEW_500.UNIT_EVO )
        {
            return;
        }
        if( this.GetComponent<Animation>().isPlaying == true ) { return; }
        Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );

        // ALL marks a cancel, the same value Open starts with.
        m_ResultAttribute = PlayerUnitData.UnitAttribute.ALL;
        Close( );
    }
    /////////////////////////////////////////////////////////////////
    private void SetSelectUnit( int id )
    {
        // Out-of-range ids are dropped before anything changes, including the cursor animation.
        if( id < 0 || id >= m_EvoUnit.Length )
        {
            return;
        }
        
        // Played before the same-id check, so a repeated selection still replays the cursor
        // animation.
        m_IconCircle.GetComponent<Animation>().Play( "select_cursor" );

        if( m_SelectId == id )
        {
            return;
        }

        // Moves the cursor onto the chosen button's x and y but keeps the cursor's own z, so its
        // depth in the UI stays the same.
        Vector3 pos = m_UnitIconButton[id].transform.localPosition;
        pos.z = m_IconCircle.transform.localPosition.z;
        m_IconCircle.transform.localPosition = pos;
	    
        m_SelectId = id;

        ShowUnitParameter( m_EvoUnit[id] );
    }
    /////////////////////////////////////////////////////////////////
    private void ShowUnitParameter( MasterDataRTD.UnitData unitData )
    {
        // A null slot leaves every label showing the previous unit's values.
        if( unitData == null )
        {
            return;
        }

        m_LabelUnitName.text     = unitData.master.name;

        m_LabelLevel.text               = unitData.level.ToString();
        m_LabelMaxLevel.text            = unitData.master.lv_max.ToString();
        m_LabelHP.text                  = unitData.hp.ToString();
        m_LabelAttack.text              = unitData.attack.ToString();
        m_LabelHeal.text                = unitData.heal.ToString();

        m_LabelTotalBonus.text          = unitData.GetTotalBonus().ToString();
        m_LabelTotalBonus.color = GlobalDefines.UnitPanelInfo_Bonus;
        m_LabelMaxBonus.text            = unitData.GetMaxBonus( ).ToString();

        int bonus = unitData.bonus_life;
        // Positive bonuses are shown after the stat in the bonus colour; zero or negative hides
        // the suffix and uses the default colour.
        if( 0 < bonus )
        {
            // The {0,2} width pads to two characters, so a bonus of 5 shows as "(+ 5)" and 12 as
            // "(+12)".
            m_LabelHPBonus.text = string.Format("(+{0,2})", bonus);
            m_LabelHPBonus.enabled = true;
            m_LabelHP.color      = GlobalDefines.BonusParamColor;
            m_LabelHPBonus.color = GlobalDefines.BonusParamColor;
        }
        else
        {
            m_LabelHPBonus.enabled = false;
            m_LabelHP.color      = GlobalDefines.DefaultParamColor;
            m_LabelHPBonus.color = GlobalDefines.DefaultParamColor;
        }
        bonus = unitData.bonus_attack;
        if( 0 < bonus )
        {
            m_LabelAttackBonus.text = string.Format("(+{0,2})", bonus);
            m_LabelAttackBonus.enabled = true;
            m_LabelAttack.color      = GlobalDefines.BonusParamColor;
            m_LabelAttackBonus.color = GlobalDefines.BonusParamColor;
        }
        else
        {
            m_LabelAttackBonus.enabled = false;
            m_LabelAttack.color      = GlobalDefines.DefaultParamColor;
            m_LabelAttackBonus.color = GlobalDefines.DefaultParamColor;
        }
        bonus = unitData.bonus_heal;
        if( 0 < bonus )
        {
            m_LabelHealBonsu.text = string.Format("(+{0,2})", bonus);
            m_LabelHealBonsu.enabled = true;
            m_LabelHeal.color      = GlobalDefines.BonusParamColor;
            m_LabelHealBonsu.color = GlobalDefines.BonusParamColor;
        }
        else
        {
            m_LabelHealBonsu.enabled = false;
            m_LabelHeal.color      = GlobalDefines.DefaultParamColor;
            m_LabelHealBonsu.color = GlobalDefines.DefaultParamColor;
        }

        // name and detail are reused for both skill lookups, and their values are assigned to
        // labels after each lookup.
        string name = null;
        string detail = null;

        unitData.GetPartySkillNameDesc( ref name, ref detail );
        m_LabelPartySkillName.text   = name;
        m_LabelPartySkillDetail.text = detail;

        // Cleared first so a skill type whose lookup fails does not leave the previous unit's
        // text.
        m_LabelActiveSkillName.text   = string.Empty;
        m_LabelActiveSkillDetail.text = string.Empty;
        // Only one skill is shown, in priority order: panel skill (nonzero type), then limit skill
        // (nonzero id), then active skill.
        if( unitData.panelSkill != null && 0 != unitData.panelSkill.type )
        {
            m_LabelSkillCategory.text = GameText.Get( "RT_PanelSkill" );
            unitData.GetPanelSkillNameDesc( ref name, ref detail );
        }
        else
        if( unitData.limitSkill != null && 0 != unitData.limitSkill.id )
        {
            m_LabelSkillCategory.text = GameText.Get( "RT_LimitSkill" );
            unitData.GetLimitSkillNameDesc( ref name, ref detail );
        }
        else
        {
            m_LabelSkillCategory.text = GameText.Get( "RT_ActiveSkill" );
            unitData.GetActiveSkillNameDesc( ref name, ref detail );
            string addString ;
            // A soul cost of 0 appends a single space; a cost of 3 appends "(" plus the SKILL_SOUL
            // text plus "3)".
            if( unitData.GetActiveSkillSoul() == 0 )
            {
                addString = " ";
            }
            else {
                addString = "(" + GameText.Get("SKILL_SOUL") + unitData.GetActiveSkillSoul().ToString() + ")";
            }
            name += addString;
        }
        m_LabelActiveSkillName.text   = name;
        m_LabelActiveSkillDetail.text = detail;

        string temp_rare = null;
        // Categories 1 to 6 map to the text keys RR_01 to RR_06; any other value uses RR_UN.
        switch( unitData.master.category )
        {
        case 1: temp_rare = GameText.Get( "RR_01" ); break;
        case 2: temp_rare = GameText.Get( "RR_02" ); break;
        case 3: temp_rare = GameText.Get( "RR_03" ); break;
        case 4: temp_rare = GameText.Get( "RR_04" ); break;
        case 5: temp_rare = GameText.Get( "RR_05" ); break;
        case 6: temp_rare = GameText.Get( "RR_06" ); break;
        default: temp_rare = GameText.Get( "RR_UN" ); break;
        }
        m_LabelRare.text = temp_rare;


	    //-------------------------------------------------------------------------------------------
        int i;
        // Slot 0 shows the main attribute, slot 1 the sub_a1 attribute, and any further slot
        // repeats the main attribute.
        for( i = 0; i < m_SpriteAttributs.Length; i++ )
        {
            int num = 0;
            // Re-enabled each call so a sprite hidden for a previous unit can show again; NONE or
            // an unknown value hides it below.
            m_SpriteAttributs[i].enabled = true;
            switch( i )
            {
            case 0:
                num = unitData.master.attribute;
                break;
            case 1:
                num = unitData.master.sub_a1;
                break;
            default:
                num = unitData.master.attribute;
                break;
            }
            switch( num )
            {
            case (int)PlayerUnitData.UnitAttribute.NONE:   // 属性なし
                m_SpriteAttributs[i].enabled = false;
                break;
            case (int)PlayerUnitData.UnitAttribute.ALL:    // 全属性
                m_SpriteAttributs[i].spriteName = "zokusei_un";
                break;
            case (int)PlayerUnitData.UnitAttribute.FIRE:   // 火属性
                m_SpriteAttributs[i].spriteName = "zokusei_fire";
                break;
            case (int)PlayerUnitData.UnitAttribute.WATER:  // 水属性
                m_SpriteAttributs[i].spriteName = "zokusei_water";
                break;
            case (int)PlayerUnitData.UnitAttribute.LIGHT:  // 光属性
                m_SpriteAttributs[i].spriteName = "zokusei_holy";
                break;
            case (int)PlayerUnitData.UnitAttribute.DARK:   // 闇属性
                m_SpriteAttributs[i].spriteName = "zokusei_dark";
                break;
            default:
                m_SpriteAttributs[i].enabled = false;
                break;
            }
        }

    }
    /// <summary>
    /// True only after the open animation has finished, which Update reports by moving the state
    /// from OPEN.
    /// </summary>
    public bool IsStayOpen()
    {
        return m_State == E_STATE.STAY_OPEN;
    }
    /// <summary>
    /// True only after the close animation has finished; it is also true before the first Open.
    /// </summary>
    public bool IsStayClose()
    {
        return m_State == E_STATE.STAY_CLOSE;
    }

}
