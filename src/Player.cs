/*
 * A plain record of a player's profile and career totals. The Skins count feeds the end-of-match
 * character bonus.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player
{
	public string Name { get; set; }
	public int TotalScore { get; set; }
	public int TotalMatchesPlayed { get; set; }
	public int TotalWins { get; set; }
	public int TotalMultiplayerSixes { get; set; }
	public int TotalWicketsTaken { get; set; }
	public int HighestScoreInSP { get; set; }
	public List<string> Skins { get; set; }
	public List<string> Stadiums { get; set; }
	
	public Player ()
	{
	}
}
