/*
 * Plays whole single-player innings through the running game and checks the scoreboard, the life
 * markers, the end panel, and what reaches the server and the leaderboard. QuickPlay creates a
 * fresh player and spends one energy. Bowl fixes which ball comes next by seeding Unity's random
 * generator, then records the ball's release time in the shared field release. Swing reads that
 * time, steps the engine to an exact offset from that ball's sweet spot and presses a button. So
 * Bowl must come before each Swing of the same ball index, and a ball that is bowled but not swung
 * at is left to take a wicket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caldenia.Services.Leaderboards;
using UnityEngine;
using Xunit;
using static GameDriver;
using Random = UnityEngine.Random;

namespace Tests.Innings {
    // Single-player innings through scene 1 as the host builds it, on the fixed time step: a whole
    // innings from Quick Play, then the timing windows' edges, then the end-of-innings arithmetic.
    public class InningsTests {

        /// <summary>
        /// Time.time at which the current delivery's path appeared. Bowl sets it and Swing reads
        /// it, so every swing is timed from the last ball bowled.
        /// </summary>
        static float release;

        /// <summary>
        /// Timing data of a ball by its position in the app's ball list; the tests only use indices
        /// 0 to 9.
        /// </summary>
        static BowlingData Ball(int index) {
            return GameDataHandler.Instance.MetaData.BallList[index];
        }

        // A new player signs up, gets what setUp gives, and starts an innings from the main menu.
        static string QuickPlay(Action setUp = null) {
            Start();
            // "p" plus the first 12 hex digits of a new GUID gives a name that players from
            // earlier runs are unlikely to have.
            string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 12);
            SignUp(name);
            setUp?.Invoke();
            Click("QuickPlay");
            // Starting the innings costs one energy, so a new player is left one below the
            // maximum.
            Assert.Equal(GameConfig.PLAYER_MAX_ENERGY - 1, PlayerPrefs.GetInt("PlayerEnergyKey"));
            return name;
        }

        // Makes the next delivery BallList[index] and waits until it is bowled.
        static void Bowl(int index) {
            // Tries seeds 1, 2, 3 and so on until the first Random.Range(0, 10) draw after
            // InitState equals index. Reseeding with that seed means the next such draw gives
            // index again. index must lie in 0 to 9, or no seed ever matches.
            int seed = 0;
            do {
                Random.InitState(++seed);
            } while (Random.Range(0, 10) != index);
            Random.InitState(seed);
            // A new path object appears for each delivery, so waiting for a different tagged
            // object than the current one marks the next ball's release.
            GameObject path = GameObject.FindGameObjectWithTag("BallPath");
            Until(() => GameObject.FindGameObjectWithTag("BallPath") != path);
            release = Time.time;
        }

        // Presses Hit or Slog so that the swing is judged at this many seconds from the sweet spot.
        static void Swing(string button, int index, float fromSweet) {
            // Example: a ball released at 3.0 with a SweetSpot of 0.8 and fromSweet of -0.005 puts
            // the press at 3.795.
            float at = release + Ball(index).SweetSpot + fromSweet;
            // Runs whole fixed steps while one more would still end before at, which leaves a
            // remainder shorter than a step. With a time scale of zero, Time.time would never move
            // and the loop would never end, hence the assertion.
            while (Time.time + EngineHost.FixedStep < at) {
                Assert.True(Time.timeScale > 0, "time stands still");
                EngineHost.Step();
            }
            Assert.True(Commands.Click(button));
            // The remaining fraction of a step, at minus Time.time, is passed as the length of the
            // frame that follows the click.
            EngineHost.Frame(at - Time.time);
        }

        static SinglePlayerGameController Game() {
            return UnityEngine.Object.FindObjectOfType<SinglePlayerGameController>();
        }

        static bool Ended() {
            // The innings counts as over once a PlayAgain button is active.
            return Commands.Active<UIButton>().Any(b => b.name == "PlayAgain");
        }

        static List<Ranking> AroundMe() {
            // The reply comes through a callback, so r is polled until it is set; a reply with no
            // rankings becomes an empty list.
            RankingsResponse r = null;
            Singleton<CaldeniaServerManager>.Instance.GetLeaderboardAroundCurrentUser("HighScore", x => r = x);
            Until(() => r != null);
            return r.Rankings ?? new List<Ranking>();
        }

        [Fact]
        public void QuickPlayInningsScoresLosesFiveWicketsThenSavesAndPostsTheTotal() {
            string name = QuickPlay();
            Until(() => Shows("Tap Hit to drive the ball or Slog to loft it, just as it reaches you."));
            Click("Play");
            // Ball 0 slogged at its sweet spot scores a six, and ball 3 hit at its sweet spot adds
            // four, making 10.
            Bowl(0);
            Swing("Slog", 0, 0);
            Assert.Equal("6-0", Text("Score"));
            Bowl(3);
            Swing("Hit", 3, 0);
            Assert.Equal("10-0", Text("Score"));
            Bowl(5);
            // Read just after the third release, the overs show the two balls already completed.
            Assert.Equal("0.2 overs", Text("Overs"));
            Until(() => Text("Score") == "10-1");
            // Ball 5 is left unplayed, takes the first wicket and turns the fifth life marker,
            // crosses[4], into a cross.
            Assert.Equal("Cross", Game().crosses[4].spriteName);
            // Four more unplayed balls take the remaining wickets, five in all, which ends the
            // innings.
            for (int i = 0; i < 4; i++) {
                Bowl(i);
            }
            Until(Ended);
            Assert.All(Game().crosses, c => Assert.Equal("Cross", c.spriteName));
            // Score 10 with one six, at the x1 stadium, with a character bonus of ceil(1 skin x
            // 10% x 10) = 1, gives a total of 11.
            Assert.Equal(new[] { "10", "1", "x1", "1", "11" }, new[] { "Score", "Sixes", "StadiumBonus", "CharacterBonus", "TotalRuns" }.Select(Text));
            // The total of 11 is saved as the player's total score and ranked as the player's
            // HighScore.
            Until(() => (int)ServerState().SelectToken("Player.TotalScore") == 11);
            Until(() => AroundMe().Any(r => r.Username == name && r.StatsTopValue == 11));
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void WindowEdgesDecideTheRunsAndEveryBallCanBePlayedUntilItsWindowCloses() {
            QuickPlay();
            Until(() => Commands.Click("Play"));
            // e places each swing 5 ms inside or outside a window edge.
            const float e = 0.005f;
            BowlingData b = Ball(0);
            (string, float, string)[] swings = {
                ("Hit", -b.FourOffset + e, "4-0"), ("Hit", -b.FourOffset - e, "6-0"),
                ("Slog", b.SlogSixOffset - e, "12-0"), ("Slog", b.SlogSixOffset + e, "16-0"),
            };
            // Scores are cumulative. A Hit just inside the early edge of the four window adds 4.
            // One just outside it adds 2, making 6. A Slog just inside the late edge of the six
            // window adds 6, making 12, and one just past that edge adds 4, making 16.
            foreach ((string button, float at, string score) in swings) {
                Bowl(0);
                Swing(button, 0, at);
                Assert.Equal(score, Text("Score"));
            }
            Bowl(0);
            // Just before the early edge of the widest window, the Hit scores nothing and costs
            // the first wicket.
            Swing("Hit", 0, -b.TwoOffset - e);
            Until(() => Text("Hint") == "Too early!" && Text("Score") == "16-1");
            Bowl(0);
            // Just after the late edge of the Slog four window, the swing is too late and costs
            // the second wicket.
            Swing("Slog", 0, b.SlogFourOffset + e);
            Until(() => Text("Hint") == "Too late!" && Text("Score") == "16-2");

            // The last moment of the widest window of every ball still sends it away from the wicket.
            for (int i = 0; i < 10; i++) {
                Bowl(i);
                // Each ball adds 2 at the late edge of its own widest window, so after ball i the
                // score is 16 + 2(i + 1) = 18 + 2i, ending at 36-2.
                Swing("Hit", i, Ball(i).TwoOffset - e);
                Assert.Equal(18 + 2 * i + "-2", Text("Score"));
            }
            // Five overs end the innings with lives left.
            for (int i = 0; i < 14; i++) {
                // Sixteen balls have gone, so 14 more make 30 balls, five six-ball overs. Fourteen
                // sixes add 84 to 36, giving 120.
                Bowl(i % 10);
                Swing("Slog", i % 10, 0);
            }
            Until(Ended);
            // The end panel shows the runs alone, while the in-game label also shows the two
            // wickets.
            Assert.Equal("120", Text("Score"));
            Assert.Equal("120-2", Game().inGameScoreLabel.text);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void EndPanelAddsStadiumAndCharacterBonusesAndAWatchedAdDoublesTheReward() {
            // The setup adds a second skin, picks the x1.5 stadium and marks the tutorial done, so
            // no Play tap is needed before the first ball.
            QuickPlay(() => {
                GameState.Instance.Player.Skins.Add("Saeen");
                GameState.Instance.CurrentStadium = "City Stadium";
                PlayerPrefs.SetInt("BattingTutorialComplete", 1);
            });
            // The first two balls are slogged for sixes, and the five unplayed balls after them
            // take all five wickets.
            for (int i = 0; i < 7; i++) {
                Bowl(0);
                if (i < 2) {
                    Swing("Slog", 0, 0);
                }
            }
            Until(Ended);
            // 12 runs at x1.5, plus ceil(2 skins x 10% x 12) = 3.
            Assert.Equal(new[] { "12", "2", "x1.5", "3", "21" }, new[] { "Score", "Sixes", "StadiumBonus", "CharacterBonus", "TotalRuns" }.Select(Text));
            Until(() => (int)ServerState().SelectToken("Player.TotalScore") == 21);
            Click("Watch Ad");
            // Watching the ad shows the total as 2x21, and the server total grows by another 21,
            // to 42.
            Until(() => Text("TotalRuns") == "2x21" && Text("DoubleYourReward") == "Reward doubled!");
            Until(() => (int)ServerState().SelectToken("Player.TotalScore") == 42);

            Click("Play Again");
            // The second innings costs a second energy.
            Assert.Equal(GameConfig.PLAYER_MAX_ENERGY - 2, PlayerPrefs.GetInt("PlayerEnergyKey"));
            for (int i = 0; i < 5; i++) {
                Bowl(0);
            }
            Until(Ended);
            // With no runs scored, the end panel offers no ad to double the reward.
            Assert.Equal("0", Text("TotalRuns"));
            Assert.DoesNotContain(Commands.Active<UIButton>(), b => b.name == "WatchAd");
            Assert.Empty(EngineHost.Errors);
        }
    }
}
