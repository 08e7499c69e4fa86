// The scenes, as the start builds them: each scene's root objects and the components that a scene
// file would hold, with the serialized fields their code uses filled by blank placeholder objects.
// Scenes themselves are not written. Each builder makes its objects under an inactive root, fills
// them, then activates the root, so Awake sees the fields. Scenes.Title.cs, Scenes.MainMenu.cs,
// Scenes.MainGame.cs, Scenes.Tree.cs and Scenes.UnitLibrary.cs hold the builders, Scenes.Parts.cs
// the parts they share, Scenes.Prefabs.cs the prefabs the game loads by path.
using UnityEngine;

static partial class Scenes
{
	public const string First = "TITLE";

	/// <summary>Seconds every blank animation clip of the scenes' objects lasts.</summary>
	const float AnimLength = 0.3f;

	public static void Register()
	{
		RegisterParts();
		RegisterPrefabs();
		Engine.SceneOrder.Clear();
		Engine.SceneOrder.AddRange( new[] { "TITLE", "MAIN_MENU", "MAIN_GAME", "YorishiroTree", UnitLibrary } );
		Engine.Scenes["TITLE"] = BuildTitle;
		Engine.Scenes["MAIN_MENU"] = BuildMainMenu;
		Engine.Scenes["MAIN_GAME"] = BuildMainGame;
		Engine.Scenes["YorishiroTree"] = BuildTree;
		Engine.Scenes[UnitLibrary] = BuildUnitLibrary;
	}

	/// <summary>
	/// Enters a scene as the game reaches it: another scene than the first finds the resident
	/// objects the title's scene manager made, and WayIn brings its player (and quest); then it loads
	/// (not when the player's save moved away: the sign-in's dialog leads to the title).
	/// </summary>
	public static void Enter( string scene )
	{
		if( scene != First )
		{
			SceneManagerObject().LoadResident();
			FillResident();
		}
		if( !WayIn.Enter( scene ) )
		{
			return;
		}
		Debug.Log( "host: loading " + scene );
		Engine.LoadNow( scene );
	}

	/// <summary>One frame of the engine, then the resident objects' parts the resident prefab holds.</summary>
	public static void Step()
	{
		Engine.Step();
		FillResident();
	}
}
