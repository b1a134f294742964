// Stand-in for the Photon plug-in's PhotonView, Photon.MonoBehaviour, PhotonPlayer, Room and
// Hashtable (the real network is not available here).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	// A missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { return TryGetValue(key, out object value) ? value : null; }
			set { base[key] = value; }
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int viewID;
	// 0: a scene object, owned by the master client.
	public int ownerId;
	internal Vector3 sentPosition;

	public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

	void Awake()
	{
		sentPosition = transform.position;
	}

	public void TransferOwnership(PhotonPlayer newOwner)
	{
		ownerId = newOwner.ID;
		PhotonNetwork.Send(new JObject { ["op"] = "owner", ["view"] = viewID, ["owner"] = ownerId });
	}

	// All: the others and this client at once; Others: the others only.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.Send(new JObject { ["op"] = "rpc", ["view"] = viewID, ["method"] = methodName, ["args"] = JArray.FromObject(parameters) });
		// Only All also runs the call on this client; any other target goes to all other players
		// and no further, unlike Photon, where AllBuffered also runs here and MasterClient reaches
		// the master alone.
		if (target == PhotonTargets.All)
		{
			Execute(methodName, parameters);
		}
	}

	// Calls the [RPC] method of that name on this object's behaviours; arguments from the relay
	// are turned into the method's parameter types.
	internal void Execute(string methodName, object[] args)
	{
		foreach (UnityEngine.MonoBehaviour b in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
		{
			MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(RPC), true) && x.GetParameters().Length == args.Length);
			if (m == null)
			{
				continue;
			}
			object[] values = m.GetParameters().Select((p, i) => args[i] is JToken t ? t.ToObject(p.ParameterType) : args[i]).ToArray();
			try
			{
				m.Invoke(b, values);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.Report(e.InnerException);
			}
			// Only the first behaviour with a matching method is called, while Photon calls the
			// method on every behaviour of the object that has one.
			return;
		}
		Debug.LogError("PhotonView " + viewID + " has no [RPC] method " + methodName);
	}
}

public class PhotonPlayer
{
	public int ID;
	public string name;
	public readonly Hashtable customProperties = new Hashtable();

	public PhotonPlayer(int id, string name)
	{
		ID = id;
		this.name = name;
	}

	public bool isMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID; } }

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		customProperties.Merge(propertiesToSet);
		PhotonNetwork.Send(new JObject { ["op"] = "props", ["target"] = ID, ["props"] = PhotonNetwork.Pack(propertiesToSet) });
	}
}

public class Room
{
	public readonly string name;
	public readonly int maxPlayers;
	public readonly Hashtable customProperties = new Hashtable();
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterClientId;

	internal Room(string name, int maxPlayers, int masterClientId)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
		this.masterClientId = masterClientId;
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		customProperties.Merge(propertiesToSet);
		PhotonNetwork.Send(new JObject { ["op"] = "props", ["target"] = 0, ["props"] = PhotonNetwork.Pack(propertiesToSet) });
	}

	internal PhotonPlayer Find(int id)
	{
		return players.First(p => p.ID == id);
	}
}
