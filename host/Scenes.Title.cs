// The TITLE scene: the tutorial for a new user (Installer) with its dialogs, the four starter
// characters to choose from, the party panels, the name input, the guide's talks and the title's
// illustrations (TitleIllustManager). The scene manager is there too; Installer has it load the
// resident objects.
using UnityEngine;

static partial class Scenes
{
	const int StarterCount = 4;	// GlobalDefines.MainUnitNumber, FIRST_UNIT_ANIM
	const int StarterPartySize = 3;	// ClientData.FirstPlayerUnit.ids
	const float IllustLoopLength = 3f;	// seconds of the title illustrations' loop

	static void BuildTitle()
	{
		// The scene manager; Installer has it load the resident objects when there are none yet.
		SceneManagerObject();
		GameObject root = SceneKit.Root( "TITLE" );
		SceneKit.MainCamera( root );

		// The tutorial's guide talks.
		SceneKit.Add<UITalkManager>( root, "UITalkManager" );

		Installer inst = SceneKit.Add<Installer>( root, "Installer" );
		GameObject ui = inst.gameObject;

		// The dialogs' buttons: OK, and Cancel on the party review.
		SceneKit.Set( inst, "m_FirstMsgDialog", PlacedDialog( ui, "FirstMsgDialog", 1 ) );
		SceneKit.Set( inst, "m_PartyDialog", PlacedDialog( ui, "PartyDialog", 2 ) );
		SceneKit.Set( inst, "m_NameInputMsg", PlacedDialog( ui, "NameInputMsg", 1 ) );

		// Character select: the root, its dialog, whose OK is the confirm button (on only once a
		// character is picked), and per character a button (collider, the message its tap sends the
		// Installer, entry/exit animations), its highlight, press scaling and transform.
		GameObject select = SceneKit.Child( ui, "SelectRoot" );
		SceneKit.Set( inst, "m_SelectRoot", select );
		Dialog selectDialog = PlacedDialog( select, "SelectDialog", 1 );
		SceneKit.Set( inst, "m_SelectDialog", selectDialog );
		GameObject button = SceneKit.Get<GameObject[]>( selectDialog, "m_Buttons" )[0];
		button.name = "SelectButton";
		SceneKit.Set( inst, "m_SelectButton", button.AddComponent<UIPanel>() );
		GameObject[] charas = new GameObject[StarterCount];
		TweenColor[] highlights = new TweenColor[StarterCount];
		UIButtonScale[] scales = new UIButtonScale[StarterCount];
		Transform[] transforms = new Transform[StarterCount];
		for( int i = 0; i < StarterCount; i++ )
		{
			GameObject chara = SceneKit.Child( select, "Chara" + i );
			SceneKit.Button( chara, ui, "TouchChara_" + i );
			SceneKit.Anim( chara, AnimLength, GlobalDefines.FIRST_UNIT_ANIM[i] + "in", GlobalDefines.FIRST_UNIT_ANIM[i] + "out" );
			charas[i] = chara;
			highlights[i] = SceneKit.Add<TweenColor>( chara, "Highlight" );
			scales[i] = chara.AddComponent<UIButtonScale>();
			transforms[i] = chara.transform;
		}
		SceneKit.Set( inst, "m_SelectChara", charas );
		SceneKit.Set( inst, "m_Characters", highlights );
		SceneKit.Set( inst, "m_CharacterBtnScale", scales );
		SceneKit.Set( inst, "m_DefaultCharaTrans", transforms );

		// The starter party, one panel per unit.
		UnitPanel[] panels = SceneKit.Many<UnitPanel>( ui, "UnitPanel", StarterPartySize );
		foreach( UnitPanel panel in panels )
		{
			SceneKit.Fill( panel, "longPressedCallbackObj", "touchCallbackObj" );
		}
		SceneKit.Set( inst, "m_UnitPanels", panels );

		// Name input.
		GameObject nameRoot = SceneKit.Child( ui, "NameInputRoot" );
		SceneKit.Set( inst, "m_NameInputRoot", nameRoot );
		SceneKit.Set( inst, "m_NameInputDialog", PlacedDialog( nameRoot, "NameInputDialog", 1 ) );

		// Backgrounds, logo, labels, the navigator characters shown with the dialogs.
		SceneKit.Fill( inst );

		// The title's illustrations: the loop's animation, and two illustrations, each in a holder
		// the manager moves in depth.
		TitleIllustManager illust = SceneKit.Add<TitleIllustManager>( root, "TitleIllust" );
		SceneKit.Set( illust, "m_ManageAnim", Looped( illust.gameObject, "title_loop", IllustLoopLength ) );
		SceneKit.Set( illust, "m_Anim1", Looped( SceneKit.Child( SceneKit.Child( illust.gameObject, "Illust1" ), "Anim" ), "title_illust1", AnimLength ) );
		SceneKit.Set( illust, "m_Anim2", Looped( SceneKit.Child( SceneKit.Child( illust.gameObject, "Illust2" ), "Anim" ), "title_illust2", AnimLength ) );

		// Shown only when the flow comes to them.
		select.SetActive( false );
		nameRoot.SetActive( false );
		SceneKit.Get<Dialog>( inst, "m_NameInputMsg" ).gameObject.SetActive( false );

		root.SetActive( true );
	}

	/// <summary>An Animation whose one clip is the one it plays by default.</summary>
	static Animation Looped( GameObject go, string clip, float length )
	{
		Animation anim = SceneKit.Anim( go, length, clip );
		anim.clip = anim.GetClip( clip );
		return anim;
	}
}
