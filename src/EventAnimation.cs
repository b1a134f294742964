using UnityEngine;

public enum EVENT_ANIMATION_STATE
{
	six,
	four,
	Out
}

/// <summary>
/// Plays the six, four or out animation of the same name on its Animator.
/// </summary>
public class EventAnimation : MonoBehaviour
{
	public void SetState(EVENT_ANIMATION_STATE state)
	{
		GetComponent<Animator>().Play(state.ToString());
	}
}
