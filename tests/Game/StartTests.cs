/*
 * Plays the start of the game through GameDriver: a first sign-up with its error messages, a first
 * run offline, and a returning player online and offline. It also covers the main menu's energy
 * refill, daily reward and exit prompt. The theory skips the scenes and calls UpdatePlayerEnergy
 * on a reset host, then reads the energy and time stamp it leaves in PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

namespace Tests.Game {
    // The start's jobs, played through scene 0 as the host builds it: sign-up, returning player,
    // main menu; then the energy rule's edges.
    public class StartTests {

        /// <summary>
        /// The letter p plus 12 hex digits of a new GUID, so each test signs up under a name no
        /// earlier run is likely to hold.
        /// </summary>
        static string NewName() {
            return "p" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        static float Energy() {
            // Single throws unless exactly one slider is active, so this also checks that the menu
            // shows a single energy bar.
            return Commands.Active<UISlider>().Single().value;
        }

        static void SaveOnServer(JObject state) {
            bool saved = false;
            // Uses the credentials the game stored in PlayerPrefs. If the save fails, saved never
            // turns true.
            Singleton<CaldeniaServerManager>.Instance.SaveUserData(PlayerPrefs.GetString("UsernameKey"), PlayerPrefs.GetString("UserPasswordKey"), state, r => saved = r.IsSuccess);
            Until(() => saved);
        }

        [Fact]
        public void FirstRunSignsUpSavesTheStateAndOpensTheMenu() {
            Start();
            Until(() => Commands.Active<UIInput>().Any());
            Type("");
            Assert.Equal("you must enter username first.", Text("Error"));

            string name = NewName();
            bool taken = false;
            // Registering name + "x" directly first means typing it next must bring the taken-name
            // error.
            Singleton<CaldeniaServerManager>.Instance.RegisterNewUser(name + "x", "pw", "", r => taken = r.IsSuccess);
            Until(() => taken);
            Type(name + "x");
            Until(() => Text("Error") == "The user name is taken.");
            SignUp(name);
            Assert.Equal("0", Text("PlayerScore"));
            Assert.Equal(1f, Energy());
            Assert.Equal("", Text("EnergyTimer"));
            Assert.Equal(50, GameDataHandler.Instance.MetaData.gameplayVariables.DailyBonus);
            Until(() => (string)ServerState().SelectToken("Player.Name") == name);
            Assert.Equal("Town Ground", (string)ServerState()["CurrentStadium"]);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void FirstRunOfflineLoadsTheDefaultStateOnTheDevice() {
            Start(offline: true);
            Until(() => Text("PlayerName") == "Default");
            Assert.Equal("0", Text("PlayerScore"));
            Assert.Equal(new[] { 1f, 1f }, new[] { MasterAudio.BusVolumes["Music"], MasterAudio.BusVolumes["Sfx"] });
            Assert.DoesNotContain(Commands.Active<Popup>(), p => p.name == "LoadingPopup");
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ReturningPlayerLogsInByItselfOrOfflineUsesTheDeviceCopy() {
            // One prefs file is shared by all three starts, so the later starts find what the
            // first one stored.
            string prefs = Path.Combine(Path.GetTempPath(), NewName() + ".json"), name = NewName();
            Start(prefs);
            SignUp(name);
            Until(() => (string)ServerState().SelectToken("Player.Name") == name);
            JObject played = ServerState();
            played["Player"]["TotalScore"] = 80;
            SaveOnServer(played);

            Start(prefs);
            Until(() => Text("PlayerScore") == "80");
            Assert.Equal(name, Text("PlayerName"));

            Start(prefs, offline: true);
            Until(() => Text("PlayerName") == name);
            // The 80 was saved only on the server, so offline the device copy still shows 0.
            Assert.Equal("0", Text("PlayerScore"));
            Assert.Empty(EngineHost.Errors);
            File.Delete(prefs);
        }

        [Fact]
        public void MainMenuRefillsEnergyGivesTheDailyRewardAndAsksBeforeExit() {
            // 7 points, the next one due 5 seconds after the start.
            Start(prefs: () => {
                PlayerPrefs.SetInt("PlayerEnergyKey", 7);
                // The stamp lies the recover delay minus 5 seconds in the past. The slider's 0.7
                // is 7 of the maximum 10.
                PlayerPrefs.SetString("TimeStampKey", DateTime.UtcNow.AddSeconds(5 - GameConfig.ENERGY_RECOVER_DELAY * 60).Ticks.ToString());
            });
            SignUp(NewName());
            Until(() => Text("EnergyTimer") == "00:01");
            Assert.Equal(0.7f, Energy());
            // The game is away past the refill time, so no tick shows 00:00.
            System.Threading.Thread.Sleep(3000);
            Until(() => Energy() == 0.8f);
            Until(() => Text("EnergyTimer").StartsWith("05:5"));
            Assert.Equal(8, PlayerPrefs.GetInt("PlayerEnergyKey"));

            Until(() => Text("Message")?.StartsWith("Your daily reward is here. Collect 50 coins.") == true);
            Click("Claim");
            Assert.Equal("50 reward bonus claimed!", Text("Message"));
            Assert.Equal("50", Text("PlayerScore"));
            Until(() => (int?)ServerState().SelectToken("Player.TotalScore") == 50);

            Click("OK");
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
            Assert.Equal("Are you sure you want to exit?", Text("Message"));
            Click("Yes");
            Assert.True(EngineHost.QuitRequested);
            Assert.Empty(EngineHost.Errors);
        }

        /// <summary>
        /// The cases fit a 6-minute delay and a maximum of 10. 13 minutes give two points with 1
        /// minute over, so the next is due in 5. 600 minutes would give 100 points but stop at 10,
        /// and the stamp is removed. A stamp 30 minutes ahead leaves 7 and puts the next point at
        /// 30 + 6 = 36.
        /// </summary>
        [Theory]
        [InlineData(13, 9, 5)]       // two points back; the next is due one delay after the last
        [InlineData(600, 10, null)]  // never above the maximum, and then nothing is due
        [InlineData(-30, 7, 36)]     // a clock set back gives nothing and takes nothing
        public void EnergyComesBackOnePointPerDelayUpToTheMaximum(double minutesAgo, int energy, int? dueInMinutes) {
            EngineHost.Reset();
            PlayerPrefs.SetInt("PlayerEnergyKey", 7);
            PlayerPrefs.SetString("TimeStampKey", DateTime.UtcNow.AddMinutes(-minutesAgo).Ticks.ToString());
            GameDataHandler data = Singleton<GameDataHandler>.Instance;
            data.UpdatePlayerEnergy();
            Assert.Equal(energy, PlayerPrefs.GetInt("PlayerEnergyKey"));
            Assert.Equal(dueInMinutes.HasValue, PlayerPrefs.HasKey("TimeStampKey"));
            if (dueInMinutes.HasValue) {
                // Time passes between setting the stamp and this check, so the due time may fall
                // up to 0.1 minutes short.
                Assert.InRange((data.LastEnergyLossTime + data.RemainingTime - DateTime.UtcNow).TotalMinutes, dueInMinutes.Value - 0.1, dueInMinutes.Value);
            }
        }
    }
}
