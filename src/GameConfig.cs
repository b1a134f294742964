/*
 * Holds the game's fixed settings: service credentials and collection names, ad zone identifiers,
 * chat and match limits, energy and toss parameters, timing delays, and the support email
 * template. Everything except version is const. The compiler copies const values into each call
 * site, so changing one means rebuilding the code that uses it.
 */
using UnityEngine;

/// <summary>
/// Script for all the Game Constants
/// </summary>
public static class GameConfig 
{
	public const string API_KEY = "YOUR_API_KEY";
	public const string API_SECRET = "YOUR_API_SECRET";
	public const string DATABASE = "SuperCricket01";
	public const string GAMESTATE_COLLECTION = "GameState";
	
	public const string CALDENIA_IOS_uADS_ID = "YOUR_IOS_UNITY_ADS_ID";
	public const string CALDENIA_ANDROID_uADS_ID = "YOUR_ANDROID_UNITY_ADS_ID";
	public const string GEO_ANDROID_uADS_ID = "YOUR_SECOND_ANDROID_UNITY_ADS_ID";
	public const string VIDEO_AD_uADS_ZONE = "defaultZone";
	public const string REWARDED_VIDEO_AD_uADS_ZONE = "rewardedVideoZone";

	/// <summary>
	/// Matches the literal resource name that FirstRunCheck passes to Resources.Load.
	/// </summary>
	public const string GAME_METADATA = "Metadata";
	public const string DEFAULT_GAMESTATE_COLLECTION = "DefaultGameStateIOS";

	public const string DEFAULT_STORE_ADDRESS = "https://play.google.com/store/apps/details?id=com.example.super.cricket.free";

	public const string FACEBOOK_APPID = "YOUR_FACEBOOK_APP_ID";
	public const string GAME_VERSION = "1.2";
	public const string DEFAULT_CONNECTION_SETTINGS = "1.0";

	public const string PHOTON_CHAT_APPID = "YOUR_PHOTON_CHAT_APP_ID";
	public const string DEFAULT_CHAT_CHANNEL = "DefaultChannelSC";
	public const int FETCH_CHAT_HISTORY_LENGTH = 25;
	public const int CHAT_HISTORY_LENGTH = 50;

	public const byte PLAY_OVERS = 1;
	public const int SINGLE_PLAYER_OVERS = 5;

	public const int PLAYER_LIVES = 5;
	public const int PLAYER_MAX_ENERGY = 10;
	public const int ENERGY_RECOVER_DELAY = 6;

	public const int TOSS_RANGE_MIN = 0;  
	public const int TOSS_RANGE_MAX = 10;
	public const int TOSS_DIVIDER = 5;

	public const float TOSS_TIME = 3f;
	public const float DELAY_AFTER_TOSS = 5f;
	public const float MID_MATCH_DELAY = 5f;
	public const float BEST_PING = 1500;

	//Email Support
	public const string SUPPORT_EMAIL_ID = "support@supercricket.example";
	public const string SUPPORT_EMAIL_SUBJECT = "Super Cricket | Support";
	/// <summary>
	/// string.Format fills {0} to {4} in this order: UTC time, game version, user name, device type
	/// and OS version. The marker line separates what the user writes from the generated details.
	/// </summary>
	public const string SUPPORT_EMAIL_BODY = "Hey,\nWhat's in your mind?\r\n\n--- Don't write/remove content below ---\nUTC Time: {0}\nGame Version: {1}\nUser Name: {2}\nDevice Type: {3}\nOS Version: {4}";

	/// <summary>
	/// Unlike GAME_VERSION, this is a mutable static float that is read at run time and can change
	/// while the game runs.
	/// </summary>
	public static float version = 1.5f;
}
