// Stand-in for the Vungle video ads plug-in (the plug-in is not available here).
// An ad is cached on the frame after Instance() (fails when offline); a played ad starts on the next frame and
// ends on the frame after, raising the agent's events that the game's VungleAdListener handles, then caches again.
using System;
using UnityEngine;

public class VungleAd
{
	// Whether the next played ad is watched to the end (tests may set false); back to true after each play.
	public static bool nextViewCompleted = true;
	static VungleAd instance;
	bool cached, playing;

	static VungleAd()
	{
		EngineHost.Resetting += () =>
		{
			instance = null;
			nextViewCompleted = true;
		};
	}

	public static VungleAd Instance()
	{
		if (instance == null)
		{
			instance = new VungleAd();
			instance.Cache();
		}
		return instance;
	}

	void Cache()
	{
		EngineHost.Post(() =>
		{
			if (EngineHost.Offline)
			{
				VungleAdAgent.OnFailedToCacheAd?.Invoke("No network connection.");
				return;
			}
			cached = true;
			VungleAdAgent.OnAdCached?.Invoke();
		});
	}

	public bool IsAdCached()
	{
		return cached;
	}

	public void PlayAd()
	{
		if (!cached || playing)
		{
			return;
		}
		cached = false;
		playing = true;
		bool completed = nextViewCompleted;
		nextViewCompleted = true;
		Debug.Log("[ads] Vungle plays a video");
		EngineHost.Post(() =>
		{
			VungleAdAgent.OnAdStarted?.Invoke();
			EngineHost.Post(() =>
			{
				playing = false;
				VungleAdAgent.OnAdViewed?.Invoke(completed ? 15f : 5f, 15f, completed);
				VungleAdAgent.OnAdEnded?.Invoke();
				Cache();
			});
		});
	}
}

public static class VungleAdAgent
{
	public static Action OnAdCached, OnAdStarted, OnAdEnded;
	public static Action<string> OnFailedToCacheAd;
	public static Action<float, float, bool> OnAdViewed;
	static GameObject retained;

	static VungleAdAgent()
	{
		EngineHost.ClearEventsOnReset(typeof(VungleAdAgent));
	}

	public static void RetainGameObject(ref bool instanceFound, GameObject go)
	{
		EngineHost.RetainFirst(ref retained, ref instanceFound, go);
	}
}
