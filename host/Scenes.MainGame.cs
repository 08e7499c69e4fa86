// The MAIN_GAME scene (a quest's battle): the quest's managers with the parts their scene gives
// them: the game manager's screen mask, the battle manager's enemy life bar and turn counter
// templates, the select panels (their template, collider, panel, and the dotted lines between
// them), the level map and its looks, the enemy manager, the quest UI (a set of anchors per quest
// system), the damage counters, the cut-ins, the panel effects, the continue dialog's shop and the
// battle menu, and the other managers of the quest (map cells, road models, treasures, skills,
// status, comments, tutorial), and the multiplayer quest's (its manager, events, rest time, stamp
// chat, members' plates, medal strip). Templates (the scene's prefabs) wait under an inactive object, as prefabs wait
// outside a scene. The battle is entered with a quest ordered (WayIn does that for --scene).
using System.Reflection;
using UnityEngine;

static partial class Scenes
{
	const int QuestSystems = 2;			// GlobalDefines.E_QUEST_SYSTEM_TYPE
	const int PanelEffectRing = 8;		// ParticleManager plays slots 0-7 in turn
	const int AttributeStepRing = 3;	// and 0-2 for the attribute step
	const int TurnDigits = 2;			// UITurnCounter shows up to two digits

	const int LastQuestMembers = 4;		// the last quest's farewell deletes four icons
	const int MedalSlots = 10;			// UIContribution's MEDAL_MAX
	const int LimitSkillLevels = 3;		// LimitSkillManager.SkillIndex
	const float IconRowY = -0.25f;		// the party's icons, above the panels (whose top row reaches -0.38)

	/// <summary>An Animation on the object whose default clip is the named blank clip.</summary>
	static void DefaultClip( GameObject go, string name )
	{
		Animation anim = SceneKit.Anim( go, AnimLength, name );
		anim.clip = anim[name].clip;
	}

	/// <summary>n scene parts of T, each with its fields filled.</summary>
	static T[] Filled<T>( GameObject parent, string name, int n ) where T : Component
	{
		T[] list = new T[n];
		for( int i = 0; i < n; i++ )
		{
			list[i] = SceneKit.Part<T>( parent, name + i );
			SceneKit.Fill( list[i] );
		}
		return list;
	}

	static void BuildMainGame()
	{
		GameObject root = SceneKit.Root( "MAIN_GAME" );
		SceneKit.MainCamera( root );
		// The touches: the cursor casts the ray of the panels' camera, which stands off their plane
		// where a height of 2 fills its view (CameraAlignScreen), and sends the touched panel its
		// messages.
		Camera panelCam = SceneKit.Add<Camera>( root, "PanelCamera" );
		panelCam.gameObject.AddComponent<CameraAlignScreen>();
		SceneKit.Add<CursorManager>( root, "CursorManager" ).ViewCamera = panelCam;
		GameObject prefabs = SceneKit.Child( root, "Prefabs" );

		GameManager game = SceneKit.Add<GameManager>( root, "GameManager" );
		SceneKit.Fill( game );

		// The map: its looks (LevelResources reads the map table in its Start, before the panels are
		// made); LevelPanelManager makes its origin, panels and road models itself when the scene
		// gives none.
		SceneKit.Add<LevelResources>( root, "LevelResources" );
		SceneKit.Add<LevelPanelManager>( root, "LevelPanelManager" );

		// The panels to choose from: a template panel (collider, panel sprite, class sprite), the
		// manager's own collider and UI panel, the dotted lines' templates and the chain line. The
		// panels sit at the screen's bottom; a panel's collider is deeper than the manager's, so a
		// touch on a panel hits the panel before the manager's collider behind it.
		SelectPanelManager select = SceneKit.Add<SelectPanelManager>( root, "SelectPanelManager" );
		select.transform.localPosition = new Vector3( 0f, -1f, 0f );
		select.gameObject.AddComponent<BoxCollider>();
		select.gameObject.AddComponent<UIPanel>();
		SelectPanel panel = SceneKit.Add<SelectPanel>( prefabs, "SelectPanel" );
		panel.gameObject.AddComponent<BoxCollider>().size = new Vector3( 1f, 1f, 2f );
		SceneKit.Fill( panel, "LeftPanel", "RightPanel", "UpPanel", "DownPanel" );
		select.PanelObject = panel.gameObject;
		BattlePanelManager lines = SceneKit.Add<BattlePanelManager>( select.gameObject, "BattlePanelManager" );
		lines.gameObject.AddComponent<UIPanel>();
		lines.DottedLineHorizontal = SceneKit.Add<UISprite>( prefabs, "DottedLineHorizontal" ).gameObject;
		lines.DottedLineVertical = SceneKit.Add<UISprite>( prefabs, "DottedLineVertical" ).gameObject;
		lines.DottedLineDiagonal = SceneKit.Add<UISprite>( prefabs, "DottedLineDiagonal" ).gameObject;
		SceneKit.Set( select, "battlePanelManger", lines );
		SelectPanelLineRenderer chain = SceneKit.Add<SelectPanelLineRenderer>( select.gameObject, "ConnectLine" );
		chain.SegmentObject = SceneKit.Add<UISprite>( prefabs, "LineSegment" ).gameObject;
		SceneKit.Set( select, "connectLineRenderer", chain );
		SceneKit.Set( select, "m_PanelDifferCounterIcon", SceneKit.Child( select.gameObject, "PanelDifferCounterIcon" ) );

		// The battle: life bar and turn counter templates, chain, combo, counters, screen mask.
		BattleManager battle = SceneKit.Add<BattleManager>( root, "BattleManager" );
		UILifeEnemy life = SceneKit.Part<UILifeEnemy>( battle.gameObject, "MonsterLife" );
		SceneKit.Fill( life );
		battle.MonsterLife = new UILifeEnemy[] { life };
		UITurnCounter turn = SceneKit.Add<UITurnCounter>( battle.gameObject, "TurnCounter" );
		turn.NumberSprites = SceneKit.Many<UIAlignedSprite>( turn.gameObject, "Number", TurnDigits );
		battle.TurnCounter = turn.gameObject.AddComponent<TurnCounter>();
		SceneKit.Fill( battle );

		SceneKit.Add<EnemyManager>( root, "EnemyManager" );

		UIManager counters = SceneKit.Add<UIManager>( root, "UIManager" );
		counters.UICamera = SceneKit.Add<Camera>( counters.gameObject, "UICamera" );
		SceneKit.Fill( counters );

		// The quest UI: one set per quest system (RTD, DvG), each with its anchors and the names of
		// its prefabs (Scenes.Prefabs.cs).
		QuestUIManager questUI = SceneKit.Add<QuestUIManager>( root, "QuestUIManager" );
		QuestUIManager.UISet[] sets = new QuestUIManager.UISet[QuestSystems];
		for( int i = 0; i < sets.Length; i++ )
		{
			sets[i] = new QuestUIManager.UISet();
			SceneKit.Defaults( sets[i] );
			sets[i].m_StartQuest = StartQuestName;
			sets[i].m_ClearQuest = ClearQuestName;
			sets[i].m_GameOver = GameOverName;
			sets[i].m_AppearBoss = AppearBossName;
			sets[i].m_AppearDragon = AppearDragonName;
			sets[i].m_AppearBossRush = AppearBossRushName;
			sets[i].m_ComboEval = ComboEvalName;
			sets[i].m_ClearEffect = ClearEffectName;
			SceneKit.Set( sets[i], "m_Emergency", EmergencyName );
			SceneKit.Set( sets[i], "m_DamageCounter_Party", DamagePartyName );
			SceneKit.Set( sets[i], "m_DamageCounter_Enemy", DamageEnemyName );
			SceneKit.Set( sets[i], "m_TotalDamage", TotalDamageName );
			SceneKit.Set( sets[i], "m_DamageNumber", DamageNumberName );
			foreach( string anchor in new[] { "m_AncRoot", "m_AncStartQuest", "m_AncClearQuest", "m_AncGameOver", "m_AncAppearBoss", "m_AncAppearDragon", "m_AncComboEval" } )
			{
				SceneKit.Set( sets[i], anchor, SceneKit.Child( questUI.gameObject, ( (GlobalDefines.E_QUEST_SYSTEM_TYPE)i ) + anchor.Substring( 5 ) ).transform );
			}
		}
		SceneKit.Set( questUI, "m_UISet", sets );
		SceneKit.Fill( questUI );

		// Cut-ins: the leader's, one per other party member, one upright per member, the event ones.
		CutInDirector cutin = SceneKit.Add<CutInDirector>( root, "CutInDirector" );
		cutin.m_CutIn_Other = Filled<CutInAnimation>( cutin.gameObject, "CutIn_Other", GlobalDefines.PartyMemberMax );
		cutin.m_CutIn_Vertical = Filled<CutInAnimation_Vertical>( cutin.gameObject, "CutIn_Vertical", GlobalDefines.PartyMemberMax );
		SceneKit.Set( cutin, "m_EventCutIn", Filled<EventCutIn>( cutin.gameObject, "EventCutIn", SceneKit.Get<EventCutIn[]>( cutin, "m_EventCutIn" ).Length ) );
		SceneKit.Fill( cutin );

		// Panel effects, each played in turn from its ring.
		ParticleManager particles = SceneKit.Add<ParticleManager>( root, "ParticleManager" );
		particles.m_EffectPut = SceneKit.Many<ParticleSystem>( particles.gameObject, "EffectPut", PanelEffectRing );
		particles.m_EffectDiv1 = SceneKit.Many<ParticleSystem>( particles.gameObject, "EffectDiv1_", PanelEffectRing );
		particles.m_EffectDiv2 = SceneKit.Many<ParticleSystem>( particles.gameObject, "EffectDiv2_", PanelEffectRing );
		particles.m_EffectDiv3 = SceneKit.Many<ParticleSystem>( particles.gameObject, "EffectDiv3_", PanelEffectRing );
		particles.m_EffectAttributeStep = SceneKit.Many<ParticleSystem>( particles.gameObject, "EffectAttributeStep", AttributeStepRing );
		particles.m_EffectTrack = SceneKit.Add<ParticleSystem>( particles.gameObject, "EffectTrack" );
		SceneKit.Anim( SceneKit.Child( particles.m_EffectTrack.gameObject, "Marker" ), AnimLength, "track" );
		SceneKit.Fill( particles );

		GameStatus status = SceneKit.Add<GameStatus>( root, "GameStatus" );
		// The continue screen's shop (hidden until Buy): the battle shop with its product row
		// template (normal and sale looks; its button sends PushButton to the shop), its back button
		// (PushBackButton), its title's animation and its scroll bar's parts.
		GameObject shop = SceneKit.Child( status.gameObject, "BattleShop" );
		shop.SetActive( false );
		shop.AddComponent<BoxCollider>();
		BattleShopMenu shopMenu = SceneKit.On<BattleShopMenu>( shop );
		shopMenu.m_OriginalButton = ProductRow( SceneKit.Child( shop, "ShopItem" ), shop ).transform;
		SceneKit.Button( shop, "BackButton", shop, "PushBackButton" );
		SceneKit.Fill( shopMenu );
		if( shopMenu.menuTitle.GetComponent<Animation>() == null )
		{
			shopMenu.menuTitle.AddComponent<Animation>();
		}
		UIScrollBar bar = SceneKit.Get<UIScrollBar>( shopMenu, "m_ScrollBar" );
		bar.background = SceneKit.Add<UISprite>( bar.gameObject, "Background" );
		bar.foreground = SceneKit.Add<UISprite>( bar.gameObject, "Foreground" );
		SceneKit.Set( status, "m_ShopObject", shop );

		// The battle menu's windows, hidden until opened: the menu and the quest information (its
		// distance, name, and each challenge's text, icon and clear mark).
		BattleMenuManager menu = SceneKit.Add<BattleMenuManager>( root, "BattleMenuManager" );
		UIQuestInformation info = SceneKit.Add<UIQuestInformation>( menu.gameObject, "QuestInformation" );
		info.DistanceNum = SceneKit.Add<UILabel>( info.gameObject, "DistanceNum" );
		info.QuestName = SceneKit.Add<UILabel>( info.gameObject, "QuestName" );
		info.ChallengeText = SceneKit.Many<UILabel>( info.gameObject, "ChallengeText", BattleManager.BattleChallengeData.CHALLENGE_MAX );
		info.ChallengeSprite = SceneKit.Many<UISprite>( info.gameObject, "ChallengeSprite", BattleManager.BattleChallengeData.CHALLENGE_MAX );
		info.ChallengeClear = new GameObject[BattleManager.BattleChallengeData.CHALLENGE_MAX];
		for( int i = 0; i < info.ChallengeClear.Length; i++ )
		{
			info.ChallengeClear[i] = SceneKit.Child( info.gameObject, "ChallengeClear" + i );
		}
		GameObject menuWindow = SceneKit.Child( menu.gameObject, "Menu" );
		SceneKit.Set( menu, "m_Windows", new[] { menuWindow, info.gameObject } );
		// The quest screen's menu button at its top right, the menu's quest information button, each
		// window's close button.
		Button( root, "MenuButton", menu.gameObject, "OnButtonMenu", new Vector3( 0.45f, 0.9f, 0f ) );
		Button( menuWindow, "InformationButton", menu.gameObject, "OnButtonInformation", new Vector3( 0f, 0.2f, 0f ) );
		foreach( GameObject window in SceneKit.Get<GameObject[]>( menu, "m_Windows" ) )
		{
			Button( window, "CloseButton", menu.gameObject, "CloseDialog_ForMulti", new Vector3( 0f, -0.2f, 0f ) );
			window.SetActive( false );
		}

		// The rest of the quest's managers the scene holds: the map's cells, road models, treasures,
		// field objects and gimmicks; the skills; the player's status display with the party's life bar
		// and soul total; the enemies' comments; the multiplayer quest; the tutorial.
		foreach( System.Type manager in new[]
		{
			typeof( LevelCellManager ), typeof( WayModelManager ), typeof( TreasureManager ), typeof( FieldObjectManager ),
			typeof( MapGimmickManager ), typeof( PanelSkillManager ), typeof( ActiveSkillManager ), typeof( LimitSkillManager ),
			typeof( UIStatusManager ), typeof( UILifePlayer ), typeof( UISoul ), typeof( CommentManager ), typeof( MultiplayQuestManager ), typeof( TutorialManager ),
		} )
		{
			SceneKit.Fill( SceneKit.Add( root, manager.Name, manager ) );
		}

		// The multiplayer quest's parts (in single play they turn themselves off): the event manager;
		// the rest time after a clear, its cut-in and skip button (SkipRestTime) hidden until shown;
		// the stamp chat, its chat button (OnButtonChat) and its stamps in its window, copies of one
		// base stamp that sends itself when tapped; the members' plates; the medal strip (its medals,
		// and the cut-in's rows of 5 and 10 medals), which waits turned off until the quest start's
		// Init turns it on in multiplay.
		SceneKit.Add<MultiEventManager>( root, "MultiEventManager" );
		MultiRestTimeManager rest = SceneKit.Add<MultiRestTimeManager>( root, "MultiRestTimeManager" );
		SceneKit.Fill( rest );
		SceneKit.Get<UIMultiSystemCutIn>( rest, "m_SystemCutInObj" ).gameObject.SetActive( false );
		GameObject skip = SceneKit.Get<GameObject>( rest, "m_SkipBtnObj" );
		SceneKit.Button( skip, rest.gameObject, "SkipRestTime" );
		skip.SetActive( false );
		QuestChatManager chat = SceneKit.Add<QuestChatManager>( root, "QuestChatManager" );
		SceneKit.Fill( chat );
		SceneKit.Button( chat.chatUI.gameObject, "ChatButton", chat.chatUI.gameObject, "OnButtonChat" );
		GameObject stamp = SceneKit.Get<UIChatStamp>( chat.chatUI, "m_StampBase" ).gameObject;
		SceneKit.Button( stamp, null, "SendStamp" );
		Transform chatWindow = SceneKit.Get<GameObject>( chat.chatUI, "m_Window" ).transform;
		SceneKit.Get<UIGrid>( chat.chatUI, "m_StampGrid" ).transform.parent = chatWindow;
		stamp.transform.parent = chatWindow;
		SceneKit.Fill( SceneKit.Add<UIMultiplayRoomMemberStatus>( root, "UIMultiplayRoomMemberStatus" ) );
		UIContribution contribution = SceneKit.Add<UIContribution>( root, "UIContribution" );
		contribution.enabled = false;
		SceneKit.Fill( contribution );
		System.Array medals = System.Array.CreateInstance( typeof( UIContribution ).GetNestedType( "Medal", BindingFlags.NonPublic ), MedalSlots );
		for( int i = 0; i < MedalSlots; i++ )
		{
			object medal = System.Activator.CreateInstance( medals.GetType().GetElementType(), true );
			UISprite sprite = SceneKit.Add<UISprite>( contribution.gameObject, "Medal" + i );
			SceneKit.Set( medal, "m_MedalSprite", sprite );
			SceneKit.Set( medal, "m_GetEffect", sprite.gameObject.AddComponent<ParticleSystem>() );
			SceneKit.Set( medal, "m_GetAnim", SceneKit.Anim( sprite.gameObject, AnimLength, "mlt_coinGet" ) );
			medals.SetValue( medal, i );
		}
		SceneKit.Set( contribution, "m_Medals", medals );
		object medalCutIn = SceneKit.Get<object>( contribution, "m_MedalCutin" );
		SceneKit.Set( medalCutIn, "m_CutinMedals_5", SceneKit.Many<UISprite>( contribution.gameObject, "CutinMedal5_", MedalSlots / 2 ) );
		SceneKit.Set( medalCutIn, "m_CutinMedals_10", SceneKit.Many<UISprite>( contribution.gameObject, "CutinMedal10_", MedalSlots ) );

		// The party's icons, one per member: a tap on an icon's button opens its unit's skill dialog
		// (the active skill's, or the limit skill's with its animations and a colour per level). They
		// stand in a row across the screen just above the panels, each collider an icon's size.
		UIIconManager icons = SceneKit.Add<UIIconManager>( root, "UIIconManager" );
		icons.charaIcon = new UICharacterIcon[GlobalDefines.PartyMemberMax];
		float iconSize = 2f * Screen.width / Screen.height / icons.charaIcon.Length;
		for( int i = 0; i < icons.charaIcon.Length; i++ )
		{
			icons.charaIcon[i] = SceneKit.Add<UICharacterIcon>( icons.gameObject, "CharaIcon" + i );
			icons.charaIcon[i].transform.localPosition = new Vector3( ( i - ( icons.charaIcon.Length - 1 ) * 0.5f ) * iconSize, IconRowY, 0f );
			BoxCollider button = icons.charaIcon[i].gameObject.AddComponent<BoxCollider>();
			button.size = new Vector3( iconSize, iconSize, 0f );
			icons.charaIcon[i].m_ButtonCollider = button;
			SceneKit.Fill( icons.charaIcon[i] );
		}
		// The last quest's farewell (which turns itself off in any other quest): the first four
		// icons, deleted in turn (their holder's animations), a cut-in per icon under a holder whose
		// animations play each one out, the cut-in's face and words, and the model's deletion.
		LastQuestManager_V990 last = SceneKit.Add<LastQuestManager_V990>( root, "LastQuestManager_V990" );
		UICharacterIcon[] deleted = new UICharacterIcon[LastQuestMembers];
		System.Array.Copy( icons.charaIcon, deleted, LastQuestMembers );
		SceneKit.Set( last, "m_DeleteIconObj", deleted );
		GameObject cutIns = SceneKit.Child( last.gameObject, "LastCutIn" );
		GameObject[] cutIn = new GameObject[LastQuestMembers];
		for( int i = 0; i < LastQuestMembers; i++ )
		{
			SceneKit.Anim( cutIns, AnimLength, "LastCutin_out_0" + ( i + 1 ) );
			SceneKit.Anim( icons.gameObject, AnimLength, "icon_delete_" + ( i + 1 ) );
			cutIn[i] = SceneKit.Child( cutIns, "CutIn" + i );
			DefaultClip( cutIn[i], "LastCutin_in" );
		}
		SceneKit.Set( last, "m_CutInObj", cutIn );
		GameObject face = SceneKit.Child( cutIns, "Face" );
		DefaultClip( face, "LastCutin_face" );
		SceneKit.Set( last, "m_CutInSprite", SceneKit.Add<UISprite>( face, "CutInSprite" ) );
		UILabel words = SceneKit.Add<UILabel>( cutIns, "CutInText" );
		DefaultClip( words.gameObject, "LastCutin_text" );
		SceneKit.Set( last, "m_CutInText", words );
		GameObject deletion = SceneKit.Child( last.gameObject, "CharaModelDeleteController" );
		DefaultClip( deletion, "chara_delete" );
		SceneKit.Set( last, "m_CharaModelDeleteController", deletion );
		SceneKit.Fill( last );

		UILimitSkillDialog limitDialog = root.GetComponentInChildren<LimitSkillManager>( true ).Dialog;
		SceneKit.Anim( limitDialog.gameObject, AnimLength, "skill_open", "skill" );
		limitDialog.m_HeaderBgColor = new Color[] { Color.white, Color.white, Color.white };
		limitDialog.m_HeaderDotColor = limitDialog.m_HeaderBgColor;
		// The skill dialogs' buttons: the active skill's use and close; the limit skill's level page
		// buttons, its use on each level's frame (its lit and its grey look; only the chosen level's
		// frame shows), each level's gauge (its bar and the top shown while it is not full) and close.
		UISkillDialog skillDialog = root.GetComponentInChildren<ActiveSkillManager>( true ).Dialog;
		Button( skillDialog.gameObject, "SkillUseButton", skillDialog.gameObject, "ExecSkill", Vector3.zero );
		Button( skillDialog.gameObject, "SkillCloseButton", skillDialog.gameObject, "Close", new Vector3( 0f, -0.1f, 0f ) );
		skillDialog.gameObject.SetActive( false );
		limitDialog.m_DataSet = new UILimitSkillDialog.DataSet[LimitSkillLevels];
		for( int i = 0; i < LimitSkillLevels; i++ )
		{
			UILimitSkillDialog.DataSet level = limitDialog.m_DataSet[i] = new UILimitSkillDialog.DataSet();
			level.m_Frame = SceneKit.Child( limitDialog.gameObject, "Frame" + i );
			level.m_ButtonColored = Button( level.m_Frame, "ButtonColored" + i, limitDialog.gameObject, "ExecSkill", Vector3.zero ).gameObject;
			level.m_ButtonGray = Button( level.m_Frame, "ButtonGray" + i, limitDialog.gameObject, "ExecSkill", Vector3.zero ).gameObject;
			level.m_GaugeTop = SceneKit.Child( limitDialog.gameObject, "GaugeTop" + i );
			level.m_GaugeBar = SceneKit.Child( limitDialog.gameObject, "GaugeBar" + i ).AddComponent<UISlicedSprite>();
			Button( limitDialog.gameObject, "LimitSkillPage" + ( i + 1 ), limitDialog.gameObject, "ChangePage" + ( i + 1 ), new Vector3( ( i - 1 ) * 0.25f, 0.1f, 0f ) );
		}
		Button( limitDialog.gameObject, "LimitSkillCloseButton", limitDialog.gameObject, "ExitDialog", new Vector3( 0f, -0.1f, 0f ) );
		limitDialog.gameObject.SetActive( false );

		prefabs.SetActive( false );
		shop.SetActive( false );
		root.SetActive( true );
	}

	/// <summary>A button a tenth of the view high at the point, sending the function to the target.</summary>
	static UIButtonMessage Button( GameObject parent, string name, GameObject target, string function, Vector3 at )
	{
		UIButtonMessage button = SceneKit.Button( parent, name, target, function );
		button.transform.localPosition = at;
		button.GetComponent<BoxCollider>().size = new Vector3( 0.2f, 0.1f, 0f );
		return button;
	}
}
