using System;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the chosen scene and runs frames in real time on the main thread, while a
/// reader thread takes the player's commands, one a line, from stdin (keyboard or pipe).
/// </summary>
static class Program
{
	const string Usage = "usage: Host [--prefs FILE] [--offline] [--scene N|StorageTest|LeaderboardTest]";

	static int Main(string[] args)
	{
		string prefs = "playerprefs.json", scene = "0";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--offline")
			{
				EngineHost.Offline = true;
			}
			else if (args[i] == "--prefs" && i + 1 < args.Length)
			{
				prefs = args[++i];
			}
			else if (args[i] == "--scene" && i + 1 < args.Length)
			{
				scene = args[++i];
			}
			else
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
		}
		Scenes.Register();
		int index = Scenes.Index(scene);
		if (index < 0)
		{
			Console.Error.WriteLine("no scene " + scene + "\n" + Usage);
			return 2;
		}
		PlayerPrefs.FilePath = Path.GetFullPath(prefs);
		EngineHost.Post(() => EngineHost.LoadScene(index));
		new Thread(ReadCommands) { IsBackground = true }.Start();
		EngineHost.Run();
		return 0;
	}

	// Each command runs on the game's thread before the next is read; the end of stdin quits.
	static void ReadCommands()
	{
		string line;
		while ((line = Console.ReadLine()) != null && (line = line.Trim()) != "quit")
		{
			if (Console.IsInputRedirected && line.Length > 0)
			{
				Console.WriteLine("> " + line);
			}
			if (line.StartsWith("wait ", StringComparison.Ordinal))
			{
				float seconds;
				if (float.TryParse(line.Substring(5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
				{
					Thread.Sleep(TimeSpan.FromSeconds(seconds));
				}
				else
				{
					Console.WriteLine("error: wait takes seconds");
				}
			}
			else if (line.Length > 0)
			{
				var done = new ManualResetEventSlim();
				EngineHost.Post(() =>
				{
					try
					{
						Console.Write(Commands.Run(line));
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
		}
		EngineHost.Post(Application.Quit);
	}
}
