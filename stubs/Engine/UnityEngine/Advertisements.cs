// Stand-in for the Unity engine's UnityEngine.Advertisements (Unity Ads) and UnityEngine.SocialPlatforms (the game's engine is not available here).
// Ads load a frame after Initialize (not when offline), and a shown ad ends on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool initialized, showing;
		// How the next shown ad ends (tests may set Skipped or Failed); back to Finished after each show.
		public static ShowResult nextResult = ShowResult.Finished;

		static Advertisement()
		{
			EngineHost.Resetting += () =>
			{
				initialized = showing = false;
				nextResult = ShowResult.Finished;
			};
		}

		public static bool isSupported { get { return true; } }
		public static bool allowPrecache { get; set; }
		public static bool isInitialized { get { return initialized; } }

		public static void Initialize(string appId, bool testMode = false)
		{
			EngineHost.Post(() => initialized = !EngineHost.Offline);
		}

		public static bool isReady(string zoneId = null)
		{
			return initialized && !showing && !EngineHost.Offline;
		}

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			ShowResult result = ShowResult.Failed;
			if (isReady(zoneId))
			{
				showing = true;
				result = nextResult;
				nextResult = ShowResult.Finished;
				Debug.Log("[ads] Unity Ads shows " + (zoneId ?? "the default zone"));
			}
			EngineHost.Post(() =>
			{
				showing = false;
				options?.resultCallback?.Invoke(result);
			});
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	// Only the game's using directive needs this namespace.
	public interface ISocialPlatform
	{
	}
}
