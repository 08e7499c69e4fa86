using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit library screen: the library's released units (SaveDataManager's unit collection), one
/// unit panel each at the highest level reached, in the shared unit list shown as its sub screen.
/// WaitClick is true once it has opened and waits for a press (the library scene fades in then). A
/// pressed unit panel shows that unit's detail through the parent menu's UnitDetail.
/// </summary>
public class MMEtcUnitLibrary : UIMenuCtrl
{
	/// <summary>True while the library is open and takes presses.</summary>
	public static bool WaitClick = false;

	/// <summary>The list the units are shown in.</summary>
	public MMUnitList m_UnitList = null;

	/// <summary>The panels shown, in the collection's order.</summary>
	public List<UnitPanel> m_List = new List<UnitPanel>();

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
				SetUnitList();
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

	/// <summary>One panel per released unit of the collection: the template first, then its copies.</summary>
	private void SetUnitList()
	{
		if( null != m_SubMenuCtrl )
		{
			m_SubMenuCtrl.SetActive( true );
		}
		m_UnitList.UseOriginalButton( MMUnitList.USE_ORIGINAL_BUTTON.ORIGINAL_BUTTON_UNIT );
		m_UnitList.UsePagingList( false );
		Transform original = m_UnitList.GetActiveOriginalButton();
		foreach( UnitPanel panel in m_List )
		{
			if( panel.transform != original )
			{
				Destroy( panel.gameObject );
			}
		}
		m_List.Clear();

		CommunicationRTD.UnitCollection[] collection = SaveDataManager.m_LocalKeep_UnitCollection;
		for( int i = 0; null != collection && i < collection.Length; ++i )
		{
			if( null == collection[i] || !collection[i].IsRelease() )
			{
				continue;
			}
			Transform button = original;
			if( m_List.Count > 0 )
			{
				button = Instantiate( original, Vector3.zero, Quaternion.identity ) as Transform;
				button.parent = original.parent;
				button.localScale = Vector3.one;
			}
			MasterDataRTD.UnitData unit = new MasterDataRTD.UnitData();
			unit.unit_id = (int)collection[i].unit_id;
			unit.level = (int)collection[i].level;
			unit.master = ClientData.GetUnitMasterRecord( unit.unit_id );
			UnitPanel panel = button.GetComponentInChildren<UnitPanel>();
			panel.Setup( unit, 0, false, false, false, UnitPanel.FUNC.DETAIL );
			panel.ReadyButton( m_List.Count, "Unit", gameObject, null, null );
			button.name = string.Format( "{0:000}", m_List.Count );
			m_List.Add( panel );
		}
		m_UnitList.GetActiveGrid().repositionNow = true;
	}
}
