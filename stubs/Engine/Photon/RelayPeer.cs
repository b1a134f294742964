// Stand-in for the Photon plug-in's network peer (the real network is not available here): a TCP
// connection to the relay in stubs/Server, one JSON message a line, at the setting PHOTON_RELAY
// (default 127.0.0.1:5055). What arrives waits in a queue until the game's thread takes it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ExitGames.Client.Photon
{
	internal class RelayPeer
	{
		readonly TcpClient client = new TcpClient();
		readonly ConcurrentQueue<JObject> incoming = new ConcurrentQueue<JObject>();
		StreamWriter writer;

		// Connects in the background; the relay's "welcome" arrives when connected, and a "closed"
		// message when the connection fails or ends.
		internal RelayPeer()
		{
			Task.Run(() =>
			{
				try
				{
					client.Connect(IPEndPoint.Parse(Environment.GetEnvironmentVariable("PHOTON_RELAY") ?? "127.0.0.1:5055"));
					writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
					var reader = new StreamReader(client.GetStream());
					for (string line; (line = reader.ReadLine()) != null; )
					{
						incoming.Enqueue(JObject.Parse(line));
					}
				}
				catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
				{
				}
				incoming.Enqueue(new JObject { ["op"] = "closed" });
			});
		}

		internal bool Receive(out JObject message)
		{
			return incoming.TryDequeue(out message);
		}

		internal void Send(JObject message)
		{
			try
			{
				writer.WriteLine(message.ToString(Formatting.None));
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
		}

		internal void Close()
		{
			client.Close();
		}
	}
}
