/*
 * Handles the first sign-in screen. When online, submitting a name registers a new account with a
 * random password, then chains login, metadata, default game state and first-run setup through
 * server callbacks. When offline, it loads a local default game state and opens the main menu
 * instead. Any failed callback re-enables the controls through AllowRetry and shows the server's
 * error message. Credentials are saved to PlayerPrefs after registration, and the later requests
 * read them back from there.
 */
using System.Security.Cryptography;
using Caldenia.Services;
using UnityEngine;

public class LoginUIHandler : MonoBehaviour
{
    [SerializeField]
    UIButton loginButton;
    [SerializeField]
    UIInput mInput;

    [SerializeField]
    private UILabel errorLabel;

    [SerializeField]
    private GameObject HighestScorePanel;

    [SerializeField]
    private UILabel PlayerNameLabel;

    [SerializeField]
    private UILabel PlayerScoreLabel;

    private GameUIHandler _parentUI;

    /// <summary>
    /// Kept between RegisterNewUser and OnCreateUser, which saves it and logs in with it.
    /// </summary>
    private string password;

    // Use this for initialization
    private void Start()
    {
        _parentUI = FindObjectOfType<GameUIHandler>();
        if (_parentUI == null)
        {
            GameLogs.Log("GameUIHandler object not found", LogType.Error);
            return;
        }

        mInput.label.maxLineCount = 1;

        // Fetches only the top entry to show the current best scorer, when there is one.
        Singleton<CaldeniaServerManager>.Instance.GetTopNUsersStats("HighScore", 0, 1, 
                                                                (Caldenia.Services.Leaderboards.RankingsResponse response) => {
				// A failed reply or an empty ranking list leaves the best-scorer panel hidden.
				if(response.IsSuccess && response.Rankings.Count > 0){
					PlayerNameLabel.text = response.Rankings[0].Username;
					PlayerScoreLabel.text = response.Rankings[0].StatsTopValue.ToString();
					NGUITools.SetActive(HighestScorePanel, true);
				}
			});
    }

    public void OnSubmit()
    {
        GameLogs.Log("Onsubmit pressed" ,LogType.Normal);
        // An empty or null name stops here with the controls still enabled.
        if (string.IsNullOrEmpty(mInput.value))
        {
            errorLabel.text = "you must enter username first.";
            return;
        }

        Singleton<AnalyticsManager>.Instance.LogEvent("LoginSubmit");
        // Button and input stay off until a step below fails.
        loginButton.isEnabled = false;
        mInput.enabled = false;

        ResetErrorLabel();
        var username = mInput.value;

        if (Singleton<PhotonNetworkController>.Instance.IsInternetAvailable())
        {
            password = GenerateRandomPassword();
            Singleton<CaldeniaServerManager>.Instance.RegisterNewUser(username, password, username + "@players.example", OnCreateUser);
            GameLogs.Log ("Create player get fired", LogType.Normal);
        }
        else
        {
            // Offline, no account is made and no credentials are stored. Unlike the online path,
            // this sets no FirstRunKey or DefaultAudioLanguage and always picks Urdu audio.
            Singleton<GameDataHandler>.Instance.GetDefaultGameState(false, () => {
                               
                                                                Singleton<GameDataHandler>.Instance.UpdatePlayerEnergy();
                                                                Singleton<PopupManager>.Instance.HideLoadingPopup();

                                                                PlayerPrefs.SetString("AudioLanguage", "Urdu");
                                                                PlayerPrefs.SetFloat("MusicVolume", 1);
                                                                PlayerPrefs.SetFloat("SfxVolume", 1);

                                                                _parentUI.ShowUI(GameUI.mainUI, true);
                                                            });
        }
    }

    public void ResetErrorLabel()
    {
        errorLabel.text = string.Empty;
    }

    // Shows why a step failed and turns the button and input back on for another try.
    private void AllowRetry(string error)
    {
        errorLabel.text = error;
        loginButton.isEnabled = true;
        mInput.enabled = true;
    }

    private static string GenerateRandomPassword()
    {
        // Sixteen random bytes become 32 lowercase hex characters: BitConverter writes
        // dash-separated pairs, the dashes are removed and the letters are lowered.
        var bytes = new byte[16];
        new RNGCryptoServiceProvider().GetBytes(bytes);
        return System.BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
    }

    private void OnCreateUser(Caldenia.Services.UserManagement.RegisterUserResponse response)
    {
        // On failure no credentials are kept; on success they are stored and login continues the
        // chain in LoginCallBack.
        if (response.IsSuccess)
        {			
            // The name is read again from the input, which has stayed disabled and so unchanged
            // since OnSubmit.
            PlayerPrefs.SetString("UsernameKey", mInput.value);
            PlayerPrefs.SetString("UserPasswordKey", password);
            // Marks the password as kept, so AutoLogin does not replace it with one made from the name.
            PlayerPrefs.SetString("IsNewPasswordKey", "true");
            Singleton<CaldeniaServerManager>.Instance.LoginUser(mInput.value, password, LoginCallBack);
        }
        else
        {
            GameLogs.Log(response.ErrorMessage,LogType.Normal); 
            AllowRetry(response.ErrorMessage);
        }
    }

    // Call back for LoginUser() 
    private void LoginCallBack(Caldenia.Services.LoginUserResponse response)
    {

        if (response.IsSuccess)
        {
            GameLogs.Log("Version # : " + GameConfig.version.ToString(), LogType.Normal);
            // The credentials come from PlayerPrefs, as saved in OnCreateUser, not from the input
            // field.
            Singleton<CaldeniaServerManager>.Instance.GetAppMetadata(PlayerPrefs.GetString("UsernameKey"), PlayerPrefs.GetString("UserPasswordKey"), GameConfig.version, GetAppMetaDataCallBack);

        }
        else
        {
            GameLogs.Log("Error while authenticating user : " + response.ErrorMessage,LogType.Normal);
            AllowRetry(response.ErrorMessage);
        }
    }

    private void GetAppMetaDataCallBack(Caldenia.Services.UserManagement.MetaDataResponse response)
    {
        if (response.IsSuccess)
        {
            GameLogs.Log("Meta data : " + Caldenia.Services.FGJson.ToJson(response.Data.userData),LogType.Normal);
            // Metadata is loaded before GetAppDefaultData is called, the next step in the chain.
            Singleton<GameDataHandler>.Instance.LoadMetaData(Caldenia.Services.FGJson.ToJson(response.Data.userData));
            Singleton<CaldeniaServerManager>.Instance.GetAppDefaultData(PlayerPrefs.GetString("UsernameKey"), PlayerPrefs.GetString("UserPasswordKey"), GetDefaultAppDataCallBack);
        }
        else
        {
            GameLogs.Log("Error while retrieving metadata : " + response.ErrorMessage,LogType.Normal);
            AllowRetry(response.ErrorMessage);
        }
    }

    // Get app Default data
    private void GetDefaultAppDataCallBack(Caldenia.Services.UserManagement.DefaultDataResponse response)
    {
        if (response.IsSuccess)
        {
			// The leaderboard service starts only once login and both data fetches have succeeded.
			Singleton<CaldeniaServerManager>.Instance.InitLeaderboardService();
            GameLogs.Log("game state data.userData : " + Caldenia.Services.FGJson.ToJson(response.Data.userData),LogType.Normal);
            GameLogs.Log("Game State Data : " + Caldenia.Services.FGJson.ToJson(response.Data), LogType.Normal);
            Singleton<GameDataHandler>.Instance.LoadGameState(Caldenia.Services.FGJson.ToJson(response.Data.userData));
            // The name is set after LoadGameState, so UpdateGameStateOnServer sends the stored
            // username whatever the loaded state held.
            GameState.Instance.Player.Name = PlayerPrefs.GetString("UsernameKey");
            Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
            GoodToGoForTheFirstTime();

        }
        else
        {
            GameLogs.Log("Error while retrieving gamestate : " + response.ErrorMessage,LogType.Normal);
            AllowRetry(response.ErrorMessage);
        }
    }

    private void GoodToGoForTheFirstTime()
    {
        GameLogs.Log("Good to go for the first time fires", LogType.Normal);
        Singleton<GameDataHandler>.Instance.UpdatePlayerEnergy();

        Singleton<AnalyticsManager>.Instance.Init(GameState.Instance.Player.Name);

        Singleton<PopupManager>.Instance.HideLoadingPopup();

        // FirstRunKey is set only on this online path.
        PlayerPrefs.SetInt("FirstRunKey", 1);
        PlayerPrefs.SetString("DefaultAudioLanguage", "Urdu");
        // A current skin of Saeen selects Saeen audio; every other skin gets Urdu, which is also
        // stored as the default.
        if (GameState.Instance.CurrentSkin.Equals("Saeen"))
        {
            PlayerPrefs.SetString("AudioLanguage", "Saeen");
        }
        else
        {
            PlayerPrefs.SetString("AudioLanguage", "Urdu");
        }
        PlayerPrefs.SetFloat("MusicVolume", 1);
        PlayerPrefs.SetFloat("SfxVolume", 1);

        _parentUI.ShowUI(GameUI.mainUI, true);
    }
}
