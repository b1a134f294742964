/*
 * Runs the toss display. FlipCoin starts the coin animation. CoinTossed starts a coroutine that
 * checks the sprite every 0.01 s and stops the animation when it shows the face for the result,
 * then displays a batting or bowling ready message. FlipCoin must run first, because the check
 * only ends when the animation reaches that frame.
 */
using UnityEngine;
using System.Collections;

public class TossUIHandler : MonoBehaviour {

	[SerializeField]
	private UILabel _playersLabel;

	[SerializeField]
	private UILabel _readyLabel;

	[SerializeField]
	private UISprite _coinSprite;

	[SerializeField]
	private UISpriteAnimation _coinAnimation;

	/// <summary>
	/// Names of the coin animation frames that count as each face.
	/// </summary>
	private string BATTING_SIDE = "coin00";
	private string BOWLING_SIDE = "coin17";

	// Use this for initialization
	void Start () 
	{

	}

	public void SetPlayers(string players)
	{
		_playersLabel.text = players;
	}

	public void FlipCoin()
	{
		_coinAnimation.enabled = true;
	}

	public void CoinTossed(bool isBatting)
	{
		StartCoroutine(StopCoin(isBatting));
	}

	private IEnumerator StopCoin(bool isBatting)
	{
		// The loop ends only when the sprite shows the target frame; if the animation is disabled,
		// it keeps checking.
		while (true) 
		{
			yield return new WaitForSeconds(0.01f);

			if (isBatting) 
			{
				if (_coinSprite.spriteName.Equals (BATTING_SIDE)) {
					_coinAnimation.enabled = false;
					_readyLabel.text = string.Format ("{0} ... Get Ready!", "Batting");
					_readyLabel.enabled = true;		

					break;
				}
			}
			else
			{
				if (_coinSprite.spriteName.Equals (BOWLING_SIDE)) {
					_coinAnimation.enabled = false;
					_readyLabel.text = string.Format ("{0} ... Get Ready!",  "Bowling");
					_readyLabel.enabled = true;	
					break;
				}
			}
		}
	}

}
