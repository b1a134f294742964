/// <summary>
/// At start, this maps the serialized company value to a Unity Ads game id and initialises the SDK
/// with the testMode flag, or logs when the platform is unsupported. When testView is set, OnGUI
/// draws two buttons, one for the default placement and one for "rewardedVideoZone". Each button's
/// label shows whether that placement is ready, and pressing it shows an ad and logs the result.
/// </summary>
public class UnityAdsAgent : UnityEngine.MonoBehaviour {
    [UnityEngine.SerializeField]
    private UnityAdCompany company;

    [UnityEngine.SerializeField]
    private bool testMode;

    [UnityEngine.SerializeField]
    private bool testView;

    public UnityAdsAgent() {
    }

    private void OnGUI() {
        if (testView) {
            // The button stays clickable while its label reads "Waiting...", so a press before the
            // ad is ready still calls Show.
            if (UnityEngine.GUI.Button(new UnityEngine.Rect(10f, 10f, 150f, 50f), (!UnityEngine.Advertisements.Advertisement.isReady(null)) ? "Waiting..." : "Show Ad")) {
                UnityEngine.Advertisements.ShowOptions showOptions = new UnityEngine.Advertisements.ShowOptions();
                // The default ad asks for the game to be paused while it plays, and the rewarded
                // ad below passes false.
                showOptions.pause = true;
                showOptions.resultCallback = delegate(UnityEngine.Advertisements.ShowResult result) {
                    GameLogs.Log("Unity Ad callback " + result, LogType.Normal);
                };
                UnityEngine.Advertisements.Advertisement.Show(null, showOptions);
            }
            // This rect sits at y 65, just below the first button's 10 to 60 span, leaving a 5
            // pixel gap.
            if (UnityEngine.GUI.Button(new UnityEngine.Rect(10f, 65f, 150f, 50f), (!UnityEngine.Advertisements.Advertisement.isReady("rewardedVideoZone")) ? "Waiting..." : "Reward Ad")) {
                UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", new UnityEngine.Advertisements.ShowOptions {
                    pause = false,
                    resultCallback = delegate(UnityEngine.Advertisements.ShowResult result) {
                        GameLogs.Log("Unity Ad callback " + result, LogType.Normal);
                    }
                });
            }
        }
    }

    private void Start() {
        string gameId = string.Empty;
        // Any other company value leaves gameId empty, so initialisation is skipped with no log.
        switch (company) {
        case UnityAdCompany.CALDENIA_IOS:
            gameId = "YOUR_UNITY_ADS_GAME_ID_1";
            break;
        case UnityAdCompany.CALDENIA_ANDROID:
            gameId = "YOUR_UNITY_ADS_GAME_ID_2";
            break;
        case UnityAdCompany.GEO_ANDROID:
            gameId = "YOUR_UNITY_ADS_GAME_ID_3";
            break;
        }
        if (!string.IsNullOrEmpty(gameId)) {
            // On unsupported platforms, no initialisation is attempted and the only trace is this
            // log line.
            if (UnityEngine.Advertisements.Advertisement.isSupported) {
                UnityEngine.Advertisements.Advertisement.allowPrecache = true;
                UnityEngine.Advertisements.Advertisement.Initialize(gameId, testMode);
            }
            else {
                GameLogs.Log("Platform not supported for Unity Ads", LogType.Normal);
            }
        }
    }
}
