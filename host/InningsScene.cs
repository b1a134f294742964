using Holoville.HOTween;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static Widgets;

/// <summary>
/// Scene 1, a single-player innings, as the editor holds it: the pitch with its markers, batsman,
/// wicket and event animation, the ball and path prefabs, a stadium prefab for every stadium, and
/// the UI root with the game, tutorial, pause and score panels. The ad listeners come from scene 0.
/// </summary>
public static class InningsScene
{
	// The pitch runs down y. The ball is released at y 30 and pitches at its type's point (see
	// BallPath), then enters the batsman's trigger (y -1..1) at y 1.25 and the wicket's (y -4..-2) at
	// y -1.75, and ends at y -4.5, clear of both. The pitching points make every BallList ball
	// reach the batsman at least 0.05 s after its widest window (two, or slog four) closes, so a
	// swing inside it has set the ball's flag.
	const float Release = 30, End = -4.5f;

	public static void Build()
	{
		Batsman batsman = Pitch(out SpriteRenderer wicket, out GameObject[] paths);

		var ball = Prefab<SP_Ball>("Ball");
		ball.tag = "Ball";
		ball.transform.position = new Vector3(0, Release);
		Trigger<CircleCollider2D>(ball.gameObject).radius = 0.25f;

		var game = Root<SinglePlayerGameController>("GameController");
		game._ballPrefab = ball.gameObject;
		game._shortPrefab = paths[0];
		game._goodPrefab = paths[1];
		game._yorkerPrefab = paths[2];
		game._fullTossPrefab = paths[3];
		game._batsman = batsman;
		game._wicket = wicket;
		game._wicketNormal = new Sprite { name = "WicketNormal" };
		game._wicketHit = new Sprite { name = "WicketHit" };

		var ui = new GameObject("UI Root");
		ui.SetActive(false);
		GameObject p = game._gamePanel = Child(ui, "Game");
		game.playerNameLabel = Label(p, "PlayerName");
		game.inGameScoreLabel = Label(p, "Score", "0-0");
		game.oversLabel = Label(p, "Overs", "0.0 overs");
		game.hintLabel = Label(p, "Hint");
		game.wickets = Faces(p, "Wickets");
		game.crosses = Faces(p, "Crosses");
		Button(p, "Hit", "Hit", game.Hit);
		Button(p, "Slog", "Slog", game.Slog);
		Button(p, "Pause", "Pause", game.PauseGame);
		game.volumeButton = Button(p, "Volume", null, game.VolumeToggle);
		game.volumeButton.gameObject.AddComponent<UISprite>();
		game.volumeButton.normalSprite = "VolumeUpButton";
		game.Timer = Add<UISprite>(p, "Timer");
		game.Timer.spriteName = "Timer";
		game.TimerHand = Child(game.Timer.gameObject, "TimerHand");
		var hand = game.TimerHand.AddComponent<TweenRotation>();
		hand.enabled = false;
		hand.to = new Vector3(0, 0, -360);
		hand.duration = 3;
		hand.onFinished.Add(new EventDelegate(game.HideTimerAndBowl));

		p = game.BattingTutorial = Child(ui, "BattingTutorial", false);
		Label(p, "Text", "Tap Hit to drive the ball or Slog to loft it, just as it reaches you.");
		Button(p, "Play", "Play", game.OnBattingTutorialComplete);

		p = game._pauseScreen = Child(ui, "Paused", false);
		Label(p, "Title", "Paused");
		Button(p, "Resume", "Resume", game.ResumeGame);
		Button(p, "Home", "Home", game.GoToMainMenu);

		p = game._scorePanel = Child(ui, "InningsOver", false);
		game.gameEndScoreLabel = Label(p, "Score");
		game.sixesLabel = Label(p, "Sixes");
		game.stadiumBonusLabel = Label(p, "StadiumBonus");
		game.characterBonusLabel = Label(p, "CharacterBonus");
		game.totalRunsLabel = Label(p, "TotalRuns");
		game.DoubleYourRewardLabel = Label(p, "DoubleYourReward", "Watch an ad to double your reward!");
		game.DoubleYourRewardLabel.gameObject.SetActive(false);
		game.WatchAdButton = Button(p, "WatchAd", "Watch Ad", game.WatchAd);
		game.WatchAdButton.gameObject.SetActive(false);
		Button(p, "PlayAgain", "Play Again", game.PlayAgain);
		Button(p, "Share", "Share", game.ShareScoreOnFB);
		Button(p, "Home", "Home", game.GoToMainMenu);

		ui.SetActive(true);
		game.gameObject.SetActive(true);
	}

	/// <summary>
	/// The pitch, shared with scene 2: markers, batsman, wicket, event animation, the stadium
	/// prefabs and the path prefabs in BallType order (Short, Good, Yorker, FullToss).
	/// </summary>
	public static Batsman Pitch(out SpriteRenderer wicket, out GameObject[] paths)
	{
		Marker("StartPos", 0, Release);
		Marker("Six", -10, 30);
		Marker("Four", 10, 20);
		Marker("Two", 5, 10);

		var batsman = Root<Batsman>("Batsman");
		batsman.tag = "Batsman";
		batsman.gameObject.AddComponent<Animator>();
		Trigger<BoxCollider2D>(batsman.gameObject).size = new Vector2(1, 2);
		batsman.gameObject.SetActive(true);

		wicket = Root<SpriteRenderer>("Wicket");
		wicket.tag = "Wicket";
		wicket.transform.position = new Vector3(0, -3);
		Trigger<BoxCollider2D>(wicket.gameObject).size = new Vector2(1, 2);
		wicket.gameObject.SetActive(true);

		new GameObject("EventAnimation", typeof(Animator), typeof(EventAnimation));

		var stadium = Prefab<StadiumController>("Stadium");
		stadium._animator = stadium.gameObject.AddComponent<Animator>();
		foreach (JToken s in JObject.Parse(Resources.Load("Metadata").ToString())["Stadiums"])
		{
			EngineHost.AddResource("Stadiums/" + s["Name"], stadium.gameObject);
		}
		paths = new[] { BallPath("Short", 18), BallPath("Good", 12), BallPath("Yorker", 8), BallPath("FullToss", 7) };
		return batsman;
	}

	static void Marker(string tag, float x, float y)
	{
		new GameObject(tag) { tag = tag }.transform.position = new Vector3(x, y);
	}

	static T Trigger<T>(GameObject go) where T : Collider2D
	{
		T collider = go.AddComponent<T>();
		collider.isTrigger = true;
		return collider;
	}

	// A ball type's path: Path1 from the release to the pitching point, Path2 on past the wicket.
	static GameObject BallPath(string type, float pitch)
	{
		GameObject path = EngineHost.Prefab(type);
		path.tag = "BallPath";
		Add<HOPath>(path, "Path1").waypoints.Add(new Vector3(0, pitch - Release));
		Add<HOPath>(path, "Path2").waypoints.Add(new Vector3(0, End - pitch));
		return path;
	}

	// Five faces in a row: the lives left, or the crosses that mark lives lost.
	static UISprite[] Faces(GameObject parent, string name)
	{
		GameObject row = Child(parent, name);
		var faces = new UISprite[5];
		for (int i = 0; i < faces.Length; i++)
		{
			faces[i] = Add<UISprite>(row, name + (i + 1));
		}
		return faces;
	}
}
