using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

namespace Tests.Match {
    // The other side of a match: a plain client of the relay (one JSON message a line) that plays
    // through the same RPCs as a second game, on the controller's view (1) and the ball's (2).
    sealed class Rival : IDisposable {
        readonly TcpClient tcp = new TcpClient();
        readonly StreamWriter writer;
        readonly List<JObject> inbox = new List<JObject>();
        public readonly int Id;

        // op "join" enters the game's room; "create" makes one that the game then joins.
        public Rival(string op) {
            tcp.Connect(IPEndPoint.Parse(Environment.GetEnvironmentVariable("PHOTON_RELAY") ?? "127.0.0.1:5055"));
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            var reader = new StreamReader(tcp.GetStream());
            Id = (int)JObject.Parse(reader.ReadLine())["id"];
            new Thread(() => {
                try {
                    for (string line; (line = reader.ReadLine()) != null; ) {
                        lock (inbox) inbox.Add(JObject.Parse(line));
                    }
                } catch (IOException) {
                }
            }) { IsBackground = true }.Start();
            Send(new JObject { ["op"] = op, ["max"] = 2, ["name"] = "Rival", ["props"] = new JObject { ["skin"] = Packed("Ustad") } });
            Until(() => {
                lock (inbox) return inbox.Any(x => (string)x["op"] == "joined");
            });
        }

        // A property value as the Photon client sends it: its type and value.
        public static JArray Packed(string value) {
            return new JArray(typeof(string).AssemblyQualifiedName, value);
        }

        public void Send(JObject message) {
            writer.WriteLine(message.ToString(Formatting.None));
        }

        public void Rpc(string method, params object[] args) {
            Send(new JObject { ["op"] = "rpc", ["view"] = 1, ["method"] = method, ["args"] = JArray.FromObject(args) });
        }

        // Runs the game until the next RPC of that name arrives, and gives its arguments.
        public JArray Got(string method) {
            JObject m = null;
            Until(() => {
                lock (inbox) {
                    m = inbox.FirstOrDefault(x => (string)x["method"] == method);
                    inbox.Remove(m);
                }
                return m != null;
            });
            return (JArray)m["args"];
        }

        public void Dispose() {
            tcp.Close();
        }
    }

    // A match between the game (scene 2 as the host builds it) and a rival on the relay.
    public class MatchTests {

        static void SignedUpInTheMenu() {
            // The day's reward is taken, so no popup waits in the menu.
            Start(prefs: GameUtils.DailyRewardClaimed);
            SignUp("p" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Until(() => PhotonNetwork.connectedAndReady);
        }

        static bool Active(string button) {
            return Commands.Active<UIButton>().Any(b => b.name == button);
        }

        static float SweetSpot() {
            var game = UnityEngine.Object.FindObjectOfType<MultiplayerGameController>();
            return (float)typeof(MultiplayerGameController).GetField("sweetSpot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        }

        // The rival bowls Good balls at full speed; the game swings at the sweet spot: a slog for 6,
        // a hit for 4, no swing for 0, when the rival's ball takes the wicket.
        static void GameBats(Rival rival, params int[] shots) {
            Until(() => Active("Hit"));
            rival.Send(new JObject { ["op"] = "owner", ["view"] = 2, ["owner"] = rival.Id });
            foreach (int shot in shots) {
                float last = SweetSpot();
                rival.Rpc("Deliver", (int)BallType.Good, 100f);
                if (shot == 0) {
                    rival.Rpc("Out");
                } else {
                    Until(() => SweetSpot() != last);
                    Until(() => Time.time >= SweetSpot() - 0.02f);
                    Click(shot == 6 ? "Slog" : "Hit");
                    Assert.Equal(shot, (int)rival.Got("Scored")[0]);
                }
                rival.Rpc("NextBall");
            }
        }

        // The game bowls Good balls from an empty speed bar; the rival scores the shot, or its
        // wicket falls to the game's ball.
        static void GameBowls(Rival rival, params int[] shots) {
            foreach (int shot in shots) {
                Until(() => Active("Good"));
                Click("Good");
                Click("Bowl");
                rival.Got("Deliver");
                if (shot > 0) {
                    rival.Rpc("Scored", shot);
                }
                rival.Got(shot == 4 ? "PlayFourAnimation" : "Out");
                rival.Got("NextBall");
            }
        }

        static string Result() {
            Until(() => Commands.Active<Popup>().Any());
            return Commands.Active<Popup>().Single()._messageLabel.text;
        }

        [Fact]
        public void MatchPlaysToTheResultUpdatesTheStatsAndPostsTheWins() {
            SignedUpInTheMenu();
            string name = GameState.Instance.Player.Name;
            Click("PlayMultiplayer");
            Until(() => Application.loadedLevel == 2);
            using var rival = new Rival("join");
            rival.Rpc("Ready");
            // The game is the master, which bats first on a draw below the divider.
            bool gameBats = (int)rival.Got("Toss")[0] < GameConfig.TOSS_DIVIDER;
            for (int innings = 0; innings < 2; innings++, gameBats = !gameBats) {
                if (gameBats) {
                    // The over ends the innings with four wickets down.
                    GameBats(rival, 6, 4, 0, 0, 0, 0);
                } else {
                    // Five wickets end it after five balls.
                    GameBowls(rival, 0, 0, 0, 0, 0);
                }
            }
            Assert.Contains("You won!", Result());
            Assert.Contains(name + " 10-4", Result());
            Assert.Contains("Rival 0-5", Result());

            Player player = GameState.Instance.Player;
            Assert.Equal(new[] { 1, 1, 1, 5, 100 }, new[] { player.TotalMatchesPlayed, player.TotalWins, player.TotalMultiplayerSixes, player.TotalWicketsTaken, player.TotalScore });
            Until(() => (int)ServerState().SelectToken("Player.TotalWins") == 1);
            Caldenia.Services.Leaderboards.RankingsResponse wins = null;
            Singleton<CaldeniaServerManager>.Instance.GetLeaderboardAroundCurrentUser("TotalWins", r => wins = r);
            Until(() => wins != null);
            Assert.Equal(1, wins.Rankings.Single(r => r.Username == PlayerPrefs.GetString("UsernameKey")).StatsTopValue);

            Click("Main Menu");
            Until(() => Text("PlayerName") == name && PhotonNetwork.room == null);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void TossGivesTheMasterTheBatBelowTheDividerAndEqualScoresTie() {
            foreach (int draw in new[] { GameConfig.TOSS_DIVIDER - 1, GameConfig.TOSS_DIVIDER }) {
                SignedUpInTheMenu();
                using var rival = new Rival("create");
                rival.Send(new JObject { ["op"] = "props", ["target"] = 0, ["props"] = new JObject { ["std"] = Rival.Packed("Town Ground") } });
                rival.Send(new JObject { ["op"] = "level", ["level"] = 2 });
                Click("PlayMultiplayer");
                rival.Got("Ready");
                rival.Rpc("Toss", draw);
                Until(() => Commands.Active<TossUIHandler>().Any());
                Assert.True(Shows("Rival vs " + GameState.Instance.Player.Name));
                // The rival is the master here, so the game bats on the divider and above.
                bool gameBats = draw >= GameConfig.TOSS_DIVIDER;
                string side = gameBats ? "Batting" : "Bowling";
                Until(() => Shows(side + " ... Get Ready!"));
                Assert.Equal(gameBats ? "coin00" : "coin17", Commands.Active<UISprite>().Single(s => s.name == "Coin").spriteName);
                Until(() => Active(gameBats ? "Hit" : "Good"));
                Assert.False(Active(gameBats ? "Good" : "Hit"));
                if (gameBats) {
                    GameBats(rival, 4, 0, 0, 0, 0, 0);
                    GameBowls(rival, 4, 0, 0, 0, 0, 0);
                    Assert.StartsWith("Match tied!", Result());
                    Player player = GameState.Instance.Player;
                    Assert.Equal(new[] { 1, 0, 25 }, new[] { player.TotalMatchesPlayed, player.TotalWins, player.TotalScore });
                }
            }
            Assert.Empty(EngineHost.Errors);
        }
    }
}
