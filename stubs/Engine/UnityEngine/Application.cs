// Stand-in for the Unity engine's Application, Time, Input, GUI, Screen, Debug, PlayerPrefs and Resources (the game's engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static bool isLoadingLevel { get; internal set; }
		public static int loadedLevel { get; internal set; }

		// The Assets folder copied next to the running program.
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

		public static NetworkReachability internetReachability
		{
			// This never reports ReachableViaCarrierDataNetwork, which Unity gives on a mobile
			// data connection.
			get { return EngineHost.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		// The level is loaded at the end of the frame.
		public static void LoadLevel(int index)
		{
			EngineHost.pendingLevel = index;
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// deltaTime is not capped here, while Unity limits it to Time.maximumDeltaTime.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
			frameCount = 0;
			timeScale = 1;
		}
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		// True in the frame after the host pressed the key.
		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}
	}

	public static class GUI
	{
		internal static string pressed;

		// Nothing is drawn; true once for the button whose text the host pressed.
		public static bool Button(Rect position, string text)
		{
			if (pressed != text)
			{
				return false;
			}
			pressed = null;
			return true;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
		}
	}

	// Kept in the JSON file the host names (written on every change), or in memory when none is named.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;

		public static string FilePath
		{
			get { return path; }
			set
			{
				path = value;
				values = path != null && File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
			}
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out object v) && (v is int || v is long) ? Convert.ToInt32(v) : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0)
		{
			return values.TryGetValue(key, out object v) && (v is float || v is double) ? Convert.ToSingle(v) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			values.Clear();
			Save();
		}

		public static void Save()
		{
			if (path != null)
			{
				File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
			}
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			// Unity, by contrast, writes preferences to disk only on Save or when the application
			// quits.
			Save();
		}

		internal static void Reset()
		{
			path = null;
			values = new Dictionary<string, object>();
		}
	}

	// Text is read from Assets/Resources/<path>.json; art is a blank placeholder unless the host registered an asset.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out Object asset) && (type == null || type.IsInstanceOfType(asset)))
			{
				return asset;
			}
			if (cache.TryGetValue((path, type), out asset))
			{
				return asset;
			}
			string file = Path.Combine(Application.dataPath, "Resources", path + ".json");
			if ((type == null || type == typeof(TextAsset)) && File.Exists(file))
			{
				asset = new TextAsset(File.ReadAllText(file));
			}
			else if (type == null || type == typeof(GameObject))
			{
				asset = EngineHost.Prefab(path);
			}
			else
			{
				// A path with no asset gives a new blank instance of the requested type, where
				// Unity's Resources.Load returns null for a missing asset.
				asset = (Object)Activator.CreateInstance(type, true);
			}
			asset.name = Path.GetFileName(path);
			return cache[(path, type)] = asset;
		}
	}
}
