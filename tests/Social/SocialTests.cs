/*
 * Checks the main menu's leaderboard tabs and chat panel against the server and the chat relay,
 * and the messages shown when there is no connection. Leaderboard rows are read as "rank name
 * score" strings from the active LeaderboardItem objects. OtherPlayer is a second chat client
 * inside the test process. ChatClient only delivers its callbacks when Service is called, so every
 * wait that depends on that client goes through UntilBoth, which services it on each poll. Greyed
 * tells a disabled-looking button by its default colour being the same as its disabled colour.
 */
using System.Collections.Generic;
using System.Linq;
using Caldenia.Services;
using Caldenia.Services.Leaderboards;
using Caldenia.Services.UserManagement;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;
using static GameDriver;
using static Tests.Library.ServiceTests;

namespace Tests.Social {
    // Leaderboards and chat in the main menu as the host builds it, against the stand-in server and relay.
    public class SocialTests {

        // A second player on the relay's chat, outside the game.
        class OtherPlayer : IChatClientListener {
            public readonly ChatClient Client;
            public readonly List<string> Heard = new List<string>();
            public bool Ready;

            public OtherPlayer(string name) {
                Client = new ChatClient(this);
                // Connects with the game's chat app id and version under the given name;
                // subscribing waits for OnConnected.
                Client.Connect(GameConfig.PHOTON_CHAT_APPID, GameConfig.GAME_VERSION, name);
            }

            /// <summary>
            /// Joins the default channel as soon as the connection is up, and OnSubscribed then
            /// sets Ready.
            /// </summary>
            public void OnConnected() => Client.Subscribe(new[] { GameConfig.DEFAULT_CHAT_CHANNEL }, 0);
            public void OnDisconnected() { }
            public void OnSubscribed(string[] channels, bool[] results) => Ready = true;
            /// <summary>
            /// senders and messages are parallel arrays, so each index pair becomes one "sender:
            /// message" line.
            /// </summary>
            public void OnGetMessages(string channel, string[] senders, object[] messages) {
                Heard.AddRange(senders.Select((s, i) => s + ": " + messages[i]));
            }
        }

        static void UntilBoth(System.Func<bool> done, OtherPlayer other) {
            // Services the other client before each check, so its connection, subscription and
            // incoming messages are processed while the game runs.
            Until(() => { other.Client.Service(); return done(); });
        }

        static string[] Rows() {
            return Commands.Active<LeaderboardItem>().Select(r => r.Rank.text + " " + r.PlayerName.text + " " + r.HighScore.text).ToArray();
        }

        static bool Greyed(string button) {
            UIButton b = Commands.Active<UIButton>().Single(x => x.name == button);
            return b.defaultColor == b.disabledColor;
        }

        [Fact]
        public void LeaderboardTabsShowEachStatInRankOrder() {
            Start();
            SignUp(NewName());
            string a = NewName(), b = NewName();
            // Scores near 900 million put these two players at the top of both boards, with a
            // leading on runs and b leading on wins. Registration and the stat save are chained
            // through callbacks, and saved is set only by the second.
            foreach (var (user, runs, wins) in new[] { (a, 900000002.0, 900000001.0), (b, 900000001.0, 900000002.0) }) {
                bool saved = false;
                new UserManagementService("YOUR_API_KEY", 0, Protocol.HTTP).RegisterUser(user, "pw", user + "@players.example", r =>
                    new LeaderboardsService("YOUR_API_KEY", 0, Protocol.HTTP).SaveUserStats(user, "pw",
                        new Dictionary<string, double> { { "HighScore", runs }, { "TotalWins", wins } }, s => saved = s.IsSuccess));
                Until(() => saved);
            }

            Click("Leaderboards");
            Until(() => !Shows("Loading..."));
            // Most Runs is the tab shown first.
            Assert.Equal(new[] { "1 " + a + " 900000002", "2 " + b + " 900000001" }, Rows().Take(2));

            Assert.True(Commands.Click("Most Wins"));
            // Switching tabs clears the rows and shows Loading until the reply comes.
            Assert.Empty(Rows());
            Assert.True(Shows("Loading..."));
            // Runs, then Wins again, before any reply: only the last tab's rows stay, each once.
            Assert.True(Commands.Click("Most Runs") && Commands.Click("Most Wins"));
            Until(() => !Shows("Loading..."));
            // A condition that never holds keeps the game running a while longer, so any late
            // reply to the earlier taps would add its rows before the check.
            EngineHost.RunUntil(() => false, 1);
            Assert.Equal(new[] { "1 " + b + " 900000002", "2 " + a + " 900000001" }, Rows().Take(2));
            // Comparing the row count with the count of distinct names catches a tab whose rows
            // were added twice.
            Assert.Equal(Rows().Length, Rows().Select(r => r.Split(' ')[1]).Distinct().Count());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ChatReachesTheOtherPlayerStripsTagsAndCountsUnread() {
            Start();
            string me = NewName(), them = NewName();
            SignUp(me);
            var chat = Singleton<PhotonChatManager>.Instance;
            // Right after sign-up the chat is still connecting, so Chat looks disabled and only
            // shows a wait message.
            Until(() => chat.CurrentChatStatus == ChatStatus.Connecting);
            Assert.True(Greyed("Chat"));
            Click("Chat");
            Assert.Equal("Wait! Establishing connection with server.", Text("Message"));
            Click("OK");
            // Dismisses the daily reward dialog that follows.
            Click("Claim");
            Click("OK");

            var other = new OtherPlayer(them);
            UntilBoth(() => other.Ready && chat.CurrentChatStatus == ChatStatus.Connected, other);
            Assert.False(Greyed("Chat"));
            Click("Chat");
            UITextList lines = Commands.Active<UITextList>().Single();
            other.Client.PublishMessage(GameConfig.DEFAULT_CHAT_CHANNEL, "hello");
            // The other player's lines show that player's name in grey colour markup.
            UntilBoth(() => lines.lines.Contains("[AAAAAA]" + them + ":[-] hello"), other);

            // Input made only of markup tags stays in the box and is not sent.
            Type("[00FF00][-][b][/b]");
            Assert.Equal("[00FF00][-][b][/b]", Commands.Active<UIInput>().Single().value);
            Type("[FF0000]Go[-] [b]team[/b]");
            // The tags are stripped before sending, and the other player hears exactly one message
            // from this player.
            UntilBoth(() => other.Heard.Contains(me + ": Go team"), other);
            Assert.Single(other.Heard, h => h.StartsWith(me));
            // This player's own line shows the name in green, and the box is emptied after
            // sending.
            Assert.Contains("[00FF00]" + me + ":[-] Go team", lines.lines);
            Assert.Equal("", Commands.Active<UIInput>().Single().value);

            Click("Close");
            other.Client.PublishMessage(GameConfig.DEFAULT_CHAT_CHANNEL, "one");
            other.Client.PublishMessage(GameConfig.DEFAULT_CHAT_CHANNEL, "two");
            // With the panel closed, the two incoming messages are counted as unread.
            UntilBoth(() => Text("ChatMsgCount") == "2", other);

            // Dropped: opening chat reconnects, behind a loading popup that goes once connected.
            chat.DisconnectChat();
            // The drop greys Chat again, and tapping it hides the unread count while the reconnect
            // runs.
            Until(() => chat.CurrentChatStatus == ChatStatus.Disconnected);
            Assert.True(Greyed("Chat"));
            Click("Chat");
            Assert.Equal("Trying to reconnect with server!", Text("Message"));
            Assert.Null(Text("ChatMsgCount"));
            Until(() => chat.CurrentChatStatus == ChatStatus.Connected && Text("Message") == null);
            // Both clients disconnect so that no connection outlives the test.
            chat.DisconnectChat();
            other.Client.Disconnect();
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void OfflineTheMenuSaysThereIsNoInternet() {
            // Offline, the daily reward is still offered, while Chat and Leaderboards each show
            // the no-internet message and no leaderboard screen opens.
            Start(offline: true);
            Until(() => Text("Message")?.StartsWith("Your daily reward") == true);
            Click("Claim");
            Click("OK");
            Click("Chat");
            Assert.Equal("No internet connection available.", Text("Message"));
            Click("OK");
            Click("Leaderboards");
            Assert.Equal("No internet connection available.", Text("Message"));
            Assert.Empty(Commands.Active<LeaderboardsUIHandler>());
            Assert.Empty(EngineHost.Errors);
        }
    }
}
