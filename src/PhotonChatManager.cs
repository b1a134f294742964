using System;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

public enum ChatStatus
{
	Connected,
	Connecting,
	Disconnected
}

/// <summary>
/// The players' chat: connects as the player to the game's chat channel with its recent history,
/// sends the player's messages and passes on every message that arrives.
/// </summary>
public class PhotonChatManager : Singleton<PhotonChatManager>, IChatClientListener
{
	public event Action<ChatStatus> ChatConnectionStatus;
	public event Action<string, string> MessageReceived;

	private ChatStatus _currentChatStatus = ChatStatus.Disconnected;
	private ChatClient _chatClient;

	public ChatStatus CurrentChatStatus
	{
		get
		{
			return _currentChatStatus;
		}
		private set
		{
			_currentChatStatus = value;
			if(ChatConnectionStatus != null)
			{
				ChatConnectionStatus(value);
			}
		}
	}

	public void Connect()
	{
		// Not raised as a change: the menu hides its "Trying to reconnect" popup on every change.
		_currentChatStatus = ChatStatus.Connecting;
		_chatClient = new ChatClient(this);
		_chatClient.Connect(GameConfig.PHOTON_CHAT_APPID, GameConfig.GAME_VERSION, GameState.Instance.Player.Name);
	}

	void Update()
	{
		if(_chatClient != null)
		{
			_chatClient.Service();
		}
	}

	public void SendChatMessage(string message)
	{
		_chatClient.PublishMessage(GameConfig.DEFAULT_CHAT_CHANNEL, message);
	}

	public void DisconnectChat()
	{
		if(_chatClient != null)
		{
			_chatClient.Disconnect();
		}
	}

	public void OnConnected()
	{
		_chatClient.Subscribe(new string[] { GameConfig.DEFAULT_CHAT_CHANNEL }, GameConfig.FETCH_CHAT_HISTORY_LENGTH);
	}

	public void OnSubscribed(string[] channels, bool[] results)
	{
		CurrentChatStatus = ChatStatus.Connected;
	}

	public void OnDisconnected()
	{
		CurrentChatStatus = ChatStatus.Disconnected;
	}

	public void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
		for(int i = 0; i < senders.Length; i++)
		{
			if(MessageReceived != null)
			{
				MessageReceived(senders[i], messages[i].ToString());
			}
		}
	}
}
