/*
 * Reads and writes player game-state documents in a remote storage service, all in the
 * SuperCricket01 store. Each method starts one request and returns results through its callback.
 */
using UnityEngine;
using Caldenia.Services;
using Newtonsoft.Json.Linq;
using System;

public class ServerManager : Singleton<ServerManager>
{
	static HttpProtocol httpProtocolForStorage = new HttpProtocol("http://203.0.113.10", "8875");
	static HttpProtocol httpProtocolForLeaderboards = new HttpProtocol(Caldenia.Services.Leaderboards.Configuration.HTTP_HOST, Caldenia.Services.Leaderboards.Configuration.HTTP_PORT);
	Storage storage = new Storage("YOUR_STORAGE_APP_ID","YOUR_STORAGE_API_KEY",httpProtocolForStorage);


	public void InsertNew(GameState gamestate, Action<InsertDocumentResponse> callback)
	{
		storage.InsertDocument("SuperCricket01","GameState",gamestate,callback);
	}
	public void SaveUserGameState(GameState gameState, Action<ServiceResponse> callback)
	{
		// The document id comes from GameState.Instance, not from the gameState argument, so both
		// must refer to the same state.
		storage.UpdateDocument("SuperCricket01","GameState",GameState.Instance.Id,gameState,callback);
	}
	public void GetUserGameState(string id, Action<FindDocumentResponse> callback)
	{
		storage.FindDocument("SuperCricket01","GameState",id,callback);
	}
	public void GetUserDefaultGameState(Action<FindDocumentsResponse> callback)
	{
		// The default state is the DefaultGameStateIOS document whose Player.Name equals
		// "Default".
		storage.FindDocuments("SuperCricket01","DefaultGameStateIOS","Player.Name","Default",callback);
	}
	public void CheckIfUserAlreadyExists(string username, Action<FindDocumentsResponse> callback)
	{
		storage.FindDocuments("SuperCricket01","GameState","Player.Name",username,callback);
	}
}
