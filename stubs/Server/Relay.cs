// Stand-in for Photon's servers (matchmaking, rooms and chat): a relay on 127.0.0.1 that the
// game's Photon client stand-ins talk to, one JSON message a line. The address is the setting
// PHOTON_RELAY (default 127.0.0.1:5055).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend {
    public static class Relay {
        // Messages kept per chat channel for subscribers that ask for history.
        const int ChatHistory = 50;

        class Peer {
            public StreamWriter Writer;
            public int Id;
            public string Name;
            public JObject Props = new JObject();
            public Room Room;
            public HashSet<string> Channels = new HashSet<string>();

            public void Send(JObject message) {
                try {
                    Writer.WriteLine(message.ToString(Formatting.None));
                } catch (IOException) {
                } catch (ObjectDisposedException) {
                }
            }
        }

        class Room {
            public string Name;
            public int Max, Level = -1;
            public JObject Props = new JObject();
            public List<Peer> Players = new List<Peer>();
        }

        static readonly object gate = new object();
        static readonly List<Peer> peers = new List<Peer>();
        static readonly List<Room> rooms = new List<Room>();
        static readonly Dictionary<string, List<JObject>> channels = new Dictionary<string, List<JObject>>();
        static int lastId, lastRoom;

        public static void Start() {
            var listener = new TcpListener(IPEndPoint.Parse(Environment.GetEnvironmentVariable("PHOTON_RELAY") ?? "127.0.0.1:5055"));
            listener.Start();
            Task.Run(async () => {
                while (true) {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        static void Serve(TcpClient client) {
            var peer = new Peer { Writer = new StreamWriter(client.GetStream()) { AutoFlush = true } };
            lock (gate) {
                peer.Id = ++lastId;
                peers.Add(peer);
                peer.Send(new JObject { ["op"] = "welcome", ["id"] = peer.Id });
            }
            try {
                var reader = new StreamReader(client.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null) {
                    lock (gate) {
                        Handle(peer, JObject.Parse(line));
                    }
                }
            } catch (IOException) {
            }
            lock (gate) {
                Leave(peer);
                peers.Remove(peer);
            }
            client.Close();
        }

        static void Handle(Peer peer, JObject message) {
            var room = peer.Room;
            switch ((string)message["op"]) {
                case "join":
                    // A room whose Max is 0 never takes a player here, though Photon treats 0 as
                    // no limit; the first room with space is taken in creation order.
                    room = rooms.FirstOrDefault(r => r.Players.Count < r.Max);
                    if (room == null) {
                        peer.Send(new JObject { ["op"] = "joinFailed" });
                    } else {
                        Enter(peer, room, message);
                    }
                    break;
                case "create":
                    // Two rooms may share a name here, while Photon refuses to create a room whose
                    // name is already in use.
                    room = new Room { Name = (string)message["room"] ?? "Room" + ++lastRoom, Max = (int)message["max"] };
                    rooms.Add(room);
                    Enter(peer, room, message);
                    break;
                case "leave":
                    Leave(peer);
                    peer.Send(new JObject { ["op"] = "left" });
                    break;
                case "props" when room != null:
                    var target = (int)message["target"] == 0 ? room.Props : room.Players.First(p => p.Id == (int)message["target"]).Props;
                    foreach (var property in (JObject)message["props"]) {
                        // A property set to null is stored as JSON null, while Photon removes a
                        // property set to null.
                        target[property.Key] = property.Value;
                    }
                    ToOthers(peer, message);
                    break;
                case "level" when room != null:
                    room.Level = (int)message["level"];
                    ToOthers(peer, message);
                    break;
                case "rpc" when room != null:
                case "pos" when room != null:
                case "owner" when room != null:
                    // Every RPC reaches all other players in the room whatever its target, and
                    // nothing is kept for later joiners, as Photon does for buffered targets.
                    ToOthers(peer, message);
                    break;
                case "ping":
                    peer.Send(new JObject { ["op"] = "pong", ["t"] = message["t"] });
                    break;
                case "subscribe":
                    peer.Name = (string)message["name"];
                    var names = message["channels"].Values<string>().ToArray();
                    peer.Send(new JObject { ["op"] = "subscribed", ["channels"] = new JArray(names) });
                    foreach (var name in names) {
                        peer.Channels.Add(name);
                        var last = History(name).Skip(Math.Max(0, History(name).Count - (int)message["history"])).ToList();
                        if (last.Count > 0) {
                            peer.Send(Messages(name, last));
                        }
                    }
                    break;
                case "publish":
                    var channel = (string)message["channel"];
                    var entry = new JObject { ["sender"] = peer.Name, ["message"] = message["message"] };
                    History(channel).Add(entry);
                    if (History(channel).Count > ChatHistory) {
                        History(channel).RemoveAt(0);
                    }
                    foreach (var subscriber in peers.Where(p => p.Channels.Contains(channel))) {
                        subscriber.Send(Messages(channel, new[] { entry }));
                    }
                    break;
            }
        }

        // The joiner learns the room (players, properties, master, loaded level); the others
        // learn of the joiner.
        static void Enter(Peer peer, Room room, JObject message) {
            peer.Name = (string)message["name"];
            peer.Props = (JObject)message["props"];
            peer.Room = room;
            ToOthers(peer, new JObject { ["op"] = "entered", ["player"] = Describe(peer) });
            room.Players.Add(peer);
            peer.Send(new JObject {
                ["op"] = "joined", ["room"] = room.Name, ["max"] = room.Max, ["props"] = room.Props,
                ["level"] = room.Level, ["master"] = room.Players[0].Id,
                ["players"] = new JArray(room.Players.Select(Describe))
            });
        }

        // The first player left in a room is its master.
        static void Leave(Peer peer) {
            var room = peer.Room;
            if (room == null) {
                return;
            }
            room.Players.Remove(peer);
            peer.Room = null;
            if (room.Players.Count == 0) {
                rooms.Remove(room);
            }
            foreach (var other in room.Players) {
                other.Send(new JObject { ["op"] = "gone", ["id"] = peer.Id, ["master"] = room.Players[0].Id });
            }
        }

        static void ToOthers(Peer peer, JObject message) {
            foreach (var other in peer.Room.Players.Where(p => p != peer)) {
                other.Send(message);
            }
        }

        static JObject Describe(Peer peer) {
            return new JObject { ["id"] = peer.Id, ["name"] = peer.Name, ["props"] = peer.Props };
        }

        static List<JObject> History(string channel) {
            if (!channels.TryGetValue(channel, out var list)) {
                channels[channel] = list = new List<JObject>();
            }
            return list;
        }

        static JObject Messages(string channel, IEnumerable<JObject> entries) {
            return new JObject {
                ["op"] = "messages", ["channel"] = channel,
                ["senders"] = new JArray(entries.Select(e => e["sender"])),
                ["messages"] = new JArray(entries.Select(e => e["message"]))
            };
        }
    }
}
