// The start: does the engine's part (scenes, frame loop, input) and reads typed commands.
// Usage: dotnet run --project example -- [PREFS_FILE] [--log]
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "playerprefs.txt";
		EngineHost.LogEnabled = false;
		foreach (string a in args)
		{
			if (a == "--log")
				EngineHost.LogEnabled = true;
			else
				prefs = a;
		}
		Host.Start(prefs);
		Console.WriteLine(Host.AppStarted() ? "App is up." : "Intro is up: tap UI/IntroSceneCanvas/ButtonPlay");
		Console.WriteLine("commands: " + Host.Help);
		Host.Run(Console.In, Console.Out);
		return 0;
	}
}
