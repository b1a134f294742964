// Stand-in for the AdMob ads plug-in (the plug-in is not available here).
// An interstitial loads on the next frame (fails when offline); a shown one is presented on the next frame and
// dismissed on the frame after, raising the agent's events that the game's AdmobAdListener handles. As on a
// device, the game goes to the background while it shows and comes back before the dismissal is reported.
using System;
using UnityEngine;

public class AdmobAd
{
	static AdmobAd instance;
	bool loaded, showing;

	static AdmobAd()
	{
		EngineHost.Resetting += () => instance = null;
	}

	public static AdmobAd Instance()
	{
		return instance ?? (instance = new AdmobAd());
	}

	public void LoadInterstitialAd(bool isTesting)
	{
		EngineHost.Post(() =>
		{
			if (EngineHost.Offline)
			{
				AdmobAdAgent.OnFailedToReceiveAdInterstitial?.Invoke("No network connection.");
				return;
			}
			loaded = true;
			AdmobAdAgent.OnReceiveAdInterstitial?.Invoke();
		});
	}

	public void ShowInterstitialAd()
	{
		if (!loaded || showing)
		{
			return;
		}
		loaded = false;
		showing = true;
		Debug.Log("[ads] AdMob shows an interstitial");
		EngineHost.Post(() =>
		{
			EngineHost.SendApplicationPause(true);
			AdmobAdAgent.OnPresentScreenInterstitial?.Invoke();
			AdmobAdAgent.OnAdShown?.Invoke();
			EngineHost.Post(() =>
			{
				showing = false;
				EngineHost.SendApplicationPause(false);
				AdmobAdAgent.OnDismissScreenInterstitial?.Invoke();
				AdmobAdAgent.OnAdHidden?.Invoke();
			});
		});
	}
}

public static class AdmobAdAgent
{
	public static Action OnReceiveAd, OnPresentScreen, OnDismissScreen, OnLeaveApplication;
	public static Action<string> OnFailedToReceiveAd, OnFailedToReceiveAdInterstitial;
	public static Action OnReceiveAdInterstitial, OnPresentScreenInterstitial, OnDismissScreenInterstitial, OnLeaveApplicationInterstitial;
	public static Action OnAdShown, OnAdHidden;
	static GameObject retained;

	static AdmobAdAgent()
	{
		EngineHost.ClearEventsOnReset(typeof(AdmobAdAgent));
	}

	public static void RetainGameObject(ref bool instanceFound, GameObject go)
	{
		EngineHost.RetainFirst(ref retained, ref instanceFound, go);
	}
}
