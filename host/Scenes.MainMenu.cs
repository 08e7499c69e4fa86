// The MAIN_MENU scene: MainMenu with its frame (player info, menu title, tab bar, under message,
// back and help buttons, header, party panel, story talks), the world and field maps, the cloud cover
// the map screens share, the map event dialog, the event and multiplayer icons, and the menu screens
// it switches between (m_MenuCtrls): one per UIMenuCtrl screen in src, and plain button menus for
// the tab menus and the quest result, whose modes no screen in src owns.
using System;
using UnityEngine;

static partial class Scenes
{
	/// <summary>The menu screens the main menu holds (every UIMenuCtrl screen in src but the unit library's).</summary>
	static readonly Type[] MenuScreens =
	{
		typeof( MMLogin ), typeof( MMWorldMap ), typeof( MMFieldMap ), typeof( MMQuestList ), typeof( MMMultiIntro ), typeof( MMMultiFieldMap ),
		typeof( MMMultiQuestSelect ), typeof( MMMultiRoomSelect ),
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

		// The help button (its tap goes to ClickMenuTitle_Help): its collider and in/out animations;
		// the title bar's back button (its tap goes to ClickMenuTitle_Back).
		GameObject help = SceneKit.Button( ui, "HelpButton", ui, "ClickMenuTitle_Help" ).gameObject;
		SceneKit.Anim( help, AnimLength, "HelpButton_in", "HelpButton_out" );
		menu.m_HelpButton = help;
		menu.m_HelpButtonCollider = help.GetComponent<BoxCollider>();
		menu.m_BackButton = SceneKit.Button( ui, "BackButton", ui, "ClickMenuTitle_Back" ).gameObject;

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

		// The tab bar's buttons (each tab's tap goes to its ClickTabbar_) and the helper dialog's two parts.
		GameObject tabbar = SceneKit.Child( ui, "IconTabbar" );
		menu.m_IconTabbar = tabbar.transform;
		string[] tabs = { "Area", "Unit", "Shop", "Gacha", "Friend", "Etc" };
		menu.m_TabColliders = new Collider[tabs.Length];
		for( int i = 0; i < tabs.Length; i++ )
		{
			menu.m_TabColliders[i] = SceneKit.Button( tabbar, "Tab_" + tabs[i], ui, "ClickTabbar_" + tabs[i] ).GetComponent<Collider>();
		}
		menu.m_HelperDialog = SceneKit.Objects( ui, "HelperDialog", 2 );

		// The menu screens, each on its own object; the unit list shows its list (built by its own
		// Awake) as its sub screen.
		GameObject screens = SceneKit.Child( ui, "Menus" );
		menu.m_MenuCtrls = new UIMenuCtrl[MenuScreens.Length + PlainMenus.Length];
		for( int i = 0; i < MenuScreens.Length; i++ )
		{
			UIMenuCtrl screen = (UIMenuCtrl)SceneKit.Add( screens, MenuScreens[i].Name, MenuScreens[i] );
			if( screen is MMUnitView )
			{
				UIMenuCtrl list = SceneKit.Add<UIMenuCtrl>( screen.gameObject, "UnitList" );
				( (MMUnitView)screen ).m_UnitList = list.gameObject.AddComponent<MMUnitList>();
				screen.m_SubMenuCtrl = list;
			}
			if( screen is MMQuestList )
			{
				MMQuestList list = (MMQuestList)screen;
				list.m_OriginalButton = ListRow( screen, out list.m_Grid, true );
			}
			if( screen is MMMultiQuestSelect )
			{
				MMMultiQuestSelect list = (MMMultiQuestSelect)screen;
				list.m_OriginalButton = ListRow( screen, out list.m_Grid, true );
			}
			if( screen is MMMultiRoomSelect )
			{
				MMMultiRoomSelect list = (MMMultiRoomSelect)screen;
				list.m_OriginalRow = ListRow( screen, out list.m_Grid, false );
			}
			SceneKit.Fill( screen, "m_AnimationObj", "m_ScreenCloud" );
			menu.m_MenuCtrls[i] = screen;
		}
		for( int i = 0; i < PlainMenus.Length; i++ )
		{
			menu.m_MenuCtrls[MenuScreens.Length + i] = PlainMenu( screens, ui, PlainMenus[i] );
		}

		// The Etc menu's tree and help items and the help screens' topics: buttons whose names the
		// screens read.
		PushButtons( menu, typeof( MMEtcMenu ), "Button_tree", "Button_help" );
		PushButtons( menu, typeof( MMHelpMenu ), "01_rule", "02_unit", "03_quest", "04_union", "05_other" );
		PushButtons( menu, typeof( MMHelpOther ), "01_user_rank", "02_stamina", "03_friend", "04_friend_point",
			"05_friend_invite", "06_friend_post", "07_friend_serch", "08_delete", "09_dataTrans" );

		// The world map's world change button: a tap on its collider goes to OnWorldChange.
		MMWorldMap world = (MMWorldMap)Array.Find( menu.m_MenuCtrls, c => c is MMWorldMap );
		UIButtonMessage change = SceneKit.Get<Collider>( world, "m_WorldButtonCollision" ).gameObject.AddComponent<UIButtonMessage>();
		change.target = world.gameObject;
		change.functionName = "OnWorldChange";

		// The friend search's placed dialogs: the ID input (OK), shown as part of the screen, which
		// reads its OK without opening it, and the search result (OK and Cancel), whose window
		// holds the found player's panel.
		MMFriendSearch search = (MMFriendSearch)Array.Find( menu.m_MenuCtrls, c => c is MMFriendSearch );
		Dialog input = PlacedDialog( search.gameObject, "InputDialog", 1 );
		SceneKit.Get<GameObject>( input, "m_Window" ).SetActive( true );
		SceneKit.Set( search, "m_InputDialog", input );
		Dialog result = PlacedDialog( search.gameObject, "ResultDialog", 2 );
		SceneKit.Set( search, "m_ResultDialog", result );
		search.m_FriendPanel.transform.parent = SceneKit.Get<GameObject>( result, "m_Window" ).transform;
		// Its SNS buttons: a tap goes to OnClickFaceBook or OnClickTwitter.
		foreach( string sns in new[] { "FaceBook", "Twitter" } )
		{
			SceneKit.Button( SceneKit.Get<GameObject>( search, "m_" + sns + "Button" ), search.gameObject, "OnClick" + sns );
		}
		// Its review button: a tap goes to OnClickReview.
		SceneKit.Button( search.gameObject, "ReviewButton", search.gameObject, "OnClickReview" );

		// The party panel (its touches turned off while the frame handles a press), the story
		// talks, the map event dialog and the event and multiplayer icons over the maps.
		SceneKit.Add<MMUnitPartyList>( ui, "UnitParty" );
		SceneKit.Add<UITalkManager>( root, "UITalkManager" );
		MapEventDialog( ui );
		UIUtil.SpecialIcon eventIcon = SceneKit.Add<UIUtil.SpecialIcon>( ui, "EventIcon" );
		eventIcon.gameObject.AddComponent<BoxCollider>();
		SceneKit.Add<UISprite>( eventIcon.gameObject, "Icon" );
		// The multiplayer icon leads to the multiplayer field (the one MMMultiFieldMap opens).
		UIUtil.SpecialIcon multiIcon = SceneKit.Add<UIUtil.SpecialIcon>( ui, "MultiIcon" );
		multiIcon.m_Kind = UIUtil.eSpecialIcon.MULTI;
		multiIcon.m_FieldId = 100;
		multiIcon.gameObject.AddComponent<BoxCollider>();
		SceneKit.Add<UISprite>( multiIcon.gameObject, "Icon" );

		// Labels, sprites, panels, transforms, the maps and cloud (the map screens share its
		// cloud); the tutorial arrow and the first icons are made or found at run time.
		SceneKit.Fill( menu, "m_TutoArrowObj", "m_FirstFieldIconTrans", "m_FirstAreaIconTrans" );
		foreach( UIMenuCtrl screen in menu.m_MenuCtrls )
		{
			if( screen is MMWorldMap || screen is MMFieldMap || screen is MMMultiIntro )
			{
				SceneKit.Set( screen, "m_ScreenCloud", SceneKit.Get<UIScreenCloud>( menu, "m_ScreenCloud" ) );
			}
			// The multiplayer screens' invite panels: their button goes to OnButtonInvite.
			if( screen is MMMultiIntro || screen is MMMultiFieldMap )
			{
				GameObject invite = SceneKit.Get<UIMultiInvite>( screen, "m_Invite" ).gameObject;
				SceneKit.Button( invite, "InviteButton", invite, "OnButtonInvite" );
			}
			// The intro's host and guest buttons.
			if( screen is MMMultiIntro )
			{
				SceneKit.Button( screen.gameObject, "HostButton", screen.gameObject, "OnButtonHost" );
				SceneKit.Button( screen.gameObject, "GuestButton", screen.gameObject, "OnButtonGest" );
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

	/// <summary>
	/// The menus whose modes no screen of src owns: their mode, where back goes (their own mode
	/// for a tab's top menu, which has no back button) and their buttons, each calling MainMenu's
	/// handler of its name (the quest result's OK goes on to the login, as after a quest).
	/// </summary>
	static readonly object[][] PlainMenus =
	{
		new object[] { UIMainMenu.MENU_MODE.UNIT_MENU, UIMainMenu.MENU_MODE.UNIT_MENU, "UnitView" },
		new object[] { UIMainMenu.MENU_MODE.SHOP_MENU, UIMainMenu.MENU_MODE.SHOP_MENU, "ClickQuartz", "ClickStamina", "ClickFriendPlus", "ClickAccessorySlotPlus" },
		new object[] { UIMainMenu.MENU_MODE.GACHA_MENU, UIMainMenu.MENU_MODE.GACHA_MENU, "ClickNormalGacha", "ClickRareGacha" },
		new object[] { UIMainMenu.MENU_MODE.FRIEND_MENU, UIMainMenu.MENU_MODE.FRIEND_MENU, "ClickFriendSearch" },
		new object[] { UIMainMenu.MENU_MODE.QUEST_RESULT, UIMainMenu.MENU_MODE.SELECT_QUEST, "LoginMenu" },
	};

	static UIMenuCtrl PlainMenu( GameObject parent, GameObject mainMenu, object[] entry )
	{
		UIMenuCtrl screen = SceneKit.Add<UIMenuCtrl>( parent, entry[0].ToString() );
		screen.m_MyMode = (UIMainMenu.MENU_MODE)entry[0];
		screen.m_BackMode = (UIMainMenu.MENU_MODE)entry[1];
		for( int i = 2; i < entry.Length; i++ )
		{
			SceneKit.Button( screen.gameObject, (string)entry[i], mainMenu, (string)entry[i] );
		}
		return screen;
	}

	/// <summary>Buttons on a menu screen, each sending PushButton to it.</summary>
	static void PushButtons( MainMenu menu, Type type, params string[] names )
	{
		UIMenuCtrl screen = Array.Find( menu.m_MenuCtrls, c => c.GetType() == type );
		foreach( string name in names )
		{
			SceneKit.Button( screen.gameObject, name, screen.gameObject, "PushButton" );
		}
	}

	/// <summary>
	/// A list screen's grid and the row copied for each entry, with its label; a button's press is
	/// sent to the screen.
	/// </summary>
	static GameObject ListRow( UIMenuCtrl screen, out UIGrid grid, bool button )
	{
		grid = SceneKit.Add<UIGrid>( screen.gameObject, "Grid" );
		GameObject row = SceneKit.Child( grid.gameObject, "Row" );
		SceneKit.Add<UILabel>( row, "Label" );
		if( button )
		{
			SceneKit.Button( row, screen.gameObject, "PushButton" );
		}
		return row;
	}

	/// <summary>The map event dialog: its window, texts, OK and cancel buttons and its open and close animations.</summary>
	static void MapEventDialog( GameObject parent )
	{
		UIMapEventDialog dialog = SceneKit.Add<UIMapEventDialog>( parent, "MapEventDialog" );
		SceneKit.Set( dialog, "m_AnimationObject", SceneKit.Anim( dialog.gameObject, AnimLength, "dialog_open", "dialog_close" ) );
		SceneKit.Set( dialog, "m_OpenAnimation", "dialog_open" );
		SceneKit.Set( dialog, "m_CloseAnimation", "dialog_close" );
		GameObject window = SceneKit.Child( dialog.gameObject, "Root" );
		SceneKit.Set( dialog, "m_RootObject", window );
		foreach( string name in new[] { "OnButton_OK", "OnButton_Cancel" } )
		{
			UIButtonMessage button = SceneKit.Button( window, name, dialog.gameObject, name );
			SceneKit.Add<UILabel>( button.gameObject, "Label" );
			SceneKit.Set( dialog, name == "OnButton_OK" ? "m_ButtonOK" : "m_ButtonCancel", button.gameObject );
		}
		SceneKit.Fill( dialog );
	}
}
