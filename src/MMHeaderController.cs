using UnityEngine;

/// <summary>
/// The main menu's header: stamina (AP) with its bar, gacha tickets (friend points), quartz, the
/// rank's exp bar, the login bonus badge and the button that opens the login bonus dialog again,
/// and the picture background shown behind the non-map screens. Each Update* shows the player's
/// current value from ClientData.m_ComPlayerData; a part left unset is skipped.
/// </summary>
public class MMHeaderController : Singleton<MMHeaderController>
{
	public UILabel m_APLabel = null;
	public UISlider m_APBar = null;
	public UILabel m_TicketLabel = null;
	public UILabel m_QuartzLabel = null;
	public UILabel m_ExpLabel = null;
	public UISlider m_ExpBar = null;
	public UILabel m_LoginDaysLabel = null;
	public UISprite m_LoginBonusBadge = null;
	public GameObject m_LoginBonusButton = null;
	public GameObject m_TitleBG = null;

	/// <summary>Shows the picture background (the non-map screens) or hides it (the maps).</summary>
	public static void SetVisible_TitleBG( bool visible )
	{
		if( null != m_Instance && null != m_Instance.m_TitleBG )
		{
			m_Instance.m_TitleBG.SetActive( visible );
		}
	}

	public void UpdateAP()
	{
		CommunicationRTD.ComPlayerData data = ClientData.m_ComPlayerData;
		if( null == data )
		{
			return;
		}
		if( null != m_APLabel )
		{
			m_APLabel.text = data.action_point + "/" + data.max_action_point;
		}
		if( null != m_APBar )
		{
			m_APBar.sliderValue = ( data.max_action_point > 0 ) ? Mathf.Clamp01( (float)data.action_point / data.max_action_point ) : 0f;
		}
	}

	/// <summary>Gacha tickets: one per 100 friend points.</summary>
	public void UpdateTicket()
	{
		CommunicationRTD.ComPlayerData data = ClientData.m_ComPlayerData;
		if( null == data || null == m_TicketLabel )
		{
			return;
		}
		m_TicketLabel.text = ( data.friend_point / 100 ).ToString();
	}

	/// <summary>The exp still needed for the next rank, and the bar of the exp gained in this rank.</summary>
	public void UpdateExp()
	{
		CommunicationRTD.ComPlayerData data = ClientData.m_ComPlayerData;
		if( null == data )
		{
			return;
		}
		if( null != m_ExpLabel )
		{
			m_ExpLabel.text = Mathf.Max( 0, data.exp_next - data.exp_cur ).ToString();
		}
		if( null != m_ExpBar )
		{
			m_ExpBar.sliderValue = ( data.exp_next > 0 ) ? Mathf.Clamp01( (float)data.exp_cur / data.exp_next ) : 0f;
		}
	}

	/// <summary>The login streak, and the badge while a login bonus is to be had.</summary>
	public void UpdateLoginBonus()
	{
		CommunicationRTD.ComPlayerData data = ClientData.m_ComPlayerData;
		if( null != data && null != m_LoginDaysLabel )
		{
			m_LoginDaysLabel.text = data.sequence_login_days.ToString();
		}
		if( null != m_LoginBonusBadge )
		{
			m_LoginBonusBadge.enabled = MMLogin.CheckLoginBonus();
		}
	}

	/// <summary>The quartz held (paid and free).</summary>
	public void UpdateSoulStone()
	{
		CommunicationRTD.ComPlayerData data = ClientData.m_ComPlayerData;
		if( null == data || null == m_QuartzLabel )
		{
			return;
		}
		m_QuartzLabel.text = data.total_paid_point.ToString();
	}

	/// <summary>Lets the login bonus button be pressed or not (off while the login's info window shows).</summary>
	public void SetEnableLoginBonusDialog( bool enable )
	{
		if( null == m_LoginBonusButton )
		{
			return;
		}
		Collider[] colliders = m_LoginBonusButton.GetComponentsInChildren<Collider>( true );
		for( int i = 0; i < colliders.Length; i++ )
		{
			colliders[i].enabled = enable;
		}
	}
}
