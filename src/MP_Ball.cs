/*
 * Bowls a networked ball along two scene paths, then sends it to a scoring target when it meets
 * the batsman, or plays the out reaction when it hits the wicket. Only the owning client
 * (photonView.isMine) moves the ball and sends RPCs, while the RPC methods play sounds, set the
 * event animation and speed up the crowd on every client. Start must run before Bowl, since it
 * finds the start point, targets and controllers. The public hit flags choose the outcome and are
 * cleared after each delivery.
 */
using UnityEngine;
using Holoville.HOTween;

public class MP_Ball : Photon.MonoBehaviour
{
	public delegate void BowlEventDelegate ();
	public event BowlEventDelegate BowlEvent;

	public Vector3 sixer, four, two;

	public GameObject Path1, Path2;

	private GameObject StartPos;

	public bool sixHit, fourHit, twoHit;

	Sequence ballSequence;

	public EventAnimation _eventAnimation;
	public StadiumController _stadiumController;

	private string AudioLanguage;

	void Start ()
	{
		StartPos = GameObject.FindGameObjectWithTag ("StartPos");
		sixer = GameObject.FindGameObjectWithTag ("Six").transform.position;
		four = GameObject.FindGameObjectWithTag ("Four").transform.position;
		two = GameObject.FindGameObjectWithTag ("Two").transform.position;
		_eventAnimation = FindObjectOfType<EventAnimation> ().GetComponent<EventAnimation> ();
		_stadiumController = FindObjectOfType<StadiumController> ().GetComponent<StadiumController> ();
		AudioLanguage = PlayerPrefs.GetString ("AudioLanguage");
	}

	public void ReadyToBowl (float tween1, float tween2)
	{
		Bowl (tween1, tween2);
	}

	public void Bowl (float tween1, float tween2)
	{
		if (photonView.isMine) {
			gameObject.transform.localPosition = StartPos.transform.position;
			Path1 = GameObject.Find ("Path1");
			Path2 = GameObject.Find ("Path2");

			var firstMove = HOTween.To (gameObject.transform,
				          tween1,
				          new TweenParms ()
					          .Prop ("position", Path1.GetComponent<Holoville.HOTween.Path.HOPath> ().MakePlugVector3Path (), true)
						          .Ease (EaseType.Linear)
			          );

			var secondMove = HOTween.To (gameObject.transform,
				                tween2,
				                new TweenParms ()
					                .Prop ("position", Path2.GetComponent<Holoville.HOTween.Path.HOPath> ().MakePlugVector3Path (), true)
						                .Ease (EaseType.Linear)
			                );
			// The sequence's OnComplete calls PostThrow, so a delivery ended early through
			// Complete in PostHit still runs the post-delivery step.
			ballSequence = new Sequence (new SequenceParms () //create a sequence
				.OnComplete (PostThrow)
			);
			ballSequence.Append (firstMove) //add item1
				.Append (secondMove); //add item2

			ballSequence.Play ();
		}
	}

	void PostThrow ()
	{
		sixHit = false;
		fourHit = false;
		twoHit = false;

		// After the delay, crowd speed returns to 1 from the 2 set by the RPCs, and BowlEvent is
		// raised.
		this.PerformActionWithDelay (1, () => {
			_stadiumController.ChangeCrowdAnimationSpeed (1);
			BowlEvent.Invoke ();
		});
	}

	/// <summary>
	/// Flags are checked in the order six, four, two, so if several are set the six wins; with none
	/// set the ball keeps following its path.
	/// </summary>
	void OnTriggerEnter2D (Collider2D other)
	{
		if (other.gameObject.tag == "Batsman") {
			if (sixHit) {
				GoSix ();
			} else if (fourHit) {
				GoFour ();
			} else if (twoHit) {
				GoTwo ();
			}
		}

		// Bowled runs on every client whose ball enters the wicket trigger, but only the owner
		// sends the out RPC.
		if (other.gameObject.tag == "Wicket") {
			if (photonView.isMine) {
				gameObject.GetPhotonView ().RPC ("PlayOutAnimation", PhotonTargets.All);
			}
			FindObjectOfType<MultiplayerGameController> ().Bowled ();
		}
	}

	public void GoSix ()
	{
		if (photonView.isMine) {
			gameObject.GetPhotonView ().RPC ("PlaySixAnimation", PhotonTargets.All);
			// Disabling the sequence holds the delivery path while a separate half-second tween
			// carries the ball to the target; PostHit re-enables and completes it so PostThrow
			// still runs.
			ballSequence.enabled = false;
			HOTween.To (gameObject.transform,0.5f,new TweenParms ().Prop ("position", sixer).Ease (EaseType.Linear).OnComplete (PostHit));
		}
		Debug.Log ("Sixer");
	}

	public void GoFour ()
	{
		if (photonView.isMine) {
			gameObject.GetPhotonView ().RPC ("PlayFourAnimation", PhotonTargets.All);
			ballSequence.enabled = false;
			HOTween.To (gameObject.transform, 0.5f, new TweenParms ().Prop ("position", four).Ease (EaseType.Linear).OnComplete (PostHit));
		}
		Debug.Log ("Four");
	}

	public void GoTwo ()
	{
		if (photonView.isMine) {
			gameObject.GetPhotonView ().RPC ("PlayTwoSound", PhotonTargets.All);
			ballSequence.enabled = false;
			HOTween.To (gameObject.transform,0.5f,new TweenParms ().Prop ("position", two).Ease (EaseType.Linear).OnComplete (PostHit));
		}
		Debug.Log ("Two");
	}

	void PostHit ()
	{
		if (photonView.isMine) {
			ballSequence.enabled = true;
			ballSequence.Complete ();
		}
	}

	[RPC]
	public void	PlaySixAnimation ()
	{
		// The clip name is the audio language prefix read in Start followed by the event name, for
		// example that prefix followed by "Six".
		MasterAudio.PlaySound (AudioLanguage + "Six");
		MasterAudio.PlaySound ("Crowd Cheer");
		_eventAnimation.SetState (EVENT_ANIMATION_STATE.six);
		_stadiumController.ChangeCrowdAnimationSpeed (2);
	}

	[RPC]
	public void PlayFourAnimation ()
	{
		MasterAudio.PlaySound (AudioLanguage + "Four");
		MasterAudio.PlaySound ("Crowd Cheer");
		_eventAnimation.SetState (EVENT_ANIMATION_STATE.four);
		_stadiumController.ChangeCrowdAnimationSpeed (2);
	}

	[RPC]
	public void PlayOutAnimation ()
	{
		MasterAudio.PlaySound (AudioLanguage + "Out");
		MasterAudio.PlaySound ("Crowd Cheer");
		_eventAnimation.SetState (EVENT_ANIMATION_STATE.Out);
		_stadiumController.ChangeCrowdAnimationSpeed (2);
	}

	[RPC]
	public void PlayTwoSound ()
	{
		MasterAudio.PlaySound (AudioLanguage + "Two");
		_stadiumController.ChangeCrowdAnimationSpeed (2);
	}
}
