using UnityEngine;

/// <summary>
/// The "etc" top menu: presents, the unit library, news, options, support, help, data transfer,
/// name change, the Yorishiro tree and the way back to the title. A pressed button goes to the
/// screen whose keyword its name holds; "tree" fades out and loads the tree scene, come to from the
/// main menu; "title" asks whether to return to the title and, on yes, fades out and loads it.
/// IsReturnTitle is true from that question until the title scene replaces the menu.
/// </summary>
public class MMEtcMenu : UIMenuCtrl
{
	private const int MODE_OPEN_WAIT	= 1;
	private const int MODE_OPENING		= 2;
	private const int MODE_CHECK		= 100;
	private const int MODE_TITLE_ASK	= 200;
	private const int MODE_TITLE_FADE	= 201;
	private const int MODE_TITLE_LOAD	= 202;
	private const int MODE_TREE_FADE	= 300;

	// Button name keywords and the screens they lead to; the first keyword found wins.
	private static readonly string[] BUTTON_KEYS =
	{
		"present", "library", "info", "option", "support", "help", "data", "name",
	};
	private static readonly UIMainMenu.MENU_MODE[] BUTTON_MODES =
	{
		UIMainMenu.MENU_MODE.ETC_PRESENT,
		UIMainMenu.MENU_MODE.ETC_UNIT_LIBRARY,
		UIMainMenu.MENU_MODE.ETC_UPDATE_INFO,
		UIMainMenu.MENU_MODE.ETC_OPTION,
		UIMainMenu.MENU_MODE.ETC_SUPPORT,
		UIMainMenu.MENU_MODE.ETC_HELP_MENU,
		UIMainMenu.MENU_MODE.ETC_DATA_TRANCE_MENU,
		UIMainMenu.MENU_MODE.ETC_CHANGE_NAME,
	};

	private Dialog m_Dialog = null;
	private bool m_ReturnTitle = false;

	public override void Reset()
	{
		base.Reset();

		m_MyMode = UIMainMenu.MENU_MODE.ETC_MENU;
		m_BackMode = UIMainMenu.MENU_MODE.ETC_MENU;
		m_TitleKey = "MT_ETC_MENU";
		m_UnderMessageKey = "MS_ETC_MENU";
		m_HelpKey = "MH_ETC_MENU";

		m_Dialog = null;
		m_ReturnTitle = false;
	}

	/// <summary>True while the menu is on its way back to the title.</summary>
	public bool IsReturnTitle()
	{
		return m_ReturnTitle;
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
			m_Mode = MODE_OPEN_WAIT;
			break;

		case MODE_OPEN_WAIT:
			if( m_CloseMenuCount == 0 )
			{
				Open();
				m_Mode = MODE_OPENING;
			}
			break;

		case MODE_OPENING:
			if( !openRequest )
			{
				menuActive = true;
				m_Mode = MODE_CHECK;
			}
			break;

		case MODE_CHECK:
			if( isClick )
			{
				string hit = ( null != lastHitObjName ) ? lastHitObjName.ToLower() : string.Empty;
				if( hit.Contains( "title" ) )
				{
					m_ReturnTitle = true;
					m_Dialog = Dialog.Open2B( "DLG_RETURN_TITLE", "BTN_HAI", "BTN_IIE" );
					m_Mode = MODE_TITLE_ASK;
				}
				else if( hit.Contains( "tree" ) )
				{
					SceneYorishiroTree.SetLoginType( SceneYorishiroTree.eLoginType.MAIN_MENU );
					Singleton<ResidentManager>.Instance.FadeOut( 0.5f, Dialog.eLoadingType.NORMAL );
					m_Mode = MODE_TREE_FADE;
				}
				else
				{
					for( int i = 0; i < BUTTON_KEYS.Length; i++ )
					{
						if( hit.Contains( BUTTON_KEYS[i] ) )
						{
							MainMenu.Instance.ChangeMenu( BUTTON_MODES[i], false );
							break;
						}
					}
				}
				ResetButton();
			}
			else if( closeRequest )
			{
				Close( true );
			}
			break;

		case MODE_TITLE_ASK:
			if( m_Dialog.dmode == Dialog.Mode.Deactive )
			{
				if( m_Dialog.button == DlgButton.Ok )
				{
					Singleton<ResidentManager>.Instance.FadeOut( 0.5f, Dialog.eLoadingType.NORMAL );
					m_Mode = MODE_TITLE_FADE;
				}
				else
				{
					m_ReturnTitle = false;
					m_Mode = MODE_CHECK;
				}
				m_Dialog = null;
			}
			break;

		case MODE_TITLE_FADE:
			if( Singleton<ResidentManager>.Instance.isEffectEnd )
			{
				ApplicationRTD.SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.TITLE );
				m_Mode = MODE_TITLE_LOAD;
			}
			break;

		case MODE_TREE_FADE:
			if( Singleton<ResidentManager>.Instance.isEffectEnd )
			{
				// The tree scene fades itself in.
				ApplicationRTD.SceneManager.ChangeScene( GlobalDefines.SCENE_INDEX.YorishiroTree, false );
				m_Mode = MODE_TITLE_LOAD;
			}
			break;

		case MODE_TITLE_LOAD:
			// Stays until the next scene replaces this one.
			break;
		}
	}
}
