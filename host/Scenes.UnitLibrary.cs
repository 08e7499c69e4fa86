// The "UnitLibrary" scene: UnitViewModeMenu (the unit library, also what is left once the service
// has ended) with its frame (title, under message, tab bar, background, help button) and its
// screen, the library's unit list (MMEtcUnitLibrary with the shared unit list as its sub screen).
using UnityEngine;

static partial class Scenes
{
	public const string UnitLibrary = "UnitLibrary";

	static void BuildUnitLibrary()
	{
		GameObject root = SceneKit.Root( UnitLibrary );
		SceneKit.MainCamera( root );

		UnitViewModeMenu menu = SceneKit.Add<UnitViewModeMenu>( root, "UnitViewModeMenu" );
		GameObject help = SceneKit.Child( menu.gameObject, "HelpButton" );
		SceneKit.Anim( help, AnimLength, "HelpButton_in", "HelpButton_out" );
		SceneKit.Set( menu, "m_HelpButton", help );

		MMEtcUnitLibrary library = SceneKit.Add<MMEtcUnitLibrary>( menu.gameObject, "UnitLibrary" );
		UIMenuCtrl list = SceneKit.Add<UIMenuCtrl>( library.gameObject, "UnitList" );
		library.m_UnitList = list.gameObject.AddComponent<MMUnitList>();
		library.m_SubMenuCtrl = list;
		SceneKit.Fill( library, "m_AnimationObj" );
		menu.m_MenuCtrls = new UIMenuCtrl[] { library };
		SceneKit.Fill( menu );

		root.SetActive( true );
	}
}
