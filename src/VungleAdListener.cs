using UnityEngine;

public class VungleAdListener : MonoBehaviour
{
	public delegate void AdSeenDelegate ();

	public event AdSeenDelegate AdSeenEvent;

	public bool debug = true;

	// Specify the singleton instance as being the very first within the Scene
	static bool _instanceFound = false;

	void Awake ()
	{
		// Ensure only one GameObject goes forward and is kept
		VungleAdAgent.RetainGameObject (ref _instanceFound, gameObject);

		// Load AdAgent!
		VungleAd.Instance ();
	}

	// Use this for initialization
	void OnEnable ()
	{
		// Handlers are attached in OnEnable and detached in OnDisable to match.
		VungleAdAgent.OnAdCached += OnAdCached;
		VungleAdAgent.OnFailedToCacheAd += OnFailedToCacheAd;

		VungleAdAgent.OnAdStarted += OnAdStarted;
		VungleAdAgent.OnAdEnded += OnAdEnded;

		VungleAdAgent.OnAdViewed += OnAdViewed;
	}

	void OnDisable ()
	{
		VungleAdAgent.OnAdCached -= OnAdCached;
		VungleAdAgent.OnFailedToCacheAd -= OnFailedToCacheAd;

		VungleAdAgent.OnAdStarted -= OnAdStarted;
		VungleAdAgent.OnAdEnded -= OnAdEnded;

		VungleAdAgent.OnAdViewed -= OnAdViewed;
	}

	// Ad Cached
	void OnAdCached ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnAdCached() Fired.");
		}
	}

	// Ad Failed
	void OnFailedToCacheAd (string err)
	{
		if (debug) {
			Debug.Log (GetType () + " - OnFailedToCacheAd() Fired. Error: " + err);
		}
	}

	// Ad Started
	void OnAdStarted ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnAdStarted() Fired.");
		}
	}

	// Ad Ended
	void OnAdEnded ()
	{
		if (debug) {
			Debug.Log (GetType () + " - OnAdEnded() Fired.");
		}
        
	}

	// Ad Viewed
	void OnAdViewed (float watchedSeconds, float videoDurationSeconds, bool isCompletedView)
	{
		// Only a completed view counts as seen; a partial watch raises only the debug log.
		if (isCompletedView && AdSeenEvent != null) {
			AdSeenEvent ();
		}
		if (debug) {
			// The seconds are written with two decimal places, so 12.345 is logged as 12.35.
			string successMsg = string.Format ("{0} - OnAdViewed() Fired. watchedSeconds: {1:f2}, videoDurationSeconds: {2:f2}, isCompletedView: {3}", GetType (), watchedSeconds, videoDurationSeconds, isCompletedView.ToString ());
			Debug.Log (successMsg);
		}
	}

}
