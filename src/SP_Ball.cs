/*
 * Moves the ball along two HOTween paths as one sequence and decides the outcome when it touches
 * the batsman or the wicket. A hit stops the sequence, tweens the ball to the matching target and
 * then completes the sequence, so PostThrow runs as it does for any other ball. The public sixHit,
 * fourHit and twoHit flags, which this class only clears, choose the shot.
 */
using UnityEngine;
using Holoville.HOTween;

public class SP_Ball : Photon.MonoBehaviour {

	public delegate void BowlEventDelegate();
	public event BowlEventDelegate BowlEvent;
	public Vector3 sixer, four, two;
	public GameObject Path1, Path2;
	private GameObject StartPos;
	public bool sixHit, fourHit, twoHit;
	private Sequence ballSequence;
	private SinglePlayerGameController _gameController;
	private string AudioLanguage;
	public EventAnimation _eventAnimation;
	public StadiumController _stadiumController;
	// Use this for initialization
	void Start() {
		StartPos = GameObject.FindGameObjectWithTag ("StartPos");
		sixer = GameObject.FindGameObjectWithTag ("Six").transform.position;
		four = GameObject.FindGameObjectWithTag ("Four").transform.position;
		two = GameObject.FindGameObjectWithTag ("Two").transform.position;
		_gameController = FindObjectOfType<SinglePlayerGameController>().GetComponent<SinglePlayerGameController>();
		_eventAnimation = FindObjectOfType<EventAnimation>().GetComponent<EventAnimation>();
		_stadiumController = FindObjectOfType<StadiumController>().GetComponent<StadiumController>();
		AudioLanguage = PlayerPrefs.GetString("AudioLanguage");
	}

	/// <summary>
	/// tween1 and tween2 are the durations of the two path legs; the second leg starts when the
	/// first ends.
	/// </summary>
	public void Bowl(float tween1, float tween2) {
		gameObject.transform.localPosition = StartPos.transform.position;
		Path1 = GameObject.Find ("Path1");
		Path2 = GameObject.Find ("Path2");
		// The true argument makes each path relative to where the ball is when that leg begins.
		Tweener firstMove = HOTween.To(gameObject.transform, tween1, new TweenParms().
		                               Prop("position", Path1.GetComponent<HOPath>().MakePlugVector3Path(), true)
		                               .Ease(EaseType.Linear));
		Tweener secondMove = HOTween.To(gameObject.transform, tween2, new TweenParms().
		                                Prop("position", Path2.GetComponent<HOPath>().MakePlugVector3Path(), true)
		                                .Ease(EaseType.Linear));
		ballSequence = new Sequence(new SequenceParms().OnComplete(PostThrow));
		ballSequence.Append(firstMove);
		ballSequence.Append(secondMove);
		ballSequence.Play();
	}

	private void PostThrow() {
		sixHit = false;
		fourHit = false;
		twoHit = false;
		// After two seconds, crowd speed is reset and BowlEvent is raised for the next delivery.
		this.PerformActionWithDelay(2.0f, () => {
			_stadiumController.ChangeCrowdAnimationSpeed(1);
			BowlEvent.Invoke();
		});
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject.tag == "Batsman") {
			// Priority is six, then four, then two; with no flag set, contact with the batsman
			// leaves the ball on its path.
			if (sixHit) {
				GoSix();
			}
			else if (fourHit) {
				GoFour();
			}
			else if (twoHit) {
				GoTwo();
			}
		}
		if (other.gameObject.tag == "Wicket") {
			_eventAnimation.SetState(EVENT_ANIMATION_STATE.Out);
			_gameController.Bowled();
			// Sound names are the stored AudioLanguage value with the event name appended, so each
			// language needs its own MasterAudio sounds.
			MasterAudio.PlaySound(AudioLanguage + "Out");
		}
	}

	public void GoSix() {
		// Disabling the sequence stops the path movement while the 0.5-second hit tween runs.
		ballSequence.enabled = false;
		_eventAnimation.SetState(EVENT_ANIMATION_STATE.six);
		_stadiumController.ChangeCrowdAnimationSpeed(2);
		MasterAudio.PlaySound(AudioLanguage + "Six");
		MasterAudio.PlaySound("Crowd Cheer");
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().
		           Prop("position", sixer)
		           .Ease(EaseType.Linear).OnComplete(PostHit));
		Debug.Log ("Sixer");
	}
	public void GoFour() {
		ballSequence.enabled = false;
		_eventAnimation.SetState(EVENT_ANIMATION_STATE.four);
		_stadiumController.ChangeCrowdAnimationSpeed(2);
		MasterAudio.PlaySound(AudioLanguage + "Four");
		MasterAudio.PlaySound("Crowd Cheer");
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().
		           Prop("position", four)
		           .Ease(EaseType.Linear).OnComplete(PostHit));
		Debug.Log ("Four");
	}
	/// <summary>
	/// Unlike six and four, this plays no event animation or crowd cheer.
	/// </summary>
	public void GoTwo() {
		ballSequence.enabled = false;
		_stadiumController.ChangeCrowdAnimationSpeed(2);
		MasterAudio.PlaySound(AudioLanguage + "Two");
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().
		           Prop("position", two)
		           .Ease(EaseType.Linear).OnComplete(PostHit));
		Debug.Log ("Two");
	}

	private void PostHit() {
		// Re-enabled so Complete can finish the sequence, whose OnComplete handler is PostThrow.
		ballSequence.enabled = true;
		ballSequence.Complete();
	}
}
