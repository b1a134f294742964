/*
 * Has two static helpers. One turns a username into a string of digits. The other tracks a
 * once-a-day reward through PlayerPrefs timestamps, stored as UTC tick strings.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// A utility class for us
/// </summary>
public static class GameUtils 
{
	#region Passwords
	/// <summary>
	/// Generates the password from the given username.
	/// </summary>
	/// <returns>The password generated</returns>
	/// <param name="username">The Username</param>
	public static string GeneratePassword(string username)
	{
		string passwordValue = string.Empty;
		
		for (int i = 0; i < username.Length; i++) 
		{
			// Each character code plus three times its index, mod 50, is appended as decimal text.
			// For "ab": 97%50 is 47, and (98+3)%50 is 1, giving "471". An empty name gives an
			// empty string.
			long val = (username[i]+(i*3))%50;
			passwordValue += val;
		}
		
		return passwordValue;
	}

	#endregion
	#region Daily Rewards

	public static bool HasDailyReward()
	{
		if (!PlayerPrefs.HasKey("DailyRewardTimeKey"))
		{
			// The first call stores a time one day back, so the reward is available at once and
			// stays due until it is claimed.
			PlayerPrefs.SetString("DailyRewardTimeKey", System.DateTime.UtcNow.AddDays(-1).Ticks.ToString());
			return true;
		}

		string dateTimeKey = PlayerPrefs.GetString("DailyRewardTimeKey");
		// long.Parse throws if the stored value is not a number.
		long dateTicks = long.Parse(dateTimeKey);
		System.DateTime dailyRewardTime = new System.DateTime(dateTicks);
		System.DateTime dateTimeNow = System.DateTime.UtcNow;
		System.TimeSpan timeDifference = dateTimeNow - dailyRewardTime;

		if (PlayerPrefs.GetString("DailyRewardClaimedKey", "false").Equals("true"))
		{
			if (timeDifference.TotalDays < 1)
			{
				return false;
			}
		}
		
		// The reward is due once at least one full day has passed since the stored time.
		return timeDifference.TotalDays >= 1;
	}

	public static void DailyRewardClaimed()
	{
		PlayerPrefs.SetString("DailyRewardClaimedKey", "true");
		// Storing the claim time restarts the one-day wait.
		PlayerPrefs.SetString("DailyRewardTimeKey", System.DateTime.UtcNow.Ticks.ToString());
	}

	#endregion
}
