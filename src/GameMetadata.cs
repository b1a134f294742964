/*
 * Holds the game's configuration lists (player skins, stadiums, in-app items, ball data and
 * gameplay variables) and indexes the skins, stadiums and in-app items by Name for lookup. The
 * lists arrive through the public setters, and PopulateDataToDictionary must run after they are
 * filled and before any Get...ByName call. Until then every lookup returns null. BallList is not
 * indexed here: the single-player controller reads it directly by a random index.
 */
using System.Collections.Generic;

public class GameMetadata
{
	public GameplayVariables gameplayVariables { get; set; }
	public List<PlayerSkin> PlayerSkins { get; set; }
	public List<Stadium> Stadiums { get; set; }
	public List<InApps> InApps { get; set; }
	public BowlingData[] BallList { get; set; }
	
	/// <summary>
	/// Empty until PopulateDataToDictionary copies the matching list into it.
	/// </summary>
	private Dictionary<string, PlayerSkin> PlayerSkinsDictionary;
	private Dictionary<string, Stadium> StadiumsDictionary;
	private Dictionary<string, InApps> InAppsDictionary;
	
	public GameMetadata ()
	{
		PlayerSkinsDictionary = new Dictionary<string, PlayerSkin>();
		StadiumsDictionary = new Dictionary<string, Stadium>();
		InAppsDictionary = new Dictionary<string, InApps>();
	}
	
	/// <summary>
	/// Not idempotent: the dictionaries are never cleared, so a second call throws on the first
	/// repeated name. Any null list throws, and so does a duplicate or null Name within one list.
	/// </summary>
	public void PopulateDataToDictionary()
	{
		foreach (PlayerSkin skin in this.PlayerSkins) 
		{
			PlayerSkinsDictionary.Add(skin.Name, skin);
		}
		
		foreach (Stadium stadium in this.Stadiums) 
		{
			StadiumsDictionary.Add(stadium.Name, stadium);
		}
		
		foreach (InApps inApp in this.InApps) 
		{
			InAppsDictionary.Add(inApp.Name, inApp);
		}
	}
	
	/// <summary>
	/// Returns null when the name is absent, since both exits return the same variable. A null name
	/// makes TryGetValue throw.
	/// </summary>
	public PlayerSkin GetPlayerSkinByName(string playerSkinName)
	{
		PlayerSkin skinSeleted = null;
		if(PlayerSkinsDictionary.TryGetValue(playerSkinName, out skinSeleted))
		{
			return skinSeleted;
		}
		
		return skinSeleted;
	}
	
	public Stadium GetStaidumByName(string stadium)
	{
		Stadium stadiumSelected = null;
		if(StadiumsDictionary.TryGetValue(stadium, out stadiumSelected))
		{
			return stadiumSelected;
		}
		
		return stadiumSelected;
	}
	
	public InApps GetInAppByName(string inAppName)
	{
		InApps inAppSelected = null;
		if(InAppsDictionary.TryGetValue(inAppName, out inAppSelected))
		{
			return inAppSelected;
		}
		
		return inAppSelected;
	}
}

public abstract class Item
{
	public int ID { get; set; }
	public string Name { get; set; }
	public string Description { get; set; }
	
	public int DaysOfPlay { get; set; }
	public int Price { get; set; }
}

public class PlayerSkin : Item
{
	public PlayerSkin ()
	{
	}
}

public class Stadium : Item
{
	/// <summary>
	/// Multiplies the raw match score at the end of a single-player game, so 1.0 leaves it
	/// unchanged.
	/// </summary>
	public float ScoreMult { get; set; }

	public Stadium ()
	{
	}
}

public class GameplayVariables
{
	public int WinBonus { get; set; }
	public int LossScore { get; set; }
    public int DailyBonus { get; set; }

	public GameplayVariables ()
	{
	}
}

public class BowlingData
{
	public string BallType { get; set; }
	/// <summary>
	/// Tween1 and Tween2 are passed to the ball's Bowl and summed for the delivery's end time.
	/// </summary>
	public float Tween1 { get; set; }
	public float Tween2 { get; set; }
	/// <summary>
	/// SweetSpot is the delay in seconds from the start of the delivery to the ideal hit time. The
	/// offsets are the half-widths of the scoring windows around that time.
	/// </summary>
	public float SweetSpot { get; set; }
	public float FourOffset { get; set; }
	public float TwoOffset { get; set; }
	public float SlogSixOffset { get; set; }
	public float SlogFourOffset { get; set; }
	
	public BowlingData ()
	{
	}
}

public class InApps
{
	public string Name { get; set; }
	public string ID { get; set; }
	public int Reward { get; set; }
	public float Price { get; set; }
	
	public InApps ()
	{
	}
}

public class BallDataModel
{
	public BallData[] ballList;
	public BallDataModel ()
	{
		
	}
}

public class BallData
{
	public string BallType { get; set; }
	public float Speed { get; set; }
	public float SweetSpot { get; set; }
	public float SixOffset { get; set; }
	public float FourOffset { get; set; }
	public float TwoOffset { get; set; }
	public float SlogSixOffset { get; set; }
	public float SlogFourOffset { get; set; }
	
	public BallData ()
	{
		
	}
}
