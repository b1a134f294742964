using UnityEngine;

public class AdmobAdListener : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance and can be read through HasInterstitialAdLoaded.
	/// </summary>
	public static bool _hasInterstitialAdLoaded = false;
	public delegate void AdSeenDelegate ();
	public event AdSeenDelegate AdSeenEvent;

	public bool debug = true;

	// Specify the singleton instance as being the very first within the Scene
	static bool _instanceFound = false;

	void Awake ()
	{
		// Ensure only one GameObject goes forward and is kept
		AdmobAdAgent.RetainGameObject (ref _instanceFound, gameObject);

		// Load AdAgent!
		AdmobAd.Instance ();
	}

	// Use this for initialization
	void OnEnable ()
	{
		// Register for Banner Ad Events
		AdmobAdAgent.OnReceiveAd += OnReceiveAd;
		// Every handler added here is removed in OnDisable, so a disabled listener stays off the
		// static agent events.
		AdmobAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen += OnPresentScreen;
		AdmobAdAgent.OnDismissScreen += OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication += OnLeaveApplication;

		// Register for Interstitial Ad Events
		AdmobAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;

		// Register for Shown and Hiddden ad
		AdmobAdAgent.OnAdShown += OnAdShown;
		AdmobAdAgent.OnAdHidden += OnAdHidden;
	}

	void OnDisable ()
	{
		// Unregister for Banner Ad Events
		AdmobAdAgent.OnReceiveAd -= OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen -= OnPresentScreen;
		AdmobAdAgent.OnDismissScreen -= OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication -= OnLeaveApplication;

		// Unregister for Interstitial Ad Events
		AdmobAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;

		// Unregister for Shown and Hidden ad
		AdmobAdAgent.OnAdShown -= OnAdShown;
		AdmobAdAgent.OnAdHidden -= OnAdHidden;
	}

	// Banner Ad Received
	void OnReceiveAd ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnReceiveAd() Fired.");
		}
	}

	// Banner Ad failed
	void OnFailedToReceiveAd (string err)
	{
		if (debug) {
			Debug.Log (GetType () + " - OnFailedToReceiveAd() Fired. Error: " + err);
		}
	}

	// Banner Ad presented/loaded
	void OnPresentScreen ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnPresentScreen() Fired.");
		}
	}

	// Banner Ad dismissed
	void OnDismissScreen ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnDismissScreen() Fired.");
		}
	}

	// Banner Ad left applicaiton
	void OnLeaveApplication ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnLeaveApplication() Fired.");
		}
	}

	// Interstitial Ad Received
	void OnReceiveAdInterstitial ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnReceiveAdInterstitial() Fired.");
		}

		// Stays true until the interstitial is presented.
		_hasInterstitialAdLoaded = true;
	}

	// Interstitial Ad failed
	void OnFailedToReceiveAdInterstitial (string err)
	{
		if (debug) {
			Debug.Log (GetType () + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err);
		}
	}

	// Interstitial Ad presented/loaded
	void OnPresentScreenInterstitial ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnPresentScreenInterstitial() Fired.");
		}

		// Ad has been viewed
		_hasInterstitialAdLoaded = false;

		// Request a new ad to be loaded
		AdmobAd.Instance ().LoadInterstitialAd (true);
	}

	// Interstitial Ad dismissed
	void OnDismissScreenInterstitial ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnDismissScreenInterstitial() Fired.");
		}

		// AdSeenEvent fires on dismissal of the interstitial, after it has been shown.
		if (AdSeenEvent != null) {
			AdSeenEvent ();
		}
	}    

	// Interstitial Ad left applicaiton
	void OnLeaveApplicationInterstitial ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnLeaveApplicationInterstitial() Fired.");
		}
	}

	// Interstitial Ad Shown
	void OnAdShown ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnAdShown() Fired.");
		}
	}

	// Interstitial Ad Hidden
	void OnAdHidden ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnAdHidden() Fired.");
		}
	}

	public static bool HasInterstitialAdLoaded ()
	{
		return _hasInterstitialAdLoaded;
	}
}
