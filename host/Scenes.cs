// The scenes, as the start builds them: each scene's root objects and the components that a scene
// file would hold. Scenes themselves are not written; a scene whose files are not in the build yet
// loads empty.
using UnityEngine;

static class Scenes
{
	public const string First = "TITLE";

	public static void Register()
	{
		Engine.SceneOrder.AddRange(new[] { "TITLE", "MAIN_MENU", "MAIN_GAME", "YorishiroTree" });
		Engine.Scenes["TITLE"] = () => new GameObject("TITLE");
	}
}
