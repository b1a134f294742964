using System;
using UnityEngine;

/// <summary>
/// Keeps the connection to Photon: connects on start when there is internet, reports the
/// connection state and internet status to the menus, and finds a two-player room for a match.
/// </summary>
public class PhotonNetworkController : Singleton<PhotonNetworkController>
{
	public enum InternetStatus
	{
		Available,
		Unavailable
	}

	public ConnectionState _connectionState = ConnectionState.Disconnected;
	public event Action<ConnectionState> _connectionStateChangeEvent;
	public event Action<InternetStatus> _internetStatusChangeEvent;

	private Action _joinedRoomCallback;

	protected override void Start()
	{
		base.Start();
		CheckInternetConnectivity();
	}

	public bool IsInternetAvailable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Reports the internet status and, when there is internet and no connection, connects again.
	/// </summary>
	public void CheckInternetConnectivity()
	{
		bool available = IsInternetAvailable();
		if(_internetStatusChangeEvent != null)
		{
			_internetStatusChangeEvent(available ? InternetStatus.Available : InternetStatus.Unavailable);
		}

		if(available && PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			SetConnectionState(ConnectionState.Connecting);
			PhotonNetwork.ConnectUsingSettings(GameConfig.DEFAULT_CONNECTION_SETTINGS);
		}
	}

	/// <summary>
	/// Joins a random open room, or makes one for two players when none is open; the callback runs
	/// once, when this player is in the room.
	/// </summary>
	public void JoinRandomRoom(Action callback)
	{
		_joinedRoomCallback = callback;
		PhotonNetwork.JoinRandomRoom();
	}

	void OnPhotonRandomJoinFailed()
	{
		PhotonNetwork.CreateRoom(null, new RoomOptions() { maxPlayers = 2 });
	}

	void OnJoinedRoom()
	{
		Action callback = _joinedRoomCallback;
		_joinedRoomCallback = null;
		if(callback != null)
		{
			callback();
		}
	}

	void OnJoinedLobby()
	{
		SetConnectionState(ConnectionState.Connected);
	}

	void OnDisconnectedFromPhoton()
	{
		SetConnectionState(ConnectionState.Disconnected);
	}

	void SetConnectionState(ConnectionState state)
	{
		_connectionState = state;
		if(_connectionStateChangeEvent != null)
		{
			_connectionStateChangeEvent(state);
		}
	}
}
