// The prefabs the game loads by path (Resources.Load) whose code expects a component on them: made
// once under an inactive holder kept through every scene (as prefab assets wait outside a scene)
// and registered for their path, so a load gives them and Instantiate copies them.
using UnityEngine;

static partial class Scenes
{
	static GameObject s_PrefabHolder;
	const string UIQuestPath = "Prefab/UI/Quest/";	// QuestUIManager's UI folder
	const string StartQuestName = "StartQuest";

	static void RegisterPrefabs()
	{
		s_PrefabHolder = new GameObject( "Prefabs" );
		s_PrefabHolder.SetActive( false );
		Object.DontDestroyOnLoad( s_PrefabHolder );

		// The main menu's tutorial arrow.
		Prefab<TutoArrowMenu>( "Prefab/UI/Tutorial/Menu/Tutorial_Arrow" );

		// The battle's tutorial: its message window, the arrow and the tapping finger.
		Prefab<TutorialDialog>( "Prefab/UI/Dialog_tutorial" );
		Prefab<TutoArrowBattle>( "Prefab/UI/Tutorial/Battle/Tutorial_Here_Arrow" );
		Prefab<TutoArrowBattle>( "Prefab/UI/Tutorial/Battle/Tutorial_Tap_Arrow" );

		// The quest start banner (the quest UI's start of either quest system): it shows the quest's
		// name over its animation, then goes.
		UIStageStart start = Prefab<UIStageStart>( UIQuestPath + StartQuestName );
		start.m_AnimRoot = SceneKit.Anim( start.gameObject, AnimLength, "quest_start" );
		start.m_AnimRoot.clip = start.m_AnimRoot.GetClip( "quest_start" );
		start.m_ContinueDisplayAfterAnimating = false;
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
