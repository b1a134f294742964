// Stand-in for the Photon plug-in's PhotonNetwork (PUN) client (the real network is not available
// here): it talks to the relay in stubs/Server. What the relay sends is dispatched on the game's
// thread each frame, and the callbacks are sent by name to every behaviour, as the plug-in does.
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected
}

public enum PhotonTargets
{
	All,
	Others
}

// Marks a method that PhotonView.RPC may call.
[AttributeUsage(AttributeTargets.Method)]
public sealed class RPC : Attribute
{
}

public class RoomOptions
{
	public int maxPlayers;
}

public static class Extensions
{
	public static PhotonView GetPhotonView(this GameObject go)
	{
		return go.GetComponent<PhotonView>();
	}

	public static void Merge(this IDictionary target, IDictionary addHash)
	{
		foreach (DictionaryEntry entry in addHash)
		{
			target[entry.Key] = entry.Value;
		}
	}
}

public static class PhotonNetwork
{
	static RelayPeer peer;
	static bool ready, loadingLevel, pinging;
	static int ping;
	static float nextPing;
	static readonly Stopwatch pingClock = new Stopwatch();

	public static ConnectionState connectionState { get; private set; }
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, "");
	public static Room room { get; private set; }

	static PhotonNetwork()
	{
		EngineHost.FrameUpdate += Service;
		EngineHost.Resetting += () =>
		{
			peer?.Close();
			peer = null;
			room = null;
			ready = false;
			connectionState = ConnectionState.Disconnected;
			player = new PhotonPlayer(-1, "");
		};
	}

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }
	// Connected and not busy joining or leaving a room.
	public static bool connectedAndReady { get { return connected && ready; } }
	public static bool isMasterClient { get { return room != null && room.masterClientId == player.ID; } }
	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
	public static PhotonPlayer[] otherPlayers { get { return playerList.Where(p => p != player).ToArray(); } }

	/// <summary>
	/// gameVersion is ignored here, while PUN uses it to keep clients of different versions apart.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (peer != null)
		{
			return false;
		}
		peer = new RelayPeer();
		connectionState = ConnectionState.Connecting;
		return true;
	}

	public static void Disconnect()
	{
		peer?.Close();
	}

	public static bool JoinRandomRoom()
	{
		return Request(new JObject { ["op"] = "join" });
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions)
	{
		return Request(new JObject { ["op"] = "create", ["room"] = roomName, ["max"] = roomOptions.maxPlayers });
	}

	static bool Request(JObject message)
	{
		if (!connectedAndReady || room != null)
		{
			return false;
		}
		ready = false;
		message["name"] = player.name;
		message["props"] = Pack(player.customProperties);
		peer.Send(message);
		return true;
	}

	public static bool LeaveRoom()
	{
		if (room == null)
		{
			return false;
		}
		ready = false;
		peer.Send(new JObject { ["op"] = "leave" });
		return true;
	}

	// The master client's level is loaded by the other players in the room too.
	public static void LoadLevel(int level)
	{
		// Here the master always sends its level to the room; PUN does this only when
		// automaticallySyncScene is on.
		if (isMasterClient)
		{
			peer.Send(new JObject { ["op"] = "level", ["level"] = level });
		}
		Load(level);
	}

	// Milliseconds for the last message to the relay and back.
	public static int GetPing()
	{
		return ping;
	}

	internal static void Send(JObject message)
	{
		if (room != null)
		{
			peer.Send(message);
		}
	}

	// Messages wait while a level loads, so they reach the new level's objects.
	static void Load(int level)
	{
		loadingLevel = true;
		Application.LoadLevel(level);
	}

	static void Service()
	{
		loadingLevel = false;
		while (!loadingLevel && peer != null && peer.Receive(out JObject message))
		{
			Dispatch(message);
		}
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (room != null && view.isMine && view.transform.position != view.sentPosition)
			{
				Vector3 p = view.sentPosition = view.transform.position;
				Send(new JObject { ["op"] = "pos", ["view"] = view.viewID, ["p"] = new JArray(p.x, p.y, p.z) });
			}
		}
		if (connected && !pinging && Time.unscaledTime >= nextPing)
		{
			pinging = true;
			pingClock.Restart();
			peer.Send(new JObject { ["op"] = "ping" });
		}
	}

	static void Dispatch(JObject message)
	{
		PhotonView view = message["view"] == null ? null : UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == (int)message["view"]);
		switch ((string)message["op"])
		{
			case "welcome":
				player.ID = (int)message["id"];
				connectionState = ConnectionState.Connected;
				ready = true;
				pinging = false;
				nextPing = 0;
				Broadcast("OnJoinedLobby");
				break;
			case "closed":
				peer = null;
				room = null;
				ready = false;
				connectionState = ConnectionState.Disconnected;
				Broadcast("OnDisconnectedFromPhoton");
				break;
			case "joinFailed":
				ready = true;
				Broadcast("OnPhotonRandomJoinFailed");
				break;
			case "joined":
				room = new Room((string)message["room"], (int)message["max"], (int)message["master"]);
				room.customProperties.Merge(Unpack(message["props"]));
				foreach (JToken p in message["players"])
				{
					room.players.Add((int)p["id"] == player.ID ? player : NewPlayer(p));
				}
				ready = true;
				Broadcast("OnJoinedRoom");
				if (!isMasterClient && (int)message["level"] >= 0)
				{
					Load((int)message["level"]);
				}
				break;
			case "entered":
				PhotonPlayer entered = NewPlayer(message["player"]);
				room.players.Add(entered);
				Broadcast("OnPhotonPlayerConnected", entered);
				break;
			case "gone":
				PhotonPlayer gone = room.Find((int)message["id"]);
				room.players.Remove(gone);
				room.masterClientId = (int)message["master"];
				Broadcast("OnPhotonPlayerDisconnected", gone);
				break;
			case "left":
				room = null;
				ready = true;
				Broadcast("OnLeftRoom");
				break;
			case "props":
				int target = (int)message["target"];
				(target == 0 ? room.customProperties : room.Find(target).customProperties).Merge(Unpack(message["props"]));
				break;
			case "level":
				Load((int)message["level"]);
				break;
			case "rpc":
				view?.Execute((string)message["method"], message["args"].ToArray<object>());
				break;
			case "pos":
				if (view != null && !view.isMine)
				{
					view.transform.position = view.sentPosition = new Vector3((float)message["p"][0], (float)message["p"][1], (float)message["p"][2]);
				}
				break;
			case "owner":
				if (view != null)
				{
					view.ownerId = (int)message["owner"];
				}
				break;
			case "pong":
				ping = (int)Math.Ceiling(pingClock.Elapsed.TotalMilliseconds);
				pinging = false;
				nextPing = Time.unscaledTime + 1;
				break;
		}
	}

	static void Broadcast(string callback, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			EngineHost.Call(b, callback, args);
		}
	}

	static PhotonPlayer NewPlayer(JToken p)
	{
		var other = new PhotonPlayer((int)p["id"], (string)p["name"]);
		other.customProperties.Merge(Unpack(p["props"]));
		return other;
	}

	// Property values travel with their type, so an int comes back as an int.
	internal static JObject Pack(Hashtable properties)
	{
		var packed = new JObject();
		foreach (var entry in properties)
		{
			packed[entry.Key.ToString()] = new JArray(entry.Value.GetType().AssemblyQualifiedName, JToken.FromObject(entry.Value));
		}
		return packed;
	}

	static Hashtable Unpack(JToken packed)
	{
		var properties = new Hashtable();
		foreach (JProperty p in packed)
		{
			properties[p.Name] = p.Value[1].ToObject(Type.GetType((string)p.Value[0]));
		}
		return properties;
	}
}
