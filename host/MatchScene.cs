/*
 * Builds the multiplayer match scene in code. The field is laid out first, and its batsman and
 * path prefabs are handed to the game controller, along with the ball and the score labels. The UI
 * handler and the controller are then given references to each other. The toss, batting and
 * bowling panels are built under the UI root, and each button is bound straight to a UI handler
 * method.
 */
using System.Linq;
using UnityEngine;
using static Widgets;

/// <summary>
/// Scene 2, a multiplayer match, as the editor holds it: the field of scene 1 (markers, batsman and
/// wicket triggers, event animation, path prefabs), the ball with its PhotonView, the controller
/// with its own PhotonView, and the match controls of InGameUIHandler with the toss panel.
/// </summary>
public static class MatchScene
{
	public static void Build()
	{
		// The field has to exist first, because the ball is placed at the object tagged StartPos.
		// With no such object, FindGameObjectWithTag gives null and reading its transform throws.
		Batsman batsman = InningsScene.Pitch(out SpriteRenderer wicket, out GameObject[] paths);

		var ball = Root<MP_Ball>("Ball");
		ball.tag = "Ball";
		ball.transform.position = GameObject.FindGameObjectWithTag("StartPos").transform.position;
		ball.gameObject.AddComponent<CircleCollider2D>().radius = 0.25f;
		// Fixed view IDs (ball 2, controller 1) make every player's copy of the scene agree, since
		// network messages find a view by its viewID.
		ball.gameObject.AddComponent<PhotonView>().viewID = 2;
		ball.gameObject.SetActive(true);

		var controller = Root<MultiplayerGameController>("GameController");
		controller.gameObject.AddComponent<PhotonView>().viewID = 1;
		controller._ball = ball;
		controller._batsman = batsman;
		controller._pathPrefabs = paths;
		controller.scoreLabel = Label(controller.gameObject, "Score");
		controller.oversLabel = Label(controller.gameObject, "Overs");

		var ui = Root<InGameUIHandler>("UI Root");
		GameObject p = ui.gameObject;
		ui._gameController = controller;
		controller._uiHandler = ui;

		GameObject toss = Child(p, "Toss", false);
		var tossUI = toss.AddComponent<TossUIHandler>();
		UILabel ready = Label(toss, "Ready");
		ready.enabled = false;
		UISprite coin = Add<UISprite>(toss, "Coin");
		coin.spriteName = "coin00";
		var flip = coin.gameObject.AddComponent<UISpriteAnimation>();
		// The frame names run from coin00 to coin17: Range(0, 18) gives 0 to 17, and the "00"
		// format pads each number to two digits, so 5 becomes coin05. The first frame matches the
		// still sprite set above.
		flip.frames = Enumerable.Range(0, 18).Select(i => "coin" + i.ToString("00")).ToList();
		flip.enabled = false;
		Set(tossUI, "_playersLabel", Label(toss, "Players"), "_readyLabel", ready, "_coinSprite", coin, "_coinAnimation", flip);

		GameObject batting = Child(p, "Batting", false);
		Button(batting, "Hit", "Hit", ui.HitPressed);
		Button(batting, "Slog", "Slog", ui.SlogPressed);

		GameObject bowling = Child(p, "Bowling", false);
		GameObject types = Child(bowling, "BallType");
		Button(types, "Short", "Short", ui.ShortPressed);
		Button(types, "Good", "Good", ui.GoodPressed);
		Button(types, "Yorker", "Yorker", ui.YorkerPressed);
		Button(types, "FullToss", "Full Toss", ui.FullTossPressed);
		GameObject speed = Child(bowling, "BallSpeed", false);
		UISlider speedBar = Add<UISlider>(speed, "Speed");
		Button(speed, "Bowl", "Bowl", ui.BowlPressed);

		Set(ui, "_bowlingPanel", bowling, "_battingPanel", batting, "_ballTypePanel", types, "_ballSpeedPanel", speed,
		    "_tossScreenPanel", toss, "_tossScreenUI", tossUI, "_ballSpeedSlider", speedBar,
		    "LatencySlider", Add<UISlider>(p, "Latency"), "PingValue", Label(p, "Ping"));
		// The controller and the UI root are switched on only here, after every field above has
		// been set.
		controller.gameObject.SetActive(true);
		ui.gameObject.SetActive(true);
	}
}
