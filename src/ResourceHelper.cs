using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Reads a JSON file from disk.
/// </summary>
public static class ResourceHelper
{
	public static T Read<T>(string path)
	{
		return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
	}
}
