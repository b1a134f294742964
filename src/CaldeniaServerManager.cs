/*
 * Wraps the user-management and leaderboard services behind one singleton so screens pass
 * credentials and callbacks without holding service objects. Each method forwards to a service
 * call, and results come back through the given callback. The user-management service is built in
 * Start. The leaderboard service exists only after InitLeaderboardService, which the login chain
 * calls once user data has loaded.
 */
using UnityEngine;
using Caldenia.Services;
using System;
using Caldenia.Services.UserManagement;
using Caldenia.Services.Leaderboards;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class CaldeniaServerManager : Singleton<CaldeniaServerManager>
{
	Protocol httpProtocol = Protocol.HTTP;
	UserManagementService userManagement = null;
	LeaderboardsService leaderboard;
	/// <summary>
	/// Both services are built with this same key, app id and HTTP protocol.
	/// </summary>
	string DEFAULT_API_KEY = "YOUR_API_KEY";
	int DEFAULT_APP_ID = 0;

	protected override void Start ()
	{
		base.Start ();
		// Keeps the device screen from dimming while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		userManagement = new UserManagementService (DEFAULT_API_KEY, DEFAULT_APP_ID, httpProtocol);
	}
	
	
	public void RegisterNewUser (string username, string password, string email, Action<RegisterUserResponse> callback)
	{
		userManagement.RegisterUser(username,password,email,callback);
	}
	
	public void LoginUser (string username, string password, Action<LoginUserResponse> callback)
	{
		// Only the username is logged, not the password.
		GameLogs.Log("@login : "+username ,LogType.Normal);
		userManagement.LoginUser(username,password,callback);
	}
	public void GetUserAccountInfo(string username, string password, Action<AccountInfoResponse> callback)
	{
		userManagement.GetAccountInfo(username,password,callback);
	}
	public void SaveUserData(string username, string password, JObject data, Action<UserManagementResponse> callback)
	{
		userManagement.SaveUserData(username,password,data,callback);
	}
	public void GetUserData(string username, string password, Action<UserDataResponse> callback)
	{
		userManagement.GetUserData(username,password,callback);
	}
	public void InitUserWithDefaults(string username, string password,Action<InitUserWithDefaultDataResponse> callback)
	{
		GameLogs.Log("Leader board init",LogType.Normal);
		userManagement.InitUserWithDefaultData(username,password,callback);
	}
	public void GetAppDefaultData(string username, string password,Action<DefaultDataResponse> callback)
	{
		userManagement.GetAppDefaultData(username,password,callback);
	}
	public void GetAppMetadata(string username,string password,float version,Action<MetaDataResponse> callback)
	{
		userManagement.GetAppMetaData(username,password,version,callback);
	}
	/// <summary>
	/// Each call replaces any existing leaderboard instance with a new one.
	/// </summary>
	public void InitLeaderboardService()
	{
		leaderboard = new LeaderboardsService(DEFAULT_API_KEY,DEFAULT_APP_ID,httpProtocol);
	}
	/// <summary>
	/// Leaderboard calls made for the player read the username and password from the same
	/// PlayerPrefs keys the login flow writes, rather than taking them as arguments.
	/// </summary>
	public void SaveUserStats(Dictionary<string,double> userstats, Action<LeaderboardResponse> callback)
	{
		leaderboard.SaveUserStats(PlayerPrefs.GetString("UsernameKey"),PlayerPrefs.GetString("UserPasswordKey"),userstats,callback);
	}
	public void GetTopNUsersStats(string statsName ,long start ,long limit, Action<RankingsResponse> callback)
	{
		// Until InitLeaderboardService has run, this request is skipped and the callback is never
		// called.
		if (leaderboard != null) {
						leaderboard.GetLeaderBoard (statsName, start, limit, callback);
				}
	}
	
	public void GetUserStats(Action<RankingResponse> callback)
	{
		leaderboard.GetUserStats(PlayerPrefs.GetString("UsernameKey"),PlayerPrefs.GetString("UserPasswordKey"),string.Empty,callback);
	}
	public void GetLeaderboardAroundCurrentUser(string statName ,Action<RankingsResponse> callback)
	{
		leaderboard.GetLeaderBoardAroundCurrentUser(PlayerPrefs.GetString("UsernameKey"),PlayerPrefs.GetString("UserPasswordKey"),statName,callback);
		
	}
}
