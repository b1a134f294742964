/*
 * Lets callers change the crowd animator's playback speed, ignoring calls when no animator is
 * assigned.
 */
using UnityEngine;

public class StadiumController : MonoBehaviour
{
	public Animator _animator;
	
	public void ChangeCrowdAnimationSpeed(float speed)
	{
		if(_animator != null)
		{
			_animator.speed = speed;
		}
	}
}
