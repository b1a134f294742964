using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The player's saved state, in the shape of Resources/DefaultGameState.json. Energy is kept on
/// this device only, so it is not serialized.
/// </summary>
public class GameState
{
	/// <summary>
	/// Loading a state fills this same object, so subscribers to its events stay attached.
	/// </summary>
	public static readonly GameState Instance = new GameState();

	public string Id { get; set; }
	public Player Player { get; set; }
	public string CurrentSkin { get; set; }
	public string CurrentStadium { get; set; }

	/// <summary>
	/// Raised when the score changes through UpdateTotalScore or ChangeScore.
	/// </summary>
	public event Action _valueChangedEvent;
	/// <summary>
	/// Raised on every set, even to the same value.
	/// </summary>
	public event Action OnEnergyChanged;

	private int _playerEnergy;

	[JsonIgnore]
	public int PlayerEnergy
	{
		get
		{
			return _playerEnergy;
		}
		set
		{
			_playerEnergy = value;
			// Stored at once, so energy won from an ad or a purchase outlives the screen.
			PlayerPrefs.SetInt("PlayerEnergyKey", value);
			if(OnEnergyChanged != null)
			{
				OnEnergyChanged();
			}
		}
	}

	public void UpdateTotalScore(int runs)
	{
		ChangeScore(Player.TotalScore + runs);
	}

	public void ChangeScore(int totalScore)
	{
		Player.TotalScore = totalScore;
		if(_valueChangedEvent != null)
		{
			_valueChangedEvent();
		}
	}
}
