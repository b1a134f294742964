/*
 * Picks the startup screen from a static flag and the stored "FirstRunKey" value. On the first
 * Start of the app's life, key 0 with internet shows the login UI. Key 0 offline, or key 1, loads
 * the bundled metadata behind a loading popup. It then either auto-logs in or fetches game state,
 * and every such path ends in GoodToGo, which applies the saved volumes and shows the main UI.
 * Every later Start shows the main UI directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstRunCheck : MonoBehaviour {

	[SerializeField]
	private GameUIHandler _gameUIHandler;

	[SerializeField]
	private bool _clearPlayerPrefs;

	/// <summary>
	/// Static, so it keeps its value when the scene reloads within one run; only the first Start
	/// ever takes the run-key path.
	/// </summary>
	static bool isGameStarted = false;

	AutoLogin _login;
	void Start ()
	{
		_login = GetComponent<AutoLogin>();
		if(_login == null)
		{
			GameLogs.Log("Auto Login ref in null");
		}
		else
		{
			GameLogs.Log("Auto Login ref in not null");	
		}

		// Runs before the run key is read, so enabling it makes this launch behave as a first run
		// with key 0.
		if (_clearPlayerPrefs)
		{
			PlayerPrefs.DeleteAll();	
		}

		#region Not Started
		if (!isGameStarted)
		{
			isGameStarted = true;
			int runCheck = 0;
			if (PlayerPrefs.HasKey("FirstRunKey"))
			{
				runCheck = PlayerPrefs.GetInt("FirstRunKey");	
			}

			GameLogs.Log("First Run Check Value : " + runCheck.ToString(), LogType.Normal);

			// A stored value other than 0 or 1 matches neither branch, so no UI is shown from
			// here.
			if (runCheck == 0)// First Time since purchase!
			{
				if (PhotonNetworkController.Instance.IsInternetAvailable())
				{
					_gameUIHandler.ShowUI(GameUI.loginUI, true);
				}
				else
				{
					Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.LoadingPopup, "Loading... Please Wait", new KeyValuePair<string, EventDelegate.Callback>[]{});
					
					TextAsset asset = Resources.Load("Metadata") as TextAsset;
					GameDataHandler.Instance.LoadMetaData(asset.ToString());
					// The first run's audio settings; the run key stays 0, so the player signs up
					// once online.
					PlayerPrefs.SetString("AudioLanguage", "Urdu");
					PlayerPrefs.SetFloat("MusicVolume", 1f);
					PlayerPrefs.SetFloat("SfxVolume", 1f);
					// GoodToGo reads MusicVolume and SfxVolume, so both are written before this
					// call.
					GameDataHandler.Instance.GetDefaultGameState(false, GoodToGo);
				}
			}
			else if (runCheck == 1)//Not First Time since purchase!
			{
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.LoadingPopup, "Loading... Please Wait", new KeyValuePair<string, EventDelegate.Callback>[]{});

				TextAsset asset = Resources.Load("Metadata") as TextAsset;
				GameDataHandler.Instance.LoadMetaData(asset.ToString());

				if(PhotonNetworkController.Instance.IsInternetAvailable())
				{
					if(_login != null)
					{
						// The login call starts after a 2-second delay, so the log below prints
						// before it runs.
						this.PerformActionWithDelay(2, ()=>{_login.AutoLoginUser(GoodToGo);});
						GameLogs.Log("<<<<<<<<<<<Auto Login call>>>>>>>>>>");
					}
					else
					{
						GameLogs.Log("AutoLogin Null reference");
					}
				}
				else
				{
					// With no connection a returning player skips login and loads game state
					// directly, still ending in GoodToGo.
					GameDataHandler.Instance.GetMyGameState(false, GoodToGo);
				}
			}
			#endregion
		}

		#region  Started
		else
		{
			_gameUIHandler.ShowUI(GameUI.mainUI, true);
		}
		#endregion
	}

	/// <summary>
	/// The last step of every loading path: starts analytics with the player's name, sets the Music
	/// and Sfx bus volumes, and closes the loading popup before showing the main UI.
	/// </summary>
	private void GoodToGo()
	{
		GameLogs.Log("@GoodToGo : " + GameState.Instance.Player.Name, LogType.Normal);

		Singleton<AnalyticsManager>.Instance.Init (GameState.Instance.Player.Name);

		// PlayerPrefs.GetFloat returns 0 for a key that was never set, which would set the bus
		// volume to 0.
		MasterAudio.SetBusVolumeByName("Music", PlayerPrefs.GetFloat("MusicVolume"));
		MasterAudio.SetBusVolumeByName("Sfx", PlayerPrefs.GetFloat("SfxVolume"));

		Singleton<PopupManager>.Instance.HideLoadingPopup();
		_gameUIHandler.ShowUI(GameUI.mainUI, true);
	}

	/// <summary>
	/// Sets FirstRunKey to 1 so later launches take the returning-player branch, and writes the
	/// default audio settings before showing the main UI.
	/// </summary>
	private void GoodToGoForTheFirstTime()
	{
		Singleton<AnalyticsManager>.Instance.Init (GameState.Instance.Player.Name);
		Singleton<PopupManager>.Instance.HideLoadingPopup();
		PlayerPrefs.SetInt("FirstRunKey", 1);
		PlayerPrefs.SetString("AudioLanguage", "Urdu");
		PlayerPrefs.SetFloat("MusicVolume", 1f);
		PlayerPrefs.SetFloat("SfxVolume", 1f);
		_gameUIHandler.ShowUI(GameUI.mainUI, true);
	}


}
