/*
 * Drives the multiplayer match UI. The toss panel calls are passed to TossUIHandler, and the
 * batting and bowling panels are swapped per turn. Batting buttons send a PlayType straight to
 * MultiplayerGameController. Bowling takes two steps: a ball-type button sends the type and starts
 * filling a speed bar, then BowlPressed sends the bar's value as the speed and stops the fill.
 */
using System.Collections;
using UnityEngine;

public class InGameUIHandler : MonoBehaviour
		{
				[SerializeField]
				private GameObject _bowlingPanel;
				[SerializeField]
				private GameObject _battingPanel;

				[SerializeField]
				private GameObject _ballTypePanel;
				[SerializeField]
				private GameObject _ballSpeedPanel;

				[SerializeField]
				private GameObject _tossScreenPanel;
				[SerializeField]
				private TossUIHandler _tossScreenUI;

				[SerializeField]
				private UISlider _ballSpeedSlider;

				[SerializeField]
        	private UISlider LatencySlider;

				[SerializeField]
        	private UILabel PingValue;

				public MultiplayerGameController		_gameController;

				PlayType playType;
				/// <summary>
				/// Stays BallType.Fail until one of the four ball-type buttons sets it.
				/// </summary>
				BallType ballType = BallType.Fail;

				private void Start()
				{
				}

				private void FixedUpdate()
				{
						// Each physics step, the slider shows the rounded quotient of
						// GameConfig.BEST_PING over the Photon ping, divided by 10, so it moves in
						// steps of 0.1; for example, a quotient rounding to 7 gives 0.7.
						LatencySlider.value = Mathf.Round(GameConfig.BEST_PING / PhotonNetwork.GetPing())/10f;
				}

				public void ShowTossPanel(bool state)
				{
                		NGUITools.SetActive(_tossScreenPanel, state);
				}

				public void SetPlayersName(string players)
				{
						_tossScreenUI.SetPlayers(players);
				}

				public void TossCoin()
				{
						_tossScreenUI.FlipCoin();
				}

				public void CoinTossed(bool isBatting)
				{
						_tossScreenUI.CoinTossed(isBatting);
				}

				public void BowlPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerSpeed");
						GameLogs.Log("Ball Speed : "+_ballSpeedSlider.value * 100f,LogType.Normal);
						// The slider's 0–1 value is scaled to 0–100, so 0.5 sends 50.
						_gameController.SetCustomBallSpeed(_ballSpeedSlider.value*100f);
						// Stopping by name works only because the ball-type handlers start the
						// coroutine with the same string. This freezes the bar at the speed just
						// sent.
						StopCoroutine("SpeedBarFill");
				}

				public void HitPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerHit");
						playType = PlayType.Hit;
						_gameController.Play(playType);
				}

				public void SlogPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerSlog");
						playType = PlayType.Slog;
						_gameController.Play(playType);
				}

				public void ShortPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerShort");
						ballType = BallType.Short;
						_gameController.SetCustomBallType(ballType);
						NGUITools.SetActive(_ballTypePanel, false);
						NGUITools.SetActive(_ballSpeedPanel, true);
						// The speed panel replaces the type panel, and the bar fills until
						// BowlPressed stops it.
						StartCoroutine("SpeedBarFill");
				}

				public void GoodPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerGood");
						ballType = BallType.Good;
						_gameController.SetCustomBallType(ballType);
						NGUITools.SetActive(_ballTypePanel, false);
						NGUITools.SetActive(_ballSpeedPanel, true);
						StartCoroutine("SpeedBarFill");
				}

				public void YorkerPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerYorker");
						ballType = BallType.Yorker;
						_gameController.SetCustomBallType(ballType);
						NGUITools.SetActive(_ballTypePanel, false);
						NGUITools.SetActive(_ballSpeedPanel, true);
						StartCoroutine("SpeedBarFill");
				}

				public void FullTossPressed()
				{
						Singleton<AnalyticsManager>.Instance.LogEvent("MultiplayerFullToss");
						ballType = BallType.FullToss;
						_gameController.SetCustomBallType(ballType);
						NGUITools.SetActive(_ballTypePanel, false);
						NGUITools.SetActive(_ballSpeedPanel, true);
						StartCoroutine("SpeedBarFill");
				}

				public void SetUIForBatting()
				{
						GameLogs.Log("UI SET FOR BATTING",LogType.Normal);
						NGUITools.SetActive(_bowlingPanel, false);
						NGUITools.SetActive(_battingPanel, true);
				}

				public void SetUIForBowling()
				{
						GameLogs.Log("UI SET FOR BOWLING",LogType.Normal);
						NGUITools.SetActive(_battingPanel, false);
						NGUITools.SetActive(_bowlingPanel, true);
				}

				public void HideBattingBowlingUI()
				{
						GameLogs.Log("Hiding batting and bowling UI",LogType.Normal);
						NGUITools.SetActive(_battingPanel, false);
						NGUITools.SetActive(_bowlingPanel, false);
				}

				/// <summary>
				/// Undoes the ball-type handlers: shows the type panel again and empties the bar
				/// for the next ball.
				/// </summary>
				public void ResetForBowling()
				{
						NGUITools.SetActive(_ballSpeedPanel, false);
						NGUITools.SetActive(_ballTypePanel, true);
						_ballSpeedSlider.value = 0;
				}

				private IEnumerator SpeedBarFill()
				{
						float delay = 0.0001f;
						// Sixty steps of 0.0167 add about 1.002, and each WaitForSeconds waits at
						// least one frame. The bar therefore fills over roughly 60 frames, and the
						// final assignment pins it to exactly 1.
						for (int i = 0; i < 60; i++) {
								_ballSpeedSlider.value += 0.0167f;
								yield return new WaitForSeconds(delay);
						}
						_ballSpeedSlider.value = 1;
				}
		}
