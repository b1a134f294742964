using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes the host builds, by build index, as the engine's build settings list them.
/// </summary>
public static class Scenes
{
	// 0 the main menu, 1 an innings, 2 a multiplayer match, then the service check scenes.
	static readonly Dictionary<int, System.Action> builders = new Dictionary<int, System.Action>
	{
		{ 0, MenuScene.Build },
		{ 1, InningsScene.Build },
		{ 2, MatchScene.Build },
		{ 3, CheckScenes.Storage },
		{ 4, CheckScenes.Leaderboard },
	};

	// Names that --scene takes besides an index.
	static readonly Dictionary<string, int> names = new Dictionary<string, int> { { "StorageTest", 3 }, { "LeaderboardTest", 4 } };

	public static void Register()
	{
		foreach (KeyValuePair<int, System.Action> scene in builders)
		{
			EngineHost.RegisterScene(scene.Key, scene.Value);
		}
	}

	/// <summary>
	/// The index of a scene given by index or name, or -1 when there is none.
	/// </summary>
	public static int Index(string scene)
	{
		int index;
		if (int.TryParse(scene, out index) ? builders.ContainsKey(index) : names.TryGetValue(scene, out index))
		{
			return index;
		}
		return -1;
	}
}
