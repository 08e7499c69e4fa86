// The start: it does the engine's part. It starts the stand-in game server (stubs/Server) on this
// machine and points the game's GAME_SERVER setting at it, registers a builder for each scene (the
// scenes' root components from src/), loads the first scene, runs the frame loop until the game
// quits or for the number of frames given on the command line, and the engine's log goes to the
// console. A GAME_SERVER setting that names a port on 127.0.0.1 (or localhost) gets the stand-in
// on that port; one that names another host is used as it is, with no stand-in.
using System;
using GameServerStandIn;
using UnityEngine;

static class Program
{
	const string ServerSetting = "GAME_SERVER";

	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		GameServer server = StartServer();
		try
		{
			Scenes.Register();
			Debug.Log("host: loading " + Scenes.First);
			Engine.LoadNow(Scenes.First);
			int run = Engine.Run(frames);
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
		GameServer server = GameServer.Start(port);
		Environment.SetEnvironmentVariable(ServerSetting, server.Address);
		Debug.Log("host: stand-in game server at " + server.Address);
		return server;
	}
}
