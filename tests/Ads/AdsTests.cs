/*
 * Drives the main menu through GameDriver's helpers. The first test checks that the daily reward's
 * ad doubles the reward only when watched to the end, both with and without the UnityAdsAgent
 * object. The second checks that the credits scroll out and hand back to settings, and each test
 * ends with no host errors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static GameDriver;
using static Tests.Library.ServiceTests;

namespace Tests.Ads {
    // The daily reward's ad, and settings with the credits, in the main menu as the host builds it.
    public class AdsTests {

        [Theory]
        [InlineData(true, ShowResult.Finished, "100")]
        [InlineData(true, ShowResult.Skipped, "0")]
        [InlineData(false, ShowResult.Finished, "100")]  // no Unity Ads: a cached Vungle video
        public void OnlyAWatchedAdDoublesTheDailyReward(bool unityAds, ShowResult result, string runs) {
            Start();
            if (!unityAds) {
                Object.DestroyImmediate(GameObject.Find("UnityAdsAgent"));
            }
            SignUp(NewName());
            Until(() => Text("Message")?.EndsWith("Watch Ad to double reward.") == true);
            // Set before the click so that the ad the click opens reports this result.
            Advertisement.nextResult = result;
            Assert.True(Commands.Click("Watch Ad"));
            // Sound is muted while the ad runs and must come back on once it closes.
            Assert.True(MasterAudio.IsMuted);
            Until(() => !MasterAudio.IsMuted);
            Assert.Equal(runs, Text("PlayerScore"));
            Assert.Equal(runs == "100" ? "100 reward bonus claimed!" : null, Text("Message"));
            // Only a skipped ad leaves the daily reward still to be claimed.
            Assert.Equal(runs == "0", GameUtils.HasDailyReward());
            Until(() => (string)ServerState().SelectToken("Player.TotalScore") == runs);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void CreditsScrollToTheEndThenSettingsShowAgain() {
            Start();
            string name = NewName();
            SignUp(name);
            Click("Settings");
            Click("Credits");
            UIScrollBar scroll = Commands.Active<UIScrollBar>().Single();
            Until(() => scroll.value == 1f);
            Assert.Equal("Credits", Text("Title"));
            Until(() => Text("Title") == "Settings");
            // A destroyed Unity object compares equal to null, so this proves the credits' scroll
            // bar was removed when settings came back.
            Assert.True(scroll == null);
            Assert.Empty(Commands.Active<CreditsUIHandler>());

            Click("Back");
            Assert.Equal(name, Text("PlayerName"));
            Assert.Empty(EngineHost.Errors);
        }
    }
}
