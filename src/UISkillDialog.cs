using UnityEngine;

/// <summary>
/// The active skill window. Open shows it (panel selection waits meanwhile), Open(unitNo) with the
/// unit's active skill; its use button (ExecSkill) pays the soul and carries the skill out;
/// Close takes it down with its closing animation, and IsClose tells when it is fully shut.
/// </summary>
public class UISkillDialog : MonoBehaviour
{
	private const string OPEN_ANIMATION = "skill_open";
	private const string CLOSE_ANIMATION = "skill_close";

	private enum DIALOG_STATUS
	{
		CLOSE,
		OPEN,
		CLOSE_ANIMATION,
	}

	[SerializeField]
	private Animation m_Animation = null;

	[SerializeField]
	private UILabel m_SkillName = null;
	[SerializeField]
	private UILabel m_SkillDesc = null;
	[SerializeField]
	private UILabel m_CostSoul = null;

	private DIALOG_STATUS m_Status = DIALOG_STATUS.CLOSE;
	private int m_UnitNo = 0;

	void Awake()
	{
		if( m_Animation == null )
		{
			m_Animation = GetComponent<Animation>();
		}
	}

	void OnDestroy()
	{
		m_Animation = null;
	}

	/// <summary>Opens the window.</summary>
	public void Open()
	{
		if( m_Status == DIALOG_STATUS.CLOSE )
		{
			Singleton<SelectPanelManager>.Instance.DisableSelect( SelectPanelManager.DisableBit.Default );
		}
		gameObject.SetActive( true );
		PlayClip( OPEN_ANIMATION );
		m_Status = DIALOG_STATUS.OPEN;
	}

	/// <summary>Opens the window on unit unitNo's active skill: its name, text and soul cost.</summary>
	public void Open( int unitNo )
	{
		m_UnitNo = unitNo;
		MasterDataRTD.ActiveSkillMaster asMaster = Party.GetCharacterData( unitNo ).m_AsMaster;
		m_SkillName.text = asMaster.name;
		m_SkillDesc.text = asMaster.text;
		m_CostSoul.text = ActiveSkillManager.GetCorrectedSkillSoul( asMaster ).ToString();
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDPanelSelect );
		Open();
	}

	/// <summary>
	/// The use button: when the unit can use its skill now, the soul is paid, the skill carried
	/// out (which counts the use) and the battle plays it out; else a warning tells why not.
	/// </summary>
	public void ExecSkill()
	{
		if( m_Status != DIALOG_STATUS.OPEN )
		{
			return;
		}
		ActiveSkillManager asMgr = Singleton<ActiveSkillManager>.Instance;
		MasterDataRTD.ActiveSkillMaster asMaster = Party.GetCharacterData( m_UnitNo ).m_AsMaster;
		int skillCost = ActiveSkillManager.GetCorrectedSkillSoul( asMaster );
		if( !asMgr.CheckSkill( m_UnitNo, asMaster, true, true, true ) )
		{
			Dialog.Open1B( ActiveSkillManager.IsEnoughSoul( Party.Soul, skillCost ) ? "LS_DLG_NOT_USE_SKILL" : "LS_DLG_NOT_ENOUGH_SOUL", "BTN_OK", true );
			return;
		}
		Party.FluctuationSoul( skillCost );
		UICounterFactory.SoulSubCreate( skillCost, false );
		asMgr.m_ExecSkillSoul = skillCost;
		asMgr.ExecSkill( m_UnitNo, asMaster );
		Singleton<BattleManager>.Instance.ChangeSeqToUseActiveSkill( true );
		Close();
	}

	/// <summary>Closes the window; nothing happens when it is closed or closing.</summary>
	public void Close()
	{
		if( m_Status != DIALOG_STATUS.OPEN )
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlaySE( SoundManager.SEID.SEIDButtonOK );
		if( ClientData.IsUnclearedTutorialQuest() && Singleton<TutorialManager>.Instance != null && TutoArrowBattle.PointedAt( TutoArrowBattle.E_EVENT_STEP.SKIL_DIALOG ) == transform )
		{
			Singleton<TutorialManager>.Instance.ArrowSkillDialog_Deactive();
		}
		m_Status = PlayClip( CLOSE_ANIMATION ) ? DIALOG_STATUS.CLOSE_ANIMATION : DIALOG_STATUS.CLOSE;
		if( m_Status == DIALOG_STATUS.CLOSE )
		{
			Finish();
		}
	}

	/// <summary>True once the window is shut (not while its closing animation plays).</summary>
	public bool IsClose()
	{
		return m_Status == DIALOG_STATUS.CLOSE;
	}

	void Update()
	{
		if( m_Status == DIALOG_STATUS.CLOSE_ANIMATION && ( m_Animation == null || !m_Animation.isPlaying ) )
		{
			m_Status = DIALOG_STATUS.CLOSE;
			Finish();
		}
	}

	private void Finish()
	{
		Singleton<SelectPanelManager>.Instance.EnableSelect( SelectPanelManager.DisableBit.Default );
		gameObject.SetActive( false );
	}

	private bool PlayClip( string clipName )
	{
		if( m_Animation == null || m_Animation.GetClip( clipName ) == null )
		{
			return false;
		}
		return m_Animation.Play( clipName );
	}
}
