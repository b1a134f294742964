using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public enum PlayType
{
	Hit,
	Slog
}

public enum BallType
{
	Fail,
	Short,
	Good,
	Yorker,
	FullToss
}

/// <summary>
/// Drives a two-player match, one innings each: the master tosses, the bowler picks each ball's
/// type and speed and his game owns and moves the ball, the batsman's game judges the swing, and
/// the higher score wins. Everything that counts reaches both games through RPCs to
/// PhotonTargets.All on this object's PhotonView, so both keep the same score.
/// </summary>
public class MultiplayerGameController : Photon.MonoBehaviour
{
	public MP_Ball _ball;
	public Batsman _batsman;
	public InGameUIHandler _uiHandler;
	/// <summary>
	/// One path prefab (tagged BallPath, holding Path1 and Path2) per BallType after Fail, in the
	/// enum's order.
	/// </summary>
	public GameObject[] _pathPrefabs;
	public UILabel scoreLabel, oversLabel;

	private GameMetadata _metadata;
	private BowlingData _ballData;
	private BallType ballType = BallType.Fail;
	private bool battingFirst, isBatting, ready;
	private float sweetSpot;
	private int innings, balls, overs, sixes;
	private int[] runs = new int[2], wickets = new int[2];
	private string[] batters = new string[2];

	void Awake()
	{
		// The master set the room's stadium before loading this scene.
		Instantiate(Resources.Load("Stadiums/" + PhotonNetwork.room.customProperties["std"]) as GameObject);
	}

	void Start()
	{
		_metadata = Singleton<GameDataHandler>.Instance.MetaData;
		_ball.BowlEvent += PostBowl;
		// The master's scene is up first; it tosses when the other game's scene reports in.
		if(!PhotonNetwork.isMasterClient)
		{
			photonView.RPC("Ready", PhotonTargets.Others);
		}
	}

	#region TOSS
	[RPC]
	void Ready()
	{
		photonView.RPC("Toss", PhotonTargets.All, Random.Range(GameConfig.TOSS_RANGE_MIN, GameConfig.TOSS_RANGE_MAX));
	}

	/// <summary>
	/// The master bats first on a draw below the divider. The coin stops on this player's side
	/// after the toss time, and the innings starts after the delay.
	/// </summary>
	[RPC]
	void Toss(int draw)
	{
		battingFirst = (draw < GameConfig.TOSS_DIVIDER) == PhotonNetwork.isMasterClient;
		Singleton<PopupManager>.Instance.HideLoadingPopup();
		_uiHandler.SetPlayersName(PhotonNetwork.playerList[0].name + " vs " + PhotonNetwork.playerList[1].name);
		_uiHandler.ShowTossPanel(true);
		_uiHandler.TossCoin();
		this.PerformActionWithDelay(GameConfig.TOSS_TIME, () => _uiHandler.CoinTossed(battingFirst));
		this.PerformActionWithDelay(GameConfig.TOSS_TIME + GameConfig.DELAY_AFTER_TOSS, () => {
			_uiHandler.ShowTossPanel(false);
			StartInnings();
		});
	}
	#endregion TOSS

	/// <summary>
	/// The batsman wears the batting player's skin; the bowler's game takes the ball.
	/// </summary>
	void StartInnings()
	{
		isBatting = battingFirst == (innings == 0);
		PhotonPlayer batter = isBatting ? PhotonNetwork.player : PhotonNetwork.otherPlayers[0];
		batters[innings] = batter.name;
		_batsman.GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Players/" + batter.customProperties["skin"]) as RuntimeAnimatorController;
		balls = 0;
		overs = 0;
		ShowScore();
		if(isBatting)
		{
			_uiHandler.SetUIForBatting();
		}
		else
		{
			_ball.photonView.TransferOwnership(PhotonNetwork.player);
			_uiHandler.SetUIForBowling();
			_uiHandler.ResetForBowling();
		}
	}

	#region BOWLING
	public void SetCustomBallType(BallType ballType)
	{
		this.ballType = ballType;
	}

	/// <summary>
	/// Bowls the chosen type at this speed (0 to 100); the controls stay hidden until the delivery
	/// ends.
	/// </summary>
	public void SetCustomBallSpeed(float speed)
	{
		_uiHandler.HideBattingBowlingUI();
		photonView.RPC("Deliver", PhotonTargets.All, (int)ballType, speed);
	}

	/// <summary>
	/// The type's first BallList entry gives the times; a full speed bar bowls them as listed, an
	/// empty one takes twice as long. The batsman's sweet spot is timed from when the ball reaches
	/// his game.
	/// </summary>
	[RPC]
	void Deliver(int type, float speed)
	{
		_ballData = System.Array.Find(_metadata.BallList, b => b.BallType == ((BallType)type).ToString());
		float scale = 2f - speed / 100f;
		if(isBatting)
		{
			_batsman.SetState(BATSMAN_ANIMATION_STATE.idle);
			sweetSpot = Time.time + _ballData.SweetSpot * scale;
			ready = true;
		}
		else
		{
			Instantiate(_pathPrefabs[type - 1]);
			_ball.ReadyToBowl(_ballData.Tween1 * scale, _ballData.Tween2 * scale);
		}
	}

	/// <summary>
	/// Raised by the ball on its owner's game when a delivery ends.
	/// </summary>
	void PostBowl()
	{
		photonView.RPC("NextBall", PhotonTargets.All);
	}

	/// <summary>
	/// Counts the ball; the innings ends after PLAY_OVERS overs or PLAYER_LIVES wickets, the sides
	/// swap after MID_MATCH_DELAY, and the second innings ends the match.
	/// </summary>
	[RPC]
	void NextBall()
	{
		ready = false;
		balls ++;
		if(balls == 6)
		{
			overs ++;
			balls = 0;
		}
		ShowScore();
		if(!isBatting)
		{
			DestroyImmediate(GameObject.FindGameObjectWithTag("BallPath"));
		}
		if(overs < GameConfig.PLAY_OVERS && wickets[innings] < GameConfig.PLAYER_LIVES)
		{
			if(!isBatting)
			{
				_uiHandler.SetUIForBowling();
				_uiHandler.ResetForBowling();
			}
		}
		else
		{
			_uiHandler.HideBattingBowlingUI();
			if(innings == 0)
			{
				this.PerformActionWithDelay(GameConfig.MID_MATCH_DELAY, () => {
					innings = 1;
					StartInnings();
				});
			}
			else
			{
				EndMatch();
			}
		}
	}
	#endregion BOWLING

	#region BATTING
	/// <summary>
	/// Judges the first swing at each ball with the innings' windows: a hit scores four inside the
	/// four window, else two inside the two window; a slog scores six inside the six window, else
	/// four inside the four window. A run-scoring shot reaches the ball's owner, whose ball then
	/// goes to that marker instead of the wicket.
	/// </summary>
	public void Play(PlayType playType)
	{
		_batsman.SetState(playType == PlayType.Hit ? BATSMAN_ANIMATION_STATE.hit : BATSMAN_ANIMATION_STATE.slog);
		if(!ready)
		{
			return;
		}
		ready = false;
		float offset = Mathf.Abs(Time.time - sweetSpot);
		int shot;
		if(playType == PlayType.Hit)
		{
			shot = offset < _ballData.FourOffset ? 4 : offset < _ballData.TwoOffset ? 2 : 0;
		}
		else
		{
			shot = offset < _ballData.SlogSixOffset ? 6 : offset < _ballData.SlogFourOffset ? 4 : 0;
		}
		if(shot > 0)
		{
			photonView.RPC("Scored", PhotonTargets.All, shot);
		}
	}

	[RPC]
	void Scored(int shot)
	{
		runs[innings] += shot;
		if(isBatting && shot == 6)
		{
			sixes ++;
		}
		if(_ball.photonView.isMine)
		{
			_ball.sixHit = shot == 6;
			_ball.fourHit = shot == 4;
			_ball.twoHit = shot == 2;
		}
		MasterAudio.PlaySound("Bat Hit");
		ShowScore();
	}

	/// <summary>
	/// Called by every game's ball when it reaches the wicket; the owner's ball counts for both.
	/// </summary>
	public void Bowled()
	{
		if(_ball.photonView.isMine)
		{
			photonView.RPC("Out", PhotonTargets.All);
		}
	}

	[RPC]
	void Out()
	{
		wickets[innings] ++;
		ShowScore();
	}
	#endregion BATTING

	void ShowScore()
	{
		scoreLabel.text = batters[innings] + " " + runs[innings] + "-" + wickets[innings];
		oversLabel.text = overs + "." + balls + " overs";
	}

	/// <summary>
	/// The higher score wins; a tie is no win. Both games update their own player's stats: the
	/// winner gets the WinBonus runs and anyone else the LossScore.
	/// </summary>
	void EndMatch()
	{
		int mine = runs[battingFirst ? 0 : 1], theirs = runs[battingFirst ? 1 : 0];
		Player player = GameState.Instance.Player;
		player.TotalMatchesPlayed ++;
		player.TotalMultiplayerSixes += sixes;
		player.TotalWicketsTaken += wickets[battingFirst ? 1 : 0];
		string result = mine > theirs ? "You won!" : mine < theirs ? "You lost!" : "Match tied!";
		if(mine > theirs)
		{
			player.TotalWins ++;
		}
		GameplayVariables variables = _metadata.gameplayVariables;
		GameState.Instance.UpdateTotalScore(mine > theirs ? variables.WinBonus : variables.LossScore);
		Singleton<GameDataHandler>.Instance.UpdateGameStateOnServer();

		Dictionary<string, double> winsData = new Dictionary<string, double>();
		winsData.Add("TotalWins", player.TotalWins);
		Singleton<CaldeniaServerManager>.Instance.SaveUserStats(winsData, response => {
			if(!response.IsSuccess)
			{
				GameLogs.Log("total wins post fails : " + response.ErrorMessage);
			}
		});

		string text = result + "\n" + batters[0] + " " + runs[0] + "-" + wickets[0] + "\n" + batters[1] + " " + runs[1] + "-" + wickets[1];
		Singleton<PopupManager>.Instance.ShowPopup(PopupConstants.PopupType.OneButton, text, new KeyValuePair<string, EventDelegate.Callback>("Main Menu", GoToMainMenu));
	}

	/// <summary>
	/// Leaves the room and loads the menu on this game only.
	/// </summary>
	void GoToMainMenu()
	{
		HOTween.Kill();
		PhotonNetwork.LeaveRoom();
		Application.LoadLevel(0);
	}
}
