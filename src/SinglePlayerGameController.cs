/*
 * Runs a single-player batting match. Start loads the chosen skin and stadium, hooks up the ad
 * listeners, then either shows an interstitial, whose AdSeen handler later calls StartGame, or
 * calls StartGame directly. Each delivery flows from Bowl to SetBall, which picks random ball data
 * and timing windows, to the ball, whose BowlEvent calls PostBowl, which counts balls and overs
 * and either bowls again or ends the match. Hit and Slog only set flags, and Update scores those
 * flags against sweetSpot once per frame. At the end the score is scaled and given bonuses, saved
 * locally and remotely, and a rewarded ad may be offered to double it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Caldenia.Services.Leaderboards;
using UnityEngine.Advertisements;
using Holoville.HOTween;

public class SinglePlayerGameController : Photon.MonoBehaviour 
{	
	public 		GameObject 	_ballPrefab, _shortPrefab, _goodPrefab, _yorkerPrefab, _fullTossPrefab;
	public 		SP_Ball 	_ball;
	/// <summary>
	/// Set by the Hit and Slog button handlers and cleared at the end of every Update, so a tap
	/// lasts at most one frame.
	/// </summary>
	public		bool		hit, slog;
	/// <summary>
	/// played limits each delivery to one judged shot. ready runs from Bowl until a scoring shot,
	/// so a missed shot still leaves it true.
	/// </summary>
	private		bool		played, ready, gameEnded, energyAd, tooEarly, tooLate;
	private 	float 		startTime, endTime, sweetSpot;
	private 	int 		score, totalRuns, sixes, livesLost, balls, overs, randomBallNumber;
	public 		UISprite 	Timer;
	public 		GameObject 	TimerHand;
	
	public UILabel 	playerNameLabel, oversLabel, inGameScoreLabel, gameEndScoreLabel, sixesLabel, stadiumBonusLabel, characterBonusLabel, totalRunsLabel, hintLabel;
	public UIButton volumeButton;
	public GameObject BattingTutorial;
	
	/// <summary>
	/// Fallback timing values. SetBall overwrites all of them from the metadata before each
	/// delivery.
	/// </summary>
	private 	float 		sweetValue = 0.5f,
							duration = 1.0f,
							fourOffset = 0.15f,
							twoOffset = 0.2f, 
							slogSixOffset = 0.8f, 
							slogFourOffset = 0.12f; 
	
	public Batsman 		_batsman;
	/// <summary>
	/// Also indexes crosses in Bowled, so crosses needs at least PLAYER_LIVES entries.
	/// </summary>
	private int 		lives = GameConfig.PLAYER_LIVES;
	
	private GameMetadata _metadata;
	public GameObject   _gamePanel, _scorePanel, _pauseScreen;
	
	public UISprite[] wickets, crosses;
	public Sprite _wicketNormal, _wicketHit;
	
	public UIButton WatchAdButton;
	public UILabel DoubleYourRewardLabel;
	public SpriteRenderer _wicket;
	
	private AdmobAdListener _admobAdListener;
	private VungleAdListener _vungleAdListener;
	
	// Use this for initialization
	void Start()
	{
		_metadata = Singleton<GameDataHandler>.Instance.MetaData;
	
		_batsman.GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Players/" + GameState.Instance.CurrentSkin) as RuntimeAnimatorController;
		
		Instantiate(Resources.Load("Stadiums/" + GameState.Instance.CurrentStadium) as GameObject);
		foreach(UISprite wkt in wickets)
		{
			wkt.spriteName = GameState.Instance.CurrentSkin + "Face";
		}
		foreach(UISprite cross in crosses)
		{
			cross.spriteName = GameState.Instance.CurrentSkin + "Face";
		}
		
		playerNameLabel.text = GameState.Instance.Player.Name;
		
		MasterAudio.PlaySound("Ambient");
		
		_admobAdListener = FindObjectOfType(typeof(AdmobAdListener)) as AdmobAdListener;
		_vungleAdListener = FindObjectOfType(typeof(VungleAdListener)) as VungleAdListener;
		_vungleAdListener.AdSeenEvent += AdVungleSeen;
		_admobAdListener.AdSeenEvent  += AdSeen;
		
		// Tutorial-complete players without ads removed see the interstitial first, and StartGame
		// waits for AdSeen. Everyone else starts at once.
		if(PlayerPrefs.GetInt("AdsRemovedKey") != 1 && PlayerPrefs.GetInt("BattingTutorialComplete") == 1 && AdmobAdListener.HasInterstitialAdLoaded())
		{
			AdmobAd.Instance().ShowInterstitialAd();
		}
		else
		{
			StartGame();
		}
	}
	
	#region TUTORIALS
	public void StartGame()
	{
		InstantiateBall();
		// While the tutorial shows, the timer hand's rotation tween stays off.
		// OnBattingTutorialComplete is what enables it.
		if(PlayerPrefs.GetInt("BattingTutorialComplete") == 0)
		{
			PlayBattingTutorial();
		}
		else
		{
			TimerHand.GetComponent<TweenRotation>().enabled = true;
		}
	}
	
	private void PlayBattingTutorial()
	{
		NGUITools.SetActive(BattingTutorial, true);
	}
	
	public void OnBattingTutorialComplete()
	{
		NGUITools.SetActive(BattingTutorial, false);
		PlayerPrefs.SetInt("BattingTutorialComplete", 1);
		TimerHand.GetComponent<TweenRotation>().enabled = true;
	}
	#endregion TUTORIALS
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape toggles pause using timeScale as the paused indicator, since PauseGame sets
			// it to 0.
			if(Time.timeScale != 0)
			{
				PauseGame();
			}
			else
			{
				ResumeGame();
			}
		}
		
		if(hit)
		{
			#region Batting
			_batsman.SetState(BATSMAN_ANIMATION_STATE.hit);
			#endregion Batting
		}
		
		if(slog)
		{
			#region Slogging
			_batsman.SetState(BATSMAN_ANIMATION_STATE.slog);
			#endregion Slogging
		}

		if(ready)
		{
			// Windows are tested narrowest first. For example, with sweetSpot 10.5, fourOffset
			// 0.15 and twoOffset 0.2, a tap at 10.6 scores four, 10.68 scores two, 10.25 is too
			// early and 10.75 is too late. A tap exactly on a two-window edge sets neither hint.
			if(hit && !played)
			{
				Debug.Log("HitTime : " + Time.time);
				
				if(Time.time > (sweetSpot - fourOffset) && Time.time <(sweetSpot + fourOffset))
				{
					_ball.fourHit = true;
					hit = false;
					ready = false;
					score = score + 4;
					MasterAudio.PlaySound("Bat Hit");
					inGameScoreLabel.text = score + "-" + livesLost;
				}
				else if(Time.time > (sweetSpot - twoOffset) && Time.time < (sweetSpot + twoOffset))
				{
					_ball.twoHit = true;
					hit = false;
					ready = false;
					score = score + 2;
					MasterAudio.PlaySound("Bat Hit");
					inGameScoreLabel.text = score + "-" + livesLost;
				}
				else if(Time.time < (sweetSpot -twoOffset))
				{
					tooEarly = true;
				}
				else if(Time.time > (sweetSpot + twoOffset))
				{
					tooLate = true;
				}
				
				// Set even on a miss, so only the first tap of a delivery is judged.
				played = true;
				_batsman.SetState(BATSMAN_ANIMATION_STATE.idle);
			}
			
			if(slog && !played)
			{
				Debug.Log("SlogTime : " + Time.time);
				// The six window is tested before the four window, so the four branch only scores
				// when slogFourOffset exceeds slogSixOffset.
				if(Time.time > (sweetSpot - slogSixOffset) && Time.time <(sweetSpot + slogSixOffset))
				{
					_ball.sixHit = true;
					slog = false;
					ready = false;
					score = score + 6;
					sixes ++;
					MasterAudio.PlaySound("Bat Hit");
					inGameScoreLabel.text = score + "-" + livesLost;
				}
				else if(Time.time > (sweetSpot - slogFourOffset) && Time.time < (sweetSpot + slogFourOffset))
				{
					_ball.fourHit = true;
					slog = false;
					ready = false;
					score = score + 4;
					MasterAudio.PlaySound("Bat Hit");
					inGameScoreLabel.text = score + "-" + livesLost;
				}
				else if(Time.time < (sweetSpot - slogFourOffset))
				{
					tooEarly	= true;
					
				}
				else if(Time.time > (sweetSpot + slogFourOffset))
				{
					tooLate		= true;
					
				}
				
				played = true;
				_batsman.SetState(BATSMAN_ANIMATION_STATE.idle);
			}
			
		}
		
		// A tap that arrives when no delivery is ready, or after the shot was already judged, is
		// discarded here.
		hit = false;
		slog = false;
	}
	
	void InstantiateBall()
	{ 
		// PostBowl is subscribed only when the ball is created here, and that subscription is what
		// chains one delivery to the next.
		if(_ball == null)
		{
			GameObject ball = Instantiate(_ballPrefab) as GameObject;
			_ball = ball.GetComponent<SP_Ball> ();
			_ball.BowlEvent += PostBowl;
		}
		else
		{
			Debug.Log("An instance of ball is already in the scene");
			_ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<SP_Ball> ();
		}
	}
	
	void SetBall()
	{
		// The integer overload excludes 10, giving indices 0 to 9. BallList therefore needs at
		// least ten entries, and any beyond index 9 are never picked.
		randomBallNumber = Random.Range (0, 10);
		sweetValue = _metadata.BallList[randomBallNumber].SweetSpot;
		fourOffset = _metadata.BallList[randomBallNumber].FourOffset;
		twoOffset = _metadata.BallList[randomBallNumber].TwoOffset;
		slogSixOffset = _metadata.BallList[randomBallNumber].SlogSixOffset;
		slogFourOffset = _metadata.BallList[randomBallNumber].SlogFourOffset;
	
		// A BallType matching none of the four names spawns no prefab but still uses that entry's
		// timings. A null BallType throws here.
		if(_metadata.BallList[randomBallNumber].BallType.Equals("Short"))
		{
			Instantiate(_shortPrefab.gameObject);
		}
		else if(_metadata.BallList[randomBallNumber].BallType.Equals("Good"))
		{
			Instantiate(_goodPrefab.gameObject);
		}
		else if(_metadata.BallList[randomBallNumber].BallType.Equals("Yorker"))
		{
			Instantiate(_yorkerPrefab.gameObject);
		}
		else if(_metadata.BallList[randomBallNumber].BallType.Equals("FullToss"))
		{
			Instantiate(_fullTossPrefab.gameObject);
		}
	}
	
	public void HideTimerAndBowl()
	{
		NGUITools.SetActive(Timer.gameObject, false);
		Bowl();
	}
	
	void Bowl()
	{
		// slog is not reset here, but Update clears it every frame anyway.
		played = false;
		hit = false;
		_batsman.SetState(BATSMAN_ANIMATION_STATE.idle);
		_wicket.sprite = _wicketNormal;
		
		SetBall();
		
        // Worked example: startTime 20.0 and sweetValue 0.5 give sweetSpot 20.5. Tween1 0.4 plus
        // Tween2 0.6 gives endTime 21.0, which is only logged.
        startTime = Time.time;
		sweetSpot = startTime + sweetValue;
		endTime = startTime + _metadata.BallList[randomBallNumber].Tween1 + _metadata.BallList[randomBallNumber].Tween2;
		
		Debug.Log("startTime : " + startTime);
		Debug.Log("sweetValue : " + sweetSpot);
		Debug.Log("endTime : " + endTime);
		
        // Opens shot judging in Update for this delivery.
        ready = true;
		_ball.Bowl(_metadata.BallList[randomBallNumber].Tween1, _metadata.BallList[randomBallNumber].Tween2);
	}
	
	private void PostBowl()
	{
		DestroyImmediate(GameObject.FindGameObjectWithTag("BallPath"));
		
		hintLabel.text = string.Empty;
		// Six balls make an over. After the sixth delivery, balls returns to 0, overs rises by one
		// and the label reads "1.0 overs".
		balls ++;
		if(balls == 6)
		{
			overs ++;
			balls = 0;
		}
		// The match ends once lives reach zero or the over limit is reached.
		if(lives > 0 && overs < GameConfig.SINGLE_PLAYER_OVERS)
		{
			Bowl();
			oversLabel.text = overs + "." + balls + " overs";
			
		}
		else
		{
			gameEnded = true;
			
			gameEndScoreLabel.text = score.ToString();
			sixesLabel.text = sixes.ToString();
			
			int totalPlayerSkins = GameState.Instance.Player.Skins.Count;
			// Worked example: 2 skins and a score of 36 give 7.2, rounded up to 8. With ScoreMult
			// 1.5, totalScore is 54 + 8 = 62, so totalRuns is 62.
			float totalPlayersBouns = Mathf.CeilToInt(totalPlayerSkins * 0.1f * score);
			
			// The current stadium must be in the metadata's dictionary, or this lookup returns
			// null and reading ScoreMult throws.
			float stadiumScoreMult = Singleton<GameDataHandler>.Instance.MetaData.GetStaidumByName(GameState.Instance.CurrentStadium).ScoreMult;
			float totalScore = score * stadiumScoreMult + totalPlayersBouns;
			
			GameLogs.Log("Final Score : " + totalScore.ToString());	
			GameLogs.Log("stadium Bouns : " + stadiumScoreMult.ToString());	
			GameLogs.Log("totalPlayersBouns : " + totalPlayersBouns.ToString());
			
			characterBonusLabel.text = totalPlayersBouns.ToString();
			stadiumBonusLabel.text = "x" + stadiumScoreMult;
			
			totalRuns = Mathf.CeilToInt(totalScore);
			totalRunsLabel.text = totalRuns.ToString();

			// The local total is always updated, but the server sync and leaderboard post below
			// are skipped for a zero result.
			GameState.Instance.UpdateTotalScore(totalRuns);
			if(totalRuns!=0)
                Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();

			Dictionary<string, double> scoreData = new Dictionary<string, double>();
			scoreData.Add("HighScore", totalRuns);
			
			if(totalRuns != 0)
			{
				Singleton<CaldeniaServerManager>.Instance.SaveUserStats(scoreData, (LeaderboardResponse response)=>
                                                              {
					if(response.IsSuccess)
					{
						GameLogs.Log("total runs posted");
					}
					else
					{
						GameLogs.Log("total runs post fails : " + response.ErrorMessage);
					}
				});
			}

			NGUITools.SetActive(_scorePanel, true);
			
			if(totalRuns != 0)
			{
				// The double-reward offer appears only when a Vungle ad is cached or the Unity Ads
				// zone is ready.
				if(VungleAd.Instance().IsAdCached() || (Advertisement.isReady("rewardedVideoZone") && Advertisement.isInitialized))
				{
					NGUITools.SetActive(WatchAdButton.gameObject, true);
					NGUITools.SetActive(DoubleYourRewardLabel.gameObject, true);
				}
			}
			NGUITools.SetActive(_gamePanel, false);
		}
	}
	
	public void Bowled()
	{
		if(tooEarly)
		{
			hintLabel.text = "Too early!";
			tooEarly = false;
		}
		if(tooLate)
		{
			hintLabel.text = "Too late!";
			tooLate = false;
		}
		// This runs before the decrement, so with 3 lives the crosses fill from index 2 down to 0.
		// Calling it at zero lives would index -1.
		crosses[lives-1].spriteName = "Cross";
		_wicket.sprite = _wicketHit;
		lives --;
		livesLost ++;
		inGameScoreLabel.text = score + "-" + livesLost;
	}
	
	public void Hit()
	{
		hit = true;
	}
	
	public void Slog()
	{
		slog = true;
	}
	
	#region BUTTON EVENTFUNCTIONS
	public void PauseGame()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("SingleplayerPause");
		Time.timeScale = 0;
		NGUITools.SetActive(_pauseScreen, true);
	}
	
	public void ResumeGame()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("SingleplayerResume");
		NGUITools.SetActive(_pauseScreen, false);
		Time.timeScale = 1;
	}
	
	public void PlayAgain()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("SingleplayerPlayAgain");
			
			if(GameState.Instance.PlayerEnergy > 0)
			{
				// Pre-decrement stores the reduced energy, then reloads the match scene for a
				// fresh game.
				PlayerPrefs.SetInt("PlayerEnergyKey", --GameState.Instance.PlayerEnergy);
				Application.LoadLevel(1);
			}
			else
			{
				KeyValuePair<string, EventDelegate.Callback> button1 = new KeyValuePair<string, EventDelegate.Callback>("OK", EmptyCallBack);
				KeyValuePair<string, EventDelegate.Callback> button2 = new KeyValuePair<string, EventDelegate.Callback>("Buy", GetEnergyRefillCallBack);

				Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.TwoButton,"You're out of Energy!", button1, button2);	
			}
	}
	
	public void GoToMainMenu()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("SingleplayerHome");
		// Tweens are killed before leaving the scene. timeScale is reset because it is global and
		// a paused game would otherwise carry 0 into the menu.
		HOTween.Kill();
		Application.LoadLevel(0);
		if(Time.timeScale < 1)
			Time.timeScale = 1;
	}
	
	public void WatchAd()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("SingleplayerAd");
		if(VungleAd.Instance().IsAdCached())
		{
			MasterAudio.MuteEverything();
			VungleAd.Instance().PlayAd();
		}
		else if(Advertisement.isReady("rewardedVideoZone") && Advertisement.isInitialized)
		{
			MasterAudio.MuteEverything();
			// A finished Unity ad goes through AdVungleSeen, so both providers share one reward
			// path. A skipped ad only logs.
			Advertisement.Show("rewardedVideoZone", new ShowOptions { pause = false, resultCallback = result => {
				if(result == ShowResult.Finished) 
				{
					AdVungleSeen();
				}
				else if(result == ShowResult.Failed) 
				{
					NGUITools.SetActive(WatchAdButton.gameObject, false);
					MasterAudio.UnmuteEverything();
					KeyValuePair<string, EventDelegate.Callback> button1 = new KeyValuePair<string, EventDelegate.Callback>("OK", EmptyCallBack);
					Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton,"Oops! Ad currently not available.", button1);	
				}
				
				GameLogs.Log("Unity Ad callback "+result.ToString());				
			}});
		}
	}
	
	public void VolumeToggle()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("SingleplayerVolume");
		// The current sprite name is the only record of mute state.
		if(volumeButton.normalSprite.Equals("VolumeUpButton"))
		{
			volumeButton.normalSprite = "MuteButton";
			volumeButton.pressedSprite = "MuteButtonPressed";
			MasterAudio.MuteEverything();
		}
		else
		{
			volumeButton.normalSprite = "VolumeUpButton";
			volumeButton.pressedSprite = "VolumeUpButtonPressed";
			MasterAudio.UnmuteEverything();
		}
	}
	
	public void ShareScoreOnFB()
	{
		FacebookSNS.Instance().PostStoryWithFeedDialog(string.Empty, 
		                                               "I just scored "+ totalRuns +"-"+livesLost+" in Super Cricket!",
		                                               "Super Cricket",
		                                               "Come challenge me in this fun, little Cricket game. May the best man win.",
		                                               "https://play.google.com/store/apps/details?id=com.example.supercricket",
		                                               string.Empty,
		                                               string.Empty);
	}
	
	#endregion BUTTON EVENTFUNCTIONS
	
	void OnDestroy() 
	{
		// Without these detaches the long-lived listeners would keep calling handlers on this
		// destroyed controller.
		_vungleAdListener.AdSeenEvent -= AdVungleSeen;
		_admobAdListener.AdSeenEvent -= AdSeen;
	}

	void EmptyCallBack()
	{
		Singleton<PopupManager>.Instance.HideButtonPopup();	
	}

	void GetEnergyRefillCallBack()
	{
		Singleton<AnalyticsManager>.Instance.LogEvent("EnergyRefillSinglePlayer");
		
		MainMenuUIHandler.uiToLoad = GameUI.InAppsUI;
		HOTween.Kill();
		Application.LoadLevel(0);
		if(Time.timeScale < 1)
			Time.timeScale = 1;
		
	}
	void WatchAdCallBack()
	{
		energyAd = true;
		if(AdmobAdListener.HasInterstitialAdLoaded())
		{
			AdmobAd.Instance().ShowInterstitialAd();
		}
	}
	
	void AdSeen() 
	{
		// The interstitial can leave the pause screen open and time stopped through
		// OnApplicationPause, so both are undone before play starts.
		if(NGUITools.GetActive(_pauseScreen))
		{
			NGUITools.SetActive(_pauseScreen, false);
			Time.timeScale = 1;
		}
		StartGame();
	}
	
	private void AdVungleSeen()
	{
		MasterAudio.UnmuteEverything();
		// The score is applied a second time and the button is removed, so the reward can be
		// claimed once per match.
		if(gameEnded)
		{
			totalRunsLabel.text = "2x" + totalRuns;
			GameState.Instance.UpdateTotalScore(totalRuns);
			Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();
			NGUITools.SetActive(WatchAdButton.gameObject, false);
			DoubleYourRewardLabel.text = "Reward doubled!";
		}
		
		if(energyAd)
		{
			Singleton<AnalyticsManager>.Instance.LogEvent("SinglePlayerWatchAdForEnergy");
			// Energy from an ad never exceeds PLAYER_MAX_ENERGY.
			if(GameState.Instance.PlayerEnergy < GameConfig.PLAYER_MAX_ENERGY)
			{
				GameState.Instance.PlayerEnergy ++;
			}
			energyAd = false;
		}
	}
	
	void OnApplicationPause(bool pauseStatus) 
	{
		// On returning from background mid-match, the game is frozen behind the pause screen until
		// the player resumes.
		if(!pauseStatus && !gameEnded)
		{
			if(!NGUITools.GetActive(_pauseScreen))
			{
				NGUITools.SetActive(_pauseScreen, true);
			}
			
			Time.timeScale = 0f;
		}
	}
}
