/*
 * Fills one leaderboard row's three labels with rank, name and score text that is already
 * formatted.
 */
using UnityEngine;

public class LeaderboardItem : MonoBehaviour
{
		public UILabel Rank;
		public UILabel PlayerName;
		public UILabel HighScore;

		public void SetItemData(string rank, string name, string highscore)
		{
				PlayerName.text = name;
				HighScore.text = highscore;
				this.Rank.text = rank;
		}
}
