// Stand-in for the Photon Chat plug-in's client (the real network is not available here): it talks
// to the relay in stubs/Server; what arrives is handed to the listener in Service, which the game
// calls each frame.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ExitGames.Client.Photon.Chat
{
	public interface IChatClientListener
	{
		void OnConnected();
		void OnDisconnected();
		void OnSubscribed(string[] channels, bool[] results);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
	}

	public class ChatClient
	{
		readonly IChatClientListener listener;
		RelayPeer peer;
		string userId;
		bool canChat;

		public ChatClient(IChatClientListener listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// appId and appVersion are ignored here, and the call always returns true; the Photon Chat
		/// client uses the app ID to reach its servers.
		/// </summary>
		public bool Connect(string appId, string appVersion, string userId)
		{
			this.userId = userId;
			peer = new RelayPeer();
			return true;
		}

		public void Service()
		{
			while (peer != null && peer.Receive(out JObject message))
			{
				switch ((string)message["op"])
				{
					case "welcome":
						canChat = true;
						listener.OnConnected();
						break;
					case "closed":
						peer = null;
						canChat = false;
						listener.OnDisconnected();
						break;
					case "subscribed":
						string[] channels = message["channels"].Values<string>().ToArray();
						// Every channel is reported as subscribed, unlike Photon Chat's
						// per-channel results.
						listener.OnSubscribed(channels, channels.Select(c => true).ToArray());
						break;
					case "messages":
						listener.OnGetMessages((string)message["channel"], message["senders"].Values<string>().ToArray(), message["messages"].Select(m => ((JValue)m).Value).ToArray());
						break;
				}
			}
		}

		public bool Subscribe(string[] channels, int messagesFromHistory)
		{
			if (canChat)
			{
				peer.Send(new JObject { ["op"] = "subscribe", ["name"] = userId, ["channels"] = new JArray(channels), ["history"] = messagesFromHistory });
			}
			return canChat;
		}

		public bool PublishMessage(string channelName, object message)
		{
			if (canChat)
			{
				peer.Send(new JObject { ["op"] = "publish", ["channel"] = channelName, ["message"] = JToken.FromObject(message) });
			}
			return canChat;
		}

		public void Disconnect()
		{
			peer?.Close();
		}
	}
}
