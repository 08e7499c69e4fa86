// The MAIN_MENU scene: MainMenu with its frame (player info, menu title, tab bar, under message,
// back and help buttons, header, party panel, story talks), the world and field maps, the cloud cover, and the menu screens
// it switches between (m_MenuCtrls), one per UIMenuCtrl screen in src.
using System;
using UnityEngine;

static partial class Scenes
{
	/// <summary>The menu screens the main menu holds (every UIMenuCtrl screen in src but the unit library's).</summary>
	static readonly Type[] MenuScreens =
	{
		typeof( MMLogin ), typeof( MMWorldMap ), typeof( MMFieldMap ), typeof( MMMultiIntro ), typeof( MMMultiFieldMap ),
		typeof( MMUnitView ), typeof( MMShopQuartz ), typeof( MMShopAP ), typeof( MMShopFriend ), typeof( MMShopAccessorySlot ),
		typeof( MMFriendSearch ), typeof( MMEtcMenu ), typeof( MMEtcUnitLibrary ), typeof( MMHelpMenu ), typeof( MMHelpOther ),
	};

	static void BuildMainMenu()
	{
		GameObject root = SceneKit.Root( "MAIN_MENU" );
		Camera cam = SceneKit.MainCamera( root );

		MainMenu menu = SceneKit.Add<MainMenu>( root, "MainMenu" );
		GameObject ui = menu.gameObject;
		menu.m_Cameras = new UICamera[] { cam.GetComponent<UICamera>() };

		// The help button: its collider and in/out animations.
		GameObject help = SceneKit.Child( ui, "HelpButton" );
		SceneKit.Anim( help, AnimLength, "HelpButton_in", "HelpButton_out" );
		menu.m_HelpButton = help;
		menu.m_HelpButtonCollider = help.AddComponent<BoxCollider>();

		// The header, whose labels and bars DisplayHeader finds by name, with its controller on it.
		GameObject header = SceneKit.Child( ui, "PanelHeader" );
		menu.m_PanelHeader = header.transform;
		foreach( string name in new[] { "Label_username", "Label_quartz", "Label_coin" } )
		{
			SceneKit.Add<UILabel>( header, name );
		}
		MMHeaderController headerCtrl = SceneKit.On<MMHeaderController>( header );
		headerCtrl.m_QuartzLabel = header.transform.Find( "Label_quartz" ).GetComponent<UILabel>();
		headerCtrl.m_APBar = SceneKit.Add<UISlider>( header, "bar_Stamina" );
		headerCtrl.m_ExpBar = SceneKit.Add<UISlider>( header, "bar_EXP" );
		SceneKit.Fill( headerCtrl );

		// The tab bar's buttons and the helper dialog's two parts.
		GameObject tabbar = SceneKit.Child( ui, "IconTabbar" );
		menu.m_IconTabbar = tabbar.transform;
		string[] tabs = { "Area", "Unit", "Shop", "Gacha", "Friend", "Etc" };
		menu.m_TabColliders = new Collider[tabs.Length];
		for( int i = 0; i < tabs.Length; i++ )
		{
			menu.m_TabColliders[i] = SceneKit.Add<BoxCollider>( tabbar, "Tab_" + tabs[i] );
		}
		menu.m_HelperDialog = SceneKit.Objects( ui, "HelperDialog", 2 );

		// The menu screens, each on its own object.
		GameObject screens = SceneKit.Child( ui, "Menus" );
		menu.m_MenuCtrls = new UIMenuCtrl[MenuScreens.Length];
		for( int i = 0; i < MenuScreens.Length; i++ )
		{
			UIMenuCtrl screen = (UIMenuCtrl)SceneKit.Add( screens, MenuScreens[i].Name, MenuScreens[i] );
			SceneKit.Fill( screen, "m_AnimationObj", "m_ScreenCloud" );
			menu.m_MenuCtrls[i] = screen;
		}

		// The party panel (its touches turned off while the frame handles a press) and the story
		// talks.
		SceneKit.Add<MMUnitPartyList>( ui, "UnitParty" );
		SceneKit.Add<UITalkManager>( root, "UITalkManager" );

		// Labels, sprites, panels, transforms, the maps and cloud (the map screens share its
		// cloud); the tutorial arrow and the first icons are made or found at run time.
		SceneKit.Fill( menu, "m_TutoArrowObj", "m_FirstFieldIconTrans", "m_FirstAreaIconTrans" );
		foreach( UIMenuCtrl screen in menu.m_MenuCtrls )
		{
			if( screen is MMWorldMap || screen is MMFieldMap || screen is MMMultiIntro )
			{
				SceneKit.Set( screen, "m_ScreenCloud", SceneKit.Get<UIScreenCloud>( menu, "m_ScreenCloud" ) );
			}
		}

		// Shown by MainMenu.Start; the screens by MainMenu's start-up (Init).
		foreach( UIMenuCtrl screen in menu.m_MenuCtrls )
		{
			screen.gameObject.SetActive( false );
		}
		SceneKit.Get<UIWorldMap>( menu, "m_WorldMap" ).gameObject.SetActive( false );
		SceneKit.Get<UIFieldMap>( menu, "m_FieldMap" ).gameObject.SetActive( false );
		SceneKit.Get<UIScreenCloud>( menu, "m_ScreenCloud" ).gameObject.SetActive( false );

		// The quartz shop's product row template, on the object its field holds.
		MMShopQuartz quartz = (MMShopQuartz)Array.Find( menu.m_MenuCtrls, c => c is MMShopQuartz );
		ProductRow( quartz.m_OriginalButton.gameObject, quartz.gameObject );

		root.SetActive( true );
	}
}
