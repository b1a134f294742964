using UnityEngine;

/// <summary>
/// Records the player's actions in the game's log, under the name given to Init.
/// </summary>
public class AnalyticsManager : Singleton<AnalyticsManager>
{
	private string _playerName;

	public void Init(string playerName)
	{
		_playerName = playerName;
		GameLogs.Log("Analytics started for " + playerName, LogType.Normal);
	}

	public void LogEvent(string eventName)
	{
		GameLogs.Log("Analytics event " + eventName + " by " + _playerName, LogType.Normal);
	}
}
