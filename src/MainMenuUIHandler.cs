/*
 * Runs the main menu screen: it plays the menu music, shows the player's name, score, portrait and
 * stadium, and tints the chat, multiplayer and leaderboard buttons by the chat, Photon and
 * internet state it subscribes to. Energy is read from PlayerPrefs on enable, a one-second
 * coroutine counts down and restores one point at a time, and quick play spends one point.
 * Navigation goes through the scene's GameUIHandler, which Start finds, so button actions depend
 * on Start having run. A daily-reward popup offers a plain claim or an ad that doubles it, and the
 * Admob listener's seen event either grants energy or continues into random-room matchmaking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Advertisements;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MainMenuUIHandler : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across scene loads; Start reads it once, opens the in-app
	/// store when it is InAppsUI, and then resets it to mainUI so the request is honored a single
	/// time.
	/// </summary>
	public static GameUI uiToLoad = GameUI.mainUI;
	
	[SerializeField]
	private UIButton leaderboardButton;
	[SerializeField]
	private UIButton chatButton;
	[SerializeField]
	private UIButton multiplayerButton;
	[SerializeField]
	private GameObject chatPanel;
	[SerializeField]
	private UILabel PlayerName;
	[SerializeField]
	private UILabel PlayerScore;
	[SerializeField]
	private UI2DSprite PlayerImage;
	[SerializeField]
	private GameObject ChatMsgs;
	[SerializeField]
	private UILabel ChatMsgCount;
	[SerializeField]
	private UIButton FacebookButton;
	[SerializeField]
	private UILabel energyTimer;
	[SerializeField]
	private UISlider EnergyBar;
	
	private GameUIHandler _parentUI;
	
	private int _chatMessagesCount;
	private bool invite;
	/// <summary>
	/// Unread chat badge count. The label is only rewritten below 50, so from 50 up it keeps the
	/// last value written (49). The badge object is hidden only when the count is exactly zero.
	/// </summary>
	public int ChatMessagesCount
	{
		get
		{
			return _chatMessagesCount;
		}
		set
		{
			_chatMessagesCount = value;

			if(_chatMessagesCount < 50)
			{
				ChatMsgCount.text = _chatMessagesCount.ToString();
			}

			NGUITools.SetActive(ChatMsgs , !(_chatMessagesCount == 0));
		}
	}

	void Awake() {
	}
	
	/// <summary>
	/// Subscribes only after the end of the first frame, then calls the two status handlers
	/// directly with the current values. The events report only later changes, so without those
	/// calls the buttons would not reflect a state set before this screen loaded.
	/// </summary>
	IEnumerator Start()
	{
		MasterAudio.StopEverything();
		MasterAudio.PlaySound("Super Cricket Song", 1f);
		yield return new WaitForEndOfFrame();

		Singleton<PhotonChatManager>.Instance.ChatConnectionStatus += ChatConnectionStatusChanged;
		Singleton<PhotonChatManager>.Instance.MessageReceived += ChatMessageReceived;
		Singleton<PhotonNetworkController>.Instance._connectionStateChangeEvent += PhotonStateChangeEvent;
		Singleton<PhotonNetworkController>.Instance._internetStatusChangeEvent += InternetStatusChangeEvent;

		PhotonStateChangeEvent(Singleton<PhotonNetworkController>.Instance._connectionState);
		ChatConnectionStatusChanged(Singleton<PhotonChatManager>.Instance.CurrentChatStatus);

		UpdateLeaderboardButton();

		_parentUI = FindObjectOfType<GameUIHandler>();

		// Keeps the name and score labels in step with GameState changes; OnDestroy detaches this
		// handler.
		GameState.Instance._valueChangedEvent += RefreshScore;
		RefreshScore();

		RefreshStadiumAndPlayer();
		
		if(_parentUI == null)
		{
			GameLogs.Log("GameUIHandler object not found" , LogType.Error);
			yield return null;
		}

		// A chat connection is started only when there is internet and chat is fully disconnected,
		// so a Connecting status is left to finish.
		if(Singleton<PhotonNetworkController>.Instance.IsInternetAvailable() && Singleton<PhotonChatManager>.Instance.CurrentChatStatus == ChatStatus.Disconnected)
		{
			Singleton<PhotonChatManager>.Instance.Connect();
		}

		AdmobAd.Instance().LoadInterstitialAd(true);
		CheckDailyReward();

		switch (uiToLoad) {
			case GameUI.InAppsUI:
				// Selects the second-to-last in-app item as the store's starting index, e.g. index
				// 3 when there are 5 items; GetEnergyRefillCallBack uses the same rule.
				InAppsUIHandler.indexOfItem = Singleton<GameDataHandler>.Instance.MetaData.InApps.Count - 2;
				GoToInApps();
				break;
		}
		uiToLoad = GameUI.mainUI;
	}

	/// <summary>
	/// Escape is also the Android back key. An open chat panel is closed first; otherwise the exit
	/// confirmation appears only if no button popup is already showing, so repeated presses do not
	/// stack popups.
	/// </summary>
	void Update () 
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenDeviceBack");
			if (NGUITools.GetActive (chatPanel)) {
				HideChatPanel ();
			} else if(!Singleton<PopupManager>.Instance.IsShowingButtonPopup()) {
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton , "Are you sure you want to exit?" , new KeyValuePair<string, EventDelegate.Callback>("Yes" ,() => 
				                                                                                                                                                                           { 
					Application.Quit();  
				}) , new KeyValuePair<string, EventDelegate.Callback>("No" ,() => 
				                                                            { 
				}));
			}
		}
	}
	
	void OnDestroy()
	{
		_vungleAdListener.AdSeenEvent -= VungleAdSeen;

		GameState.Instance._valueChangedEvent -= RefreshScore;
		
		// Chat and network handlers are removed only during a level load. These singletons
		// outlive the scene, and leaving them attached would call into a destroyed menu.
		if(Application.isLoadingLevel)
		{
			Singleton<PhotonChatManager>.Instance.MessageReceived -= ChatMessageReceived;
			Singleton<PhotonChatManager>.Instance.ChatConnectionStatus -= ChatConnectionStatusChanged;
			Singleton<PhotonNetworkController>.Instance._connectionStateChangeEvent -= PhotonStateChangeEvent;
			Singleton<PhotonNetworkController>.Instance._internetStatusChangeEvent -= InternetStatusChangeEvent;

			GameState.Instance.OnEnergyChanged -=  PlayerEnergyChanged;
		}
		// Stopping a coroutine by name works only because OnEnable started it with the same string
		// name.
		StopCoroutine("UpdateEnergyBar");
	}
	
	/// <summary>
	/// Only loss of internet acts here: it hides any loading popup, such as the match search or
	/// reconnect message that CreateOrJoinRandomRoom shows.
	/// </summary>
	void InternetStatusChangeEvent(PhotonNetworkController.InternetStatus internetStatus) {
		
		switch (internetStatus) {
		case PhotonNetworkController.InternetStatus.Available:
			break;
		case PhotonNetworkController.InternetStatus.Unavailable:
			Singleton<PopupManager>.Instance.HideLoadingPopup();
			break;
		}
	}
	
	/// <summary>
	/// Counts only messages from other senders that arrive while the chat panel is hidden, so the
	/// player's own echoed messages never raise the badge.
	/// </summary>
	void ChatMessageReceived(string sender, string message)
	{
		if(!sender.Equals(GameState.Instance.Player.Name) && !chatPanel.activeInHierarchy)
		{
			ChatMessagesCount += 1;
		}
	}
	
	/// <summary>
	/// Every status change hides the loading popup that ToggleChatPanel shows while reconnecting,
	/// and it re-checks the leaderboard tint. Connecting matches neither case, so the chat button
	/// keeps its previous tint.
	/// </summary>
	void ChatConnectionStatusChanged(ChatStatus status)
	{
		Singleton<PopupManager>.Instance.HideLoadingPopup();
		UpdateLeaderboardButton();
		
		switch(status)
		{
		case ChatStatus.Connected:
			chatButton.defaultColor = Color.white;
			break;
			
		case ChatStatus.Disconnected:
			chatButton.defaultColor = chatButton.disabledColor;
			break;
		}
	}
	
	/// <summary>
	/// Needs an object tagged Stadium that carries a UITexture. The skin name picks the sprites: a
	/// skin named Red loads Players/RedImage as the still image and as frame 0, and
	/// Players/RedHeadShake as frame 1 of the two-frame animation.
	/// </summary>
	public void RefreshStadiumAndPlayer()
	{
		UITexture whichTexture = GameObject.FindGameObjectWithTag("Stadium").GetComponent<UITexture>();
		whichTexture.mainTexture = (Texture)Resources.Load("Stadiums/StadiumImages/"+GameState.Instance.CurrentStadium, typeof(Texture));
		PlayerImage.sprite2D = (Sprite)Resources.Load("Players/"+GameState.Instance.CurrentSkin+"Image", typeof(Sprite));
		
		var frames = new Sprite[2];
		frames [0] = (Sprite)Resources.Load("Players/"+GameState.Instance.CurrentSkin+"Image", typeof(Sprite));
		frames [1] = (Sprite)Resources.Load("Players/"+GameState.Instance.CurrentSkin+"HeadShake", typeof(Sprite));
		PlayerImage.GetComponent<UI2DSpriteAnimation>().frames = frames;
	}

	/// <summary>
	/// At full energy the regen timestamp is deleted. Below full, a timestamp is written only when
	/// none exists, so a second loss does not restart a countdown that is already running. The bar
	/// shows energy as a fraction, e.g. 3 with a maximum of 5 gives 0.6.
	/// </summary>
	void PlayerEnergyChanged () {
		if (GameState.Instance.PlayerEnergy >= GameConfig.PLAYER_MAX_ENERGY) {
			PlayerPrefs.DeleteKey("TimeStampKey");
			GameLogs.Log("Deleting key: TimeStampKey", LogType.Normal);
		}else if(!PlayerPrefs.HasKey("TimeStampKey")){
			Singleton<GameDataHandler>.Instance.SetLastEnergyTime(DateTime.UtcNow, GameState.Instance.PlayerEnergy);
			GameLogs.Log("Time Stamp: " + Singleton<GameDataHandler>.Instance.LastEnergyLossTime, LogType.Normal);
		}

		EnergyBar.value = GameState.Instance.PlayerEnergy/(float)GameConfig.PLAYER_MAX_ENERGY;
		GameLogs.Log("Time Stamp: " + Singleton<GameDataHandler>.Instance.LastEnergyLossTime+ " Energy Now: "+GameState.Instance.PlayerEnergy, LogType.Normal);
	}
	
	/// <summary>
	/// Ticks once a second while enabled. Below max, the time left is LastEnergyLossTime plus
	/// RemainingTime minus now: a loss at 10:00:00 with 5 minutes remaining, checked at 10:03:20,
	/// leaves 1:40 and shows 01:40. Only the Minutes and Seconds parts are shown, so any hours part
	/// is not displayed.
	/// </summary>
	IEnumerator UpdateEnergyBar(){
		while (true) {
			if (GameState.Instance.PlayerEnergy < GameConfig.PLAYER_MAX_ENERGY) {
				System.TimeSpan t = Singleton<GameDataHandler>.Instance.LastEnergyLossTime.Add(Singleton<GameDataHandler>.Instance.RemainingTime) - DateTime.UtcNow;
				energyTimer.text = t.Minutes.ToString("00")+":"+t.Seconds.ToString("00");

				// Fires on the tick that shows 00:00, or on the first tick after it when that one
				// was missed.
				if(t.TotalSeconds < 1)
				{
					// The pre-increment raises energy before it is stored, so the saved count is
					// the new value. RemainingTime is then reset to the full delay so the next
					// point counts from now. Each tick adds at most one point.
					Singleton<GameDataHandler>.Instance.SetLastEnergyTime(DateTime.UtcNow, ++GameState.Instance.PlayerEnergy);
					Singleton<GameDataHandler>.Instance.RemainingTime = TimeSpan.FromMinutes(GameConfig.ENERGY_RECOVER_DELAY);
				}
			} else {
				energyTimer.text = string.Empty;
			}
			yield return new WaitForSeconds(1);
		}
	}

	void RefreshScore()
	{
		PlayerName.text = GameState.Instance.Player.Name;
		PlayerScore.text = GameState.Instance.Player.TotalScore.ToString();
	}
	
	/// <summary>
	/// Connected and Disconnected hide the loading popup; Connecting only greys the button. The
	/// null checks let this run when no multiplayer button is assigned.
	/// </summary>
	void PhotonStateChangeEvent(ConnectionState connectionState)
	{
		switch(connectionState)
		{
			case ConnectionState.Connected:
				if(multiplayerButton != null)
				{
					multiplayerButton.defaultColor = Color.white;
				}
				Singleton<PopupManager>.Instance.HideLoadingPopup();
				break;
			
			case ConnectionState.Connecting:
				if(multiplayerButton != null)
				{
					multiplayerButton.defaultColor = multiplayerButton.disabledColor;
				}
				break;
			
			case ConnectionState.Disconnected:
				if(multiplayerButton != null)
				{
					multiplayerButton.defaultColor = multiplayerButton.disabledColor;
				}
				Singleton<PopupManager>.Instance.HideLoadingPopup();
				break;
		}
	}
	
	/// <summary>
	/// Three outcomes. When Photon is connected and ready, it shows a search popup and joins a
	/// random room, with JoinedRoom as the callback. When Photon is not connected, it retries
	/// connectivity if there is internet and otherwise shows a no-internet popup. When Photon is
	/// connected but not ready, it tells the player to wait.
	/// </summary>
	void CreateOrJoinRandomRoom()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenMultiplayer");
		if(PhotonNetwork.connectedAndReady)
		{
			Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.LoadingPopup , "Searching for a match!");
			// Set before joining so the room sees this name for the player.
			PhotonNetwork.playerName = GameState.Instance.Player.Name;
			Singleton<PhotonNetworkController>.Instance.JoinRandomRoom(JoinedRoom);
		}
		else
		{
			if(!PhotonNetwork.connected)
			{
				if(Singleton<PhotonNetworkController>.Instance.IsInternetAvailable())
				{
					Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.LoadingPopup , "Trying to reconnect with server!");
					Singleton<PhotonNetworkController>.Instance.CheckInternetConnectivity();
				}
				else
				{
					var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
					Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton , "No internet connection available." , okAction);
				}
			}
			else
			{
				var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton , "Wait! Establishing connection with server." , okAction);
			}
		}
	}
	
	/// <summary>
	/// Chat is disconnected and the skin is published as a player property for every client. Only
	/// the master client writes the stadium room property under std and loads level index 2; other
	/// clients load no level here.
	/// </summary>
	void JoinedRoom()
	{
		MasterAudio.FadeOutAllOfSound("Super Cricket Song", 1f);

		GameLogs.Log("Successfully Joined Room" , LogType.Normal);
		
		Singleton<PhotonChatManager>.Instance.DisconnectChat();
		
		Hashtable props = new Hashtable();
		props["skin"] = GameState.Instance.CurrentSkin;
		PhotonNetwork.player.SetCustomProperties(props);
		
		if(PhotonNetwork.isMasterClient)
		{
			props = new Hashtable();
			props["std"] = GameState.Instance.CurrentStadium;
			PhotonNetwork.room.SetCustomProperties(props);
			
			PhotonNetwork.LoadLevel(2);
		}
	}
	
	/// <summary>
	/// Needs at least one energy point. The pre-decrement saves the count after spending, e.g. 3
	/// becomes 2 in PlayerEnergyKey. With zero energy it offers OK or Buy, and Buy goes to
	/// GetEnergyRefillCallBack.
	/// </summary>
	public void QuickPlay() {

		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenSingleplayer");
		if (GameState.Instance.PlayerEnergy > 0) {
			MasterAudio.FadeOutAllOfSound("Super Cricket Song", 1f);
			PlayerPrefs.SetInt("PlayerEnergyKey", --GameState.Instance.PlayerEnergy);
			_parentUI.StartQuickPlay();
		} else {
			var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
			var getEnergyAction = new KeyValuePair<string, EventDelegate.Callback>("Buy" , GetEnergyRefillCallBack);
			Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton , "You're out of Energy!" , okAction , getEnergyAction);
		}
	}
	
	public void GoToPlayerSelectionScreen()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenShop");
		_parentUI.ShowUI(GameUI.playerSelectionUI , true);
	}
	
	/// <summary>
	/// The button tint is refreshed before the internet check, so it matches the outcome the player
	/// sees.
	/// </summary>
	public void GoToLeaderboardsScreen()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenLeaderboards");
		UpdateLeaderboardButton();
		
		if(!Singleton<PhotonNetworkController>.Instance.IsInternetAvailable())
		{
			var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
			Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton , "No internet connection available." , okAction);
			return;
		}
		
		_parentUI.ShowUI(GameUI.leaderboardsUI , true);
	}
	
	public void GoToSettings()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenSettings");
		_parentUI.ShowUI(GameUI.settingsUI , true);
	}
	
	public void GoToInApps()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenInApps");
		_parentUI.ShowUI(GameUI.InAppsUI , true);
	}

	/// <summary>
	/// The badge is cleared before the status check, so it resets even when the panel does not open
	/// and a popup shows instead.
	/// </summary>
	public void ToggleChatPanel()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenChat");
		ChatMessagesCount = 0;
		
		if(Singleton<PhotonChatManager>.Instance.CurrentChatStatus == ChatStatus.Connected) {
			NGUITools.SetActive (chatPanel, true);
		} else if(Singleton<PhotonChatManager>.Instance.CurrentChatStatus == ChatStatus.Connecting) {
			var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
			Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton , "Wait! Establishing connection with server." , okAction);
		} else {
			if(Singleton<PhotonNetworkController>.Instance.IsInternetAvailable())
			{
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.LoadingPopup , "Trying to reconnect with server!");
				Singleton<PhotonChatManager>.Instance.Connect();
			}
			else
			{
				var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton , "No internet connection available." , okAction);
			}
		}
	}
	
	public void HideChatPanel()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenCloseChat");
		NGUITools.SetActive (chatPanel, false);
	}

	/// <summary>
	/// Runs only when GameUtils reports a reward due. If the Unity Ads zone is ready, Watch Ad
	/// plays it here. If not but a Vungle ad is cached, Watch Ad plays Vungle, and the doubled
	/// reward comes from VungleAdSeen. If neither is available, the popup offers only Claim or
	/// Dismiss.
	/// </summary>
	void CheckDailyReward()
	{
		int amount = Singleton<GameDataHandler>.Instance.MetaData.gameplayVariables.DailyBonus;
		if(GameUtils.HasDailyReward())
		{
			if(!Advertisement.isReady("rewardedVideoZone"))
			{
				if(VungleAd.Instance().IsAdCached())
				{
					Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton , string.Format("Your daily reward is here. Collect {0} coins." , amount) + "\nWatch Ad to double reward." , 
					                                           new KeyValuePair<string, EventDelegate.Callback>("Claim" ,() => { ClaimReward(amount); }) , new KeyValuePair<string, EventDelegate.Callback>("Watch Ad" ,() => 
						                                                                              {
						MasterAudio.MuteEverything();
						VungleAd.Instance().PlayAd();
					}));
				}
				else
				{
					Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton , string.Format("Your daily reward is here. Collect {0} coins." , amount) , 
					                                           new KeyValuePair<string, EventDelegate.Callback>("Claim" ,() => { ClaimReward(amount); }) , new KeyValuePair<string, EventDelegate.Callback>("Dismiss" , EmptyCallBack));
				}
			}
			else
			{
				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton , string.Format("Your daily reward is here. Collect {0} coins." , amount) + "\nWatch Ad to double reward." , 
				                                           new KeyValuePair<string, EventDelegate.Callback>("Claim" ,() => { ClaimReward(amount); }) , new KeyValuePair<string, EventDelegate.Callback>("Watch Ad" ,() => 
					                                                          {
					MasterAudio.MuteEverything();
					// Audio is unmuted whatever the result, but the doubled amount is granted only
					// on Finished. A skipped or failed ad grants nothing through this path.
					Advertisement.Show("rewardedVideoZone" , new ShowOptions{pause = false , resultCallback = (result) => {
						MasterAudio.UnmuteEverything();
						if(result == ShowResult.Finished)
						{
							ClaimReward(amount * 2);
						}
						
						GameLogs.Log("Unity Ad callback " + result.ToString() , LogType.Normal);
					}});
				}));				
			}
		}
	}	

	/// <summary>
	/// Adds the amount to the total score, pushes the game state to the server, records the claim
	/// through GameUtils, and then confirms it in a one-button popup.
	/// </summary>
	void ClaimReward(int amount)
	{
		GameState.Instance.UpdateTotalScore(amount);
		Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
		GameUtils.DailyRewardClaimed();
		
		var okAction = new KeyValuePair<string, EventDelegate.Callback>("OK" , EmptyCallBack);
		Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton , string.Format("{0} reward bonus claimed!" , amount) , okAction);
	}

	/// <summary>
	/// Greyed when there is no internet and white otherwise; called from Start, from chat status
	/// changes and from the leaderboard button.
	/// </summary>
	void UpdateLeaderboardButton()
	{
		if(!Singleton<PhotonNetworkController>.Instance.IsInternetAvailable())
		{
			leaderboardButton.defaultColor = leaderboardButton.disabledColor;
		}
		else
		{
			leaderboardButton.defaultColor = Color.white;
		}
	}

	void GetEnergyRefillCallBack()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("EnergyRefillMainMenu");

		InAppsUIHandler.indexOfItem = Singleton<GameDataHandler>.Instance.MetaData.InApps.Count - 2;
		GoToInApps();
	}

	/// <summary>
	/// Sets energyAd before showing the interstitial, so the next AdSeen treats the view as an
	/// energy reward instead of a matchmaking step.
	/// </summary>
	void WatchAdCallBack()
	{
		energyAd = true;
		if(AdmobAdListener.HasInterstitialAdLoaded())
		{
			AdmobAd.Instance().ShowInterstitialAd();
		}
	}

	/// <summary>
	/// Serves as the OK or Dismiss action; it only closes the button popup.
	/// </summary>
	void EmptyCallBack()
	{
		Singleton<PopupManager>.Instance.HideButtonPopup();
	}

	public void MainScreenFbButtonAction()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenFacebook");
	}

	//Vungle/Admob Ad Seen CallBacks

	VungleAdListener _vungleAdListener;
	AdmobAdListener _admobAdListener;
	
	/// <summary>
	/// Both ad listeners must exist in the scene, because each is found and subscribed to here.
	/// OnEnergyChanged is attached before PlayerEnergy is set from PlayerPrefs, which defaults to
	/// 0. So if that assignment raises the event, the bar and timestamp update at once.
	/// </summary>
	void OnEnable () {
		_admobAdListener = FindObjectOfType<AdmobAdListener>();
		_admobAdListener.AdSeenEvent += AdSeen;
		_vungleAdListener = FindObjectOfType<VungleAdListener>();
		_vungleAdListener.AdSeenEvent += VungleAdSeen;

		Singleton<GameDataHandler>.Instance.UpdatePlayerEnergy();

		GameState.Instance.OnEnergyChanged +=  PlayerEnergyChanged;
		GameState.Instance.PlayerEnergy = PlayerPrefs.GetInt("PlayerEnergyKey", 0);

		StartCoroutine("UpdateEnergyBar");
		RefreshStadiumAndPlayer();
		RefreshScore ();
	}
	
	/// <summary>
	/// Undoes what OnEnable attached and stops the energy timer, so a disabled menu does not tick
	/// or react.
	/// </summary>
	void OnDisable () {
		_vungleAdListener.AdSeenEvent -= VungleAdSeen;
		_admobAdListener.AdSeenEvent -= AdSeen;
		GameState.Instance.OnEnergyChanged -=  PlayerEnergyChanged;

		StopCoroutine("UpdateEnergyBar");
	}

	/// <summary>
	/// Chooses what AdSeen does. WatchAdCallBack sets it, and AdSeen clears it after giving the
	/// reward.
	/// </summary>
	bool energyAd;

	/// <summary>
	/// An interstitial is shown only when ads are not removed and both tutorials are marked
	/// complete. Matchmaking then continues from AdSeen once the ad is seen. In every other case it
	/// goes straight to matchmaking.
	/// </summary>
	public void PlayMultiplayer() {
		if (PlayerPrefs.GetInt("AdsRemovedKey") != 1 && PlayerPrefs.GetInt("BallingTutorialComplete") == 1 && PlayerPrefs.GetInt("BattingTutorialComplete") == 1) {
			if (AdmobAdListener.HasInterstitialAdLoaded()) {
				AdmobAd.Instance().ShowInterstitialAd();
			} else {
				CreateOrJoinRandomRoom();
			}
		} else {
			CreateOrJoinRandomRoom();
		}
	}

	/// <summary>
	/// Unmutes the audio that the Watch Ad action muted, and always grants double the daily bonus.
	/// </summary>
	void VungleAdSeen () {
		MasterAudio.UnmuteEverything();
		ClaimReward(Singleton<GameDataHandler>.Instance.MetaData.gameplayVariables.DailyBonus*2);
	}
	
	/// <summary>
	/// Energy from an ad is capped at PLAYER_MAX_ENERGY. Any other ad view is treated as the
	/// interstitial before multiplayer, so matchmaking resumes.
	/// </summary>
	void AdSeen ()
	{
		if(energyAd)
		{
			Singleton<AnalyticsManager>.Instance.LogEvent("MainScreenWatchAdForEnergy");
			if(GameState.Instance.PlayerEnergy < GameConfig.PLAYER_MAX_ENERGY)
			{
				GameState.Instance.PlayerEnergy++;
			}
			energyAd = false;
		}
		else
		{
			CreateOrJoinRandomRoom();
		}
	}
}
