using UnityEngine;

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
/// The multiplayer match, driven by InGameUIHandler's buttons and MP_Ball.
/// </summary>
public class MultiplayerGameController : MonoBehaviour
{
	// The match logic is written with the multiplayer scene.

	public void SetCustomBallSpeed(float speed)
	{
	}

	public void SetCustomBallType(BallType ballType)
	{
	}

	public void Play(PlayType playType)
	{
	}

	public void Bowled()
	{
	}
}
