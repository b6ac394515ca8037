using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as Program does, on a fresh data folder, and plays device commands on it.
public static class GameHarness
{
	public static string DataDir { get; private set; }

	public static string Boot(string scene = null, string dataDir = null)
	{
		Player.Reset();
		Program.RegisterScenes();
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game-test-").FullName;
		return Capture(() => Player.Boot(DataDir, scene));
	}

	// Runs the commands and returns what they printed.
	public static string Run(params string[] commands)
	{
		return Capture(() => { foreach (string command in commands) Player.Command(command); });
	}

	public static string Capture(Action action)
	{
		TextWriter previous = Console.Out;
		var writer = new StringWriter();
		Console.SetOut(writer);
		try { action(); }
		finally { Console.SetOut(previous); }
		return writer.ToString();
	}
}
