/*
 * Sends messages to Unity's console at the given severity, but only while the static LogEnable
 * switch is on. It starts as false, so every call does nothing until something enables it.
 */
using UnityEngine;

/// <summary>
/// A Simple Class For logging
/// </summary>
public class GameLogs 
{

	public static bool LogEnable = false;
	public static void Log(object message, LogType logType = LogType.Normal)
	{
		// Add any condition here that you want to use to log messages
		if (LogEnable)
		{
			switch (logType)
			{
			// Writes a Regular log
			case LogType.Normal:
				Debug.Log(message);
				break;
			// Writes a warning log
			case LogType.Warning:
				Debug.LogWarning(message);
				break;
			// Writes a error log
			case LogType.Error:
				Debug.LogError(message);
				break;
			// Writes a exception log
			case LogType.Exception:
				// The cast throws InvalidCastException unless message is a System.Exception.
				Debug.LogException((System.Exception)message);
				break;			
			}
		}
	}
}
