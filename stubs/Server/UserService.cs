// Stand-in for the game's backend user and leaderboard services: accounts, sessions, per-user
// data, the app's metadata and default data (from Assets/Resources), and stat rankings.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend {
    public static class UserService {
        const string ApiKey = "YOUR_API_KEY";

        internal class User {
            public long Id;
            public string Name, Password, Email;
            public long Created, Updated;
            public JObject Data;
            public Dictionary<string, double> Stats = new Dictionary<string, double>();
        }

        static readonly Dictionary<string, User> users = new Dictionary<string, User>();
        static readonly Dictionary<string, User> sessions = new Dictionary<string, User>();

        static long Now() {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        static void CheckApiKey(JObject request) {
            if ((string)request["api_key"] != ApiKey) {
                throw new Fail("AUTH001", "Unknown API key.");
            }
        }

        // Fails unless the request carries a live session token.
        internal static User FindSession(JObject request) {
            if (sessions.TryGetValue((string)request["session_token"] ?? "", out var user)) {
                return user;
            }
            throw new Fail("AUTH002", "The session has lapsed; log in again.");
        }

        // The app's data, of which this stand-in holds one version for every app version.
        static JObject AppData(string key, string resource) {
            return new JObject { ["data"] = new JObject { [key] = BackendServer.ReadResource(resource), ["version"] = 1 } };
        }

        public static JObject HandleUsers(JObject request) {
            var action = (int)request["action"];
            var name = (string)request["user_name"] ?? "";
            if (action == 2001 || action == 2002) {
                CheckApiKey(request);
                var password = (string)request["password"] ?? "";
                if (action == 2002) {
                    if (name == "" || password == "") {
                        throw new Fail("USR002", "A user name and a password are needed.");
                    }
                    if (users.ContainsKey(name)) {
                        throw new Fail("USR001", "The user name is taken.");
                    }
                    var now = Now();
                    var created = new User { Id = users.Count + 1, Name = name, Password = password, Email = (string)request["email"], Created = now, Updated = now };
                    users[name] = created;
                    return new JObject { ["user_id"] = created.Id.ToString() };
                }
                if (!users.TryGetValue(name, out var found) || found.Password != password) {
                    throw new Fail("AUTH001", "Wrong user name or password.");
                }
                var token = Guid.NewGuid().ToString("N");
                sessions[token] = found;
                return new JObject { ["session_token"] = token };
            }
            var user = FindSession(request);
            switch (action) {
                case 2003:
                    return new JObject { ["account_info"] = new JObject {
                        ["userId"] = user.Id, ["userName"] = user.Name, ["email"] = user.Email,
                        ["createdTime"] = user.Created, ["updatedTime"] = user.Updated } };
                case 2004:
                    user.Data = (JObject)request["data"];
                    user.Updated = Now();
                    return new JObject();
                case 2005:
                    if (user.Data == null) {
                        throw new Fail("USR003", "No data is saved for this user.");
                    }
                    return new JObject { ["data"] = user.Data };
                case 2006:
                    user.Data = BackendServer.ReadResource("DefaultGameState");
                    user.Updated = Now();
                    return new JObject { ["data"] = user.Data };
                case 2007:
                    return AppData("defaultData", "DefaultGameState");
                case 2008:
                    return AppData("metaData", "Metadata");
                default:
                    throw new Fail("REQ001", "Unknown action.");
            }
        }

        // Every user holding the stat, best first; rank 1 is the highest value.
        static List<JObject> Rankings(string stat) {
            var rank = 0;
            return users.Values.Where(u => u.Stats.ContainsKey(stat))
                .OrderByDescending(u => u.Stats[stat]).ThenBy(u => u.Id)
                .Select(u => new JObject { ["rank"] = ++rank, ["userName"] = u.Name, ["statsTopValue"] = u.Stats[stat] })
                .ToList();
        }

        static int RankOf(List<JObject> rankings, User user) {
            var index = rankings.FindIndex(r => (string)r["userName"] == user.Name);
            if (index < 0) {
                throw new Fail("LB001", "The user has no value for this stat.");
            }
            return index;
        }

        public static JObject HandleLeaderboards(JObject request) {
            var action = (int)request["action"];
            var stat = (string)request["stats_name"] ?? "";
            if (action == 3002) {
                CheckApiKey(request);
                return new JObject { ["rankings"] = new JArray(Rankings(stat).Skip((int)request["start"]).Take((int)request["limit"])) };
            }
            var user = FindSession(request);
            switch (action) {
                case 3001:
                    foreach (var pair in (JObject)request["stats"]) {
                        user.Stats[pair.Key] = Math.Max((double)pair.Value, user.Stats.GetValueOrDefault(pair.Key, double.MinValue));
                    }
                    return new JObject();
                case 3003: {
                    var rankings = Rankings(stat);
                    return new JObject { ["ranking"] = rankings[RankOf(rankings, user)] };
                }
                case 3004: {
                    var rankings = Rankings(stat);
                    var index = RankOf(rankings, user);
                    var from = Math.Max(0, index - 5);
                    return new JObject { ["rankings"] = new JArray(rankings.Skip(from).Take(index + 6 - from)) };
                }
                default:
                    throw new Fail("REQ001", "Unknown action.");
            }
        }
    }
}
