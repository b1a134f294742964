/*
 * Logs in with the username and a password kept in PlayerPrefs, then chains three server calls,
 * each started from the previous one's success callback: login, app metadata, then user data.
 * Metadata and game state are handed to GameDataHandler as JSON and the leaderboard service is
 * created before the caller's callback is invoked. Any failure logs the error message and stops
 * the chain, so the callback never runs.
 */
using UnityEngine;
using Caldenia.Services;
using Caldenia.Services.UserManagement;
using Caldenia.Services.Leaderboards;
using System;
public class AutoLogin : MonoBehaviour {

	System.Action _callBack;
	void Start () {
	
	}

	public void AutoLoginUser(System.Action callBack)
	{
		LoginUser ();
		_callBack = callBack;
	}
	void LoginUser()
	{
		// The password is generated from the username only on the first run; the flag key makes
		// every later run reuse the stored password.
		if (!PlayerPrefs.HasKey ("IsNewPasswordKey")) {
			PlayerPrefs.SetString("UserPasswordKey",GameUtils.GeneratePassword( PlayerPrefs.GetString("UsernameKey")));
			PlayerPrefs.SetString("IsNewPasswordKey","true");
		}
		Singleton<CaldeniaServerManager>.Instance.LoginUser( PlayerPrefs.GetString("UsernameKey"),  PlayerPrefs.GetString("UserPasswordKey"),LoginCallBack);
	}
	private void LoginCallBack(LoginUserResponse response)
	{
		if (response.IsSuccess)
		{
			//Get App MetaData
			GameLogs.Log("Version # : " +GameConfig.version,LogType.Normal);
			Singleton<CaldeniaServerManager>.Instance.GetAppMetadata(PlayerPrefs.GetString("UsernameKey"),PlayerPrefs.GetString("UserPasswordKey"),GameConfig.version,GetAppMetaDataCallBack);
			
		}
		else
		{
			GameLogs.Log("Error while authenticating user : " +response.ErrorMessage,LogType.Normal);
		}
	}
	private void GetAppMetaDataCallBack(MetaDataResponse response)
	{
		if(response.IsSuccess)
		{
			Singleton<GameDataHandler>.Instance.LoadMetaData(FGJson.ToJson(response.Data.userData));
			Singleton<CaldeniaServerManager>.Instance.GetUserData(PlayerPrefs.GetString("UsernameKey"),PlayerPrefs.GetString("UserPasswordKey"),GetUserDataCallBack);
			
		}
		else
		{
			GameLogs.Log("Error while retrieving metadata : " +response.ErrorMessage,LogType.Normal);
		}
	}
	private void GetUserDataCallBack(UserDataResponse respone)
	{
		if(respone.IsSuccess)
		{
			Singleton<GameDataHandler>.Instance.LoadGameState(FGJson.ToJson(respone.Data));
			Singleton<CaldeniaServerManager>.Instance.InitLeaderboardService();
			_callBack.Invoke();
		}
		else
		{
			GameLogs.Log("Error while retrieving gamestate : " +respone.ErrorMessage,LogType.Normal);
		}
	}
}
