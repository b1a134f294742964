using Caldenia.BAAS.Test;
using UnityEngine;

/// <summary>
/// The service check scenes that the game's makers ran against the backend: the storage check, with
/// a batsman for TestScript's Hit (`click Hit`), and the leaderboard check.
/// </summary>
public static class CheckScenes
{
	public static void Storage()
	{
		new GameObject("StorageTest", typeof(StorageTest));
		TestScript script = new GameObject("TestScript").AddComponent<TestScript>();
		script._batsman = new GameObject("Batsman", typeof(Animator)).AddComponent<Batsman>();
	}

	public static void Leaderboard()
	{
		new GameObject("LeaderboardTest", typeof(LeaderboardTest));
	}
}
