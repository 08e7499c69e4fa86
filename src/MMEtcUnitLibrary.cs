using UnityEngine;

/// <summary>
/// The unit library screen. WaitClick is true once it has opened and waits for a press (the
/// library scene fades in then). A pressed unit panel shows that unit's detail through the parent
/// menu's UnitDetail.
/// </summary>
public class MMEtcUnitLibrary : UIMenuCtrl
{
	/// <summary>True while the library is open and takes presses.</summary>
	public static bool WaitClick = false;

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
		m_TitleKey = "MT_ETC_ZUKAN";
		m_UnderMessageKey = "MS_ETC_ZUKAN";
		m_HelpKey = "MH_ETC_ZUKAN";

		WaitClick = false;
	}

	void Update()
	{
		if( !BaseUpdate() )
		{
			return;
		}

		switch( m_Mode )
		{
		case 0:
			if( m_CloseMenuCount == 0 )
			{
				Open();
				m_Mode++;
			}
			break;

		case 1:
			if( !openRequest )
			{
				menuActive = true;
				WaitClick = true;
				m_Mode = 100;
			}
			break;

		case 100:
			if( isClick )
			{
				UnitPanel panel = ( null != lastHitGO ) ? lastHitGO.GetComponent<UnitPanel>() : null;
				if( null != panel && null != panel.unit && null != parentUI )
				{
					MMUnitDetail.SetUnitData( panel.unit );
					parentUI.SendMessage( "UnitDetail" );
				}
				ResetButton();
			}
			else if( closeRequest )
			{
				WaitClick = false;
				Close( true );
			}
			break;
		}
	}
}
