using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Loads the metadata and the game state, keeps the state on this device and on the server, and
/// works out the energy won back while the game was closed.
/// </summary>
public class GameDataHandler : Singleton<GameDataHandler>
{
	const string GAME_STATE_KEY = "GameStateKey";

	public GameMetadata MetaData { get; private set; }

	/// <summary>
	/// When energy was last lost or won back; the next point is due RemainingTime after it.
	/// </summary>
	public DateTime LastEnergyLossTime { get; private set; }
	public TimeSpan RemainingTime = TimeSpan.FromMinutes(GameConfig.ENERGY_RECOVER_DELAY);

	public void LoadMetaData(string json)
	{
		MetaData = JsonConvert.DeserializeObject<GameMetadata>(json);
		MetaData.PopulateDataToDictionary();
	}

	/// <summary>
	/// Fills GameState.Instance from the json, replacing its player and lists.
	/// </summary>
	public void LoadGameState(string json)
	{
		JsonConvert.PopulateObject(json, GameState.Instance, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
	}

	/// <summary>
	/// Loads a new player's state from Resources; saveOnServer also saves it as the user's data.
	/// </summary>
	public void GetDefaultGameState(bool saveOnServer, Action callback)
	{
		TextAsset asset = Resources.Load("DefaultGameState") as TextAsset;
		LoadGameState(asset.ToString());
		Loaded(saveOnServer, callback);
	}

	/// <summary>
	/// Loads the state kept on this device by UpdateGameStateOnServer.
	/// </summary>
	public void GetMyGameState(bool saveOnServer, Action callback)
	{
		LoadGameState(PlayerPrefs.GetString(GAME_STATE_KEY));
		Loaded(saveOnServer, callback);
	}

	void Loaded(bool saveOnServer, Action callback)
	{
		if(saveOnServer)
		{
			UpdateGameStateOnServer();
		}
		callback();
	}

	/// <summary>
	/// Keeps the state on this device, then saves it as the signed-in user's data.
	/// </summary>
	public void UpdateGameStateOnServer()
	{
		JObject data = JObject.FromObject(GameState.Instance);
		PlayerPrefs.SetString(GAME_STATE_KEY, data.ToString(Formatting.None));
		Singleton<CaldeniaServerManager>.Instance.SaveUserData(PlayerPrefs.GetString("UsernameKey"), PlayerPrefs.GetString("UserPasswordKey"), data, (response) =>
		{
			if(!response.IsSuccess)
			{
				GameLogs.Log("Error while saving gamestate : " + response.ErrorMessage, LogType.Error);
			}
		});
	}

	/// <summary>
	/// Stores the energy and when it was lost or won back. At full energy nothing is due, so the
	/// time is cleared.
	/// </summary>
	public void SetLastEnergyTime(DateTime time, int energy)
	{
		LastEnergyLossTime = time;
		PlayerPrefs.SetInt("PlayerEnergyKey", energy);
		if(energy >= GameConfig.PLAYER_MAX_ENERGY)
		{
			PlayerPrefs.DeleteKey("TimeStampKey");
		}
		else
		{
			PlayerPrefs.SetString("TimeStampKey", time.Ticks.ToString());
		}
	}

	/// <summary>
	/// A new player starts full. Otherwise one point comes back for each ENERGY_RECOVER_DELAY
	/// minutes since the stored time, up to the maximum, and the stored time moves on by the
	/// points given. The menu reads PlayerEnergyKey next.
	/// </summary>
	public void UpdatePlayerEnergy()
	{
		if(!PlayerPrefs.HasKey("PlayerEnergyKey"))
		{
			PlayerPrefs.SetInt("PlayerEnergyKey", GameConfig.PLAYER_MAX_ENERGY);
		}
		if(PlayerPrefs.HasKey("TimeStampKey"))
		{
			DateTime lastTime = new DateTime(long.Parse(PlayerPrefs.GetString("TimeStampKey")), DateTimeKind.Utc);
			// A clock set back gives no points, rather than taking some away.
			int points = Math.Max(0, (int)((DateTime.UtcNow - lastTime).TotalMinutes / GameConfig.ENERGY_RECOVER_DELAY));
			int energy = Math.Min(PlayerPrefs.GetInt("PlayerEnergyKey") + points, GameConfig.PLAYER_MAX_ENERGY);
			SetLastEnergyTime(lastTime.AddMinutes(points * GameConfig.ENERGY_RECOVER_DELAY), energy);
			RemainingTime = TimeSpan.FromMinutes(GameConfig.ENERGY_RECOVER_DELAY);
		}
	}
}
