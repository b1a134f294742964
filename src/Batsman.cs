using UnityEngine;

public enum BATSMAN_ANIMATION_STATE
{
	idle,
	hit,
	slog
}

/// <summary>
/// Plays the batsman's animation state of the same name on his Animator.
/// </summary>
public class Batsman : MonoBehaviour
{
	public void SetState(BATSMAN_ANIMATION_STATE state)
	{
		GetComponent<Animator>().Play(state.ToString());
	}
}
