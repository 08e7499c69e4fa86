// The prefabs the game loads by path (Resources.Load) whose code expects a component on them: made
// once under an inactive holder kept through every scene (as prefab assets wait outside a scene)
// and registered for their path, so a load gives them and Instantiate copies them.
using UnityEngine;

static partial class Scenes
{
	static GameObject s_PrefabHolder;

	static void RegisterPrefabs()
	{
		s_PrefabHolder = new GameObject( "Prefabs" );
		s_PrefabHolder.SetActive( false );
		Object.DontDestroyOnLoad( s_PrefabHolder );

		// The main menu's tutorial arrow.
		Prefab<TutoArrowMenu>( "Prefab/UI/Tutorial/Menu/Tutorial_Arrow" );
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
