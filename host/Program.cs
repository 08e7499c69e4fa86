// The start: it does the engine's part. It starts the stand-in game server (stubs/Server) on this
// machine and points the game's GAME_SERVER setting at it, registers a builder for each scene (the
// scenes' root components from src/), loads the first scene, runs the frame loop until the game
// quits or for the number of frames given on the command line, and the engine's log goes to the
// console. The TITLE scene's Installer has its scene manager load the resident objects; after each
// frame the start fills the parts of them that the resident prefab would hold (Scenes.FillResident).
// `--scene NAME` starts at another scene (MAIN_MENU, MAIN_GAME, YorishiroTree, UnitLibrary) instead
// of the first, entered as the game reaches it: the scene manager is made and loads the resident
// objects, as the title would, then WayIn brings a signed-up player and, for the battle, an ordered
// quest. The stand-in keeps its players in the data folder, so a second run finds the saved one.
// A GAME_SERVER setting that names a port on 127.0.0.1 (or localhost) gets the stand-in on that
// port; one that names another host is used as it is, with no stand-in.
using System;
using GameServerStandIn;
using UnityEngine;

static class Program
{
	const string ServerSetting = "GAME_SERVER";

	static int Main(string[] args)
	{
		int frames = int.MaxValue;
		string scene = Scenes.First;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
			else if (!int.TryParse(args[i], out frames))
			{
				Console.Error.WriteLine("usage: host [FRAMES] [--scene NAME]");
				return 2;
			}
		}
		GameServer server = StartServer();
		try
		{
			Scenes.Register();
			if (!Engine.Scenes.ContainsKey(scene))
			{
				Console.Error.WriteLine("host: no scene " + scene + "; scenes: " + string.Join(", ", Engine.SceneOrder));
				return 2;
			}
			Scenes.Enter(scene);
			int run = 0;
			while (run < frames && !Engine.QuitRequested)
			{
				Scenes.Step();
				run++;
			}
			Debug.Log("host: ran " + run + " frames in scene " + Application.loadedLevelName + (Engine.QuitRequested ? "; the game quit" : ""));
		}
		finally
		{
			if (server != null) server.Stop();
		}
		return 0;
	}

	/// <summary>The stand-in server, on the setting's port (a free one when unset); null when the setting names another host.</summary>
	static GameServer StartServer()
	{
		string setting = Environment.GetEnvironmentVariable(ServerSetting);
		int port = 0;
		if (!string.IsNullOrEmpty(setting))
		{
			string[] parts = setting.Trim().Split(':');
			if (parts.Length != 2 || (parts[0] != "127.0.0.1" && parts[0] != "localhost") || !int.TryParse(parts[1], out port))
			{
				Debug.Log("host: game server " + setting);
				return null;
			}
		}
		// The stand-in keeps its players in the game's data folder.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Application.persistentDataPath);
		GameServer server = GameServer.Start(port);
		Environment.SetEnvironmentVariable(ServerSetting, server.Address);
		Debug.Log("host: stand-in game server at " + server.Address);
		return server;
	}
}
