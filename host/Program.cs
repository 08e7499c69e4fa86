// The start: it does the engine's part. It registers a builder for each scene (the scenes' root
// components from src/), loads the first scene, runs the frame loop until the game quits or for the
// number of frames given on the command line, and the engine's log goes to the console.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : int.MaxValue;
		Scenes.Register();
		Debug.Log("host: loading " + Scenes.First);
		Engine.LoadNow(Scenes.First);
		int run = Engine.Run(frames);
		Debug.Log("host: ran " + run + " frames in scene " + Application.loadedLevelName + (Engine.QuitRequested ? "; the game quit" : ""));
		return 0;
	}
}
