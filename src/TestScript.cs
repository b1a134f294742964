/*
 * Debug helper that puts the batsman into the hit animation state.
 */
using UnityEngine;

public class TestScript : MonoBehaviour
{
	public Batsman _batsman;
	public void Hit()
	{
		Debug.Log("Hit");
		_batsman.SetState(BATSMAN_ANIMATION_STATE.hit);
	}
}
