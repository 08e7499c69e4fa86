// The prefabs the game loads by path (Resources.Load) whose code expects a component on them: made
// once under an inactive holder kept through every scene (as prefab assets wait outside a scene)
// and registered for their path, so a load gives them and Instantiate copies them.
using UnityEngine;

static partial class Scenes
{
	static GameObject s_PrefabHolder;
	const string UIQuestPath = "Prefab/UI/Quest/";	// QuestUIManager's UI folder
	const string StartQuestName = "StartQuest", ClearQuestName = "ClearQuest", GameOverName = "GameOver";
	const string AppearBossName = "AppearBoss", AppearDragonName = "AppearDragon", AppearBossRushName = "AppearBossRush";
	const string ComboEvalName = "ComboEval", EmergencyName = "Emergency", ClearEffectName = "ef_quest_clear";
	const string DamagePartyName = "DamageCounter_Party", DamageEnemyName = "DamageCounter_Enemy";
	const string TotalDamageName = "TotalDamage", DamageNumberName = "DamageNumber";
	const float CounterLife = 1f;	// seconds a damage counter stays on screen

	static void RegisterPrefabs()
	{
		s_PrefabHolder = new GameObject( "Prefabs" );
		s_PrefabHolder.SetActive( false );
		Object.DontDestroyOnLoad( s_PrefabHolder );

		// The main menu's tutorial arrow.
		Prefab<TutoArrowMenu>( "Prefab/UI/Tutorial/Menu/Tutorial_Arrow" );

		// The battle's tutorial: its message window (its OK button answers it), the arrow and the
		// tapping finger.
		TutorialDialog tuto = Prefab<TutorialDialog>( "Prefab/UI/Dialog_tutorial" );
		SceneKit.Button( SceneKit.Get<GameObject>( tuto, "m_Window" ), "Button_OK", tuto.gameObject, "ClickOK" );
		Prefab<TutoArrowBattle>( "Prefab/UI/Tutorial/Battle/Tutorial_Here_Arrow" );
		Prefab<TutoArrowBattle>( "Prefab/UI/Tutorial/Battle/Tutorial_Tap_Arrow" );

		// The quest start banner (the quest UI's start of either quest system): it shows the quest's
		// name over its animation, then goes.
		UIStageStart start = Prefab<UIStageStart>( UIQuestPath + StartQuestName );
		start.m_AnimRoot = SceneKit.Anim( start.gameObject, AnimLength, "quest_start" );
		start.m_AnimRoot.clip = start.m_AnimRoot.GetClip( "quest_start" );
		start.m_ContinueDisplayAfterAnimating = false;

		// The rest of the quest UI (QuestUIManager's set names them): the clear and game over
		// banners with their quest systems' animations, the boss and dragon entrances, the combo
		// rating, the emergency banner, the damage counters (their life on screen) and the number
		// they show, the total damage.
		SceneKit.Anim( Prefab<UIGameClear>( UIQuestPath + ClearQuestName ).m_AnimRoot.gameObject, AnimLength, "quest_clear", "quest_clear_dvg", "quest_clear_resttime" );
		SceneKit.Anim( Prefab<UIGameOver>( UIQuestPath + GameOverName ).m_AnimRoot.gameObject, AnimLength, "quest_gameover", "quest_gameover_dvg" );
		foreach( string boss in new[] { AppearBossName, AppearDragonName, AppearBossRushName } )
		{
			Default( SceneKit.Get<Animation>( Prefab<BossAppear>( UIQuestPath + boss ), "m_AnimRoot" ), "boss_appear" );
		}
		Default( Prefab<UIComboEval>( UIQuestPath + ComboEvalName ).m_AnimRoot, "combo_eval" );
		UIEmergency emergency = Prefab<UIEmergency>( UIQuestPath + EmergencyName );
		SceneKit.Anim( SceneKit.Get<Animation>( emergency, "m_UnderLabelAnim" ).gameObject, AnimLength, "emergency_label_open", "emergency_label_close" );
		foreach( string counter in new[] { DamagePartyName, DamageEnemyName } )
		{
			Prefab<UIDamageCounter>( UIQuestPath + counter ).TimeToLive = CounterLife;
		}
		UITotalDamageDsg total = Prefab<UITotalDamageDsg>( UIQuestPath + TotalDamageName );
		total.TimeToLive = CounterLife;
		SceneKit.Get<UISprite>( total, "m_NumberUnit" ).gameObject.AddComponent<UINumberAnimationBase>();
		Prefab<UINumberAnimationBase>( UIQuestPath + DamageNumberName ).gameObject.AddComponent<UIAlignedSprite>();
		Prefab<UIRoomMemberPanel>( UIQuestPath + "UIRoomMemberPanel" );

		// The counters the battle makes by path: heal, soul paid, experience.
		Prefab<UIHealCounter>( "Prefab/UI/HealCounter" );
		Prefab<UISoulSubCounter>( "Prefab/UI/SoulSubCounter" );
		Prefab<UIExpCounter>( "Prefab/UI/ExpCounter" );

		// The particle effects folder: every effect is a particle system that its Effect plays and
		// ends.
		Resources.RegisterFolder( "Prefab/ParticleEffects", name =>
		{
			ParticleSystem fx = SceneKit.Add<ParticleSystem>( s_PrefabHolder, name );
			fx.gameObject.AddComponent<Effect>();
			return fx.gameObject;
		} );
	}

	/// <summary>A blank clip of the name as the animation's default clip.</summary>
	static void Default( Animation anim, string clip )
	{
		SceneKit.Clip( anim, clip, AnimLength );
		anim.clip = anim.GetClip( clip );
	}

	/// <summary>A prefab holding a T (the engine's load defaults and blank widgets filled), registered for its path.</summary>
	static T Prefab<T>( string path ) where T : Component
	{
		T c = SceneKit.Part<T>( s_PrefabHolder, path.Substring( path.LastIndexOf( '/' ) + 1 ) );
		SceneKit.Fill( c );
		Resources.Register( path, c.gameObject );
		return c;
	}
}
