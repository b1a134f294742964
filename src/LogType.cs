/// <summary>
/// How GameLogs writes a message.
/// </summary>
public enum LogType
{
	Normal,
	Warning,
	Error,
	Exception
}
