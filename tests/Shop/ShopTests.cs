/*
 * Drives the main menu's shop and store as a player would. It checks prices and runs on screen,
 * what the game saves in PlayerPrefs and on the server, and that leaving returns to the menu.
 * Every test starts with NewPlayer, whose daily reward leaves 50 runs. SelectUnlock reads the
 * sprite of the select/unlock button, and Centred reads the colour of the centred item. Purchase
 * outcomes come from SmartIAPAgent, either as a failure event or through CompletePurchaseForTest,
 * while the store's own buttons and confirmations are tapped as usual.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

namespace Tests.Shop {
    // The shop, the store and a paid purchase, played through scene 0 as the host builds it; then
    // the unlock and stadium order rules and the unpaid and paid purchase paths.
    public class ShopTests {

        // A new player who has claimed the daily reward: 50 runs.
        static void NewPlayer(Action prefs = null) {
            // prefs is handed to Start; the last test uses it to seed energy and its timestamp.
            Start(prefs: prefs);
            SignUp("p" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Until(() => Text("Message")?.StartsWith("Your daily reward") == true);
            Click("Claim");
            Click("OK");
        }

        static string SelectUnlock() {
            // Null when no such button is active, which is how a locked item with no price shows.
            return Commands.Active<UIButton>().SingleOrDefault(b => b.name == "SelectUnlock")?.normalSprite;
        }

        static Color Centred() {
            // Colour of the sprite on the item that the UICenterOnChild component holds centred;
            // gray marks a stadium that cannot be unlocked yet.
            return Commands.Active<UICenterOnChild>().Single().centeredObject.GetComponent<UISprite>().color;
        }

        static void OpenStore(string pack) {
            Click("Buy Runs");
            Until(() => Text("ItemName") == pack);
        }

        [Fact]
        public void ShopUnlocksAndSelectsASkinAndAStadium() {
            NewPlayer();
            // 50 + 2550 gives 2600 runs.
            GameState.Instance.UpdateTotalScore(2550);  // won in innings
            Click("Shop");
            Until(() => Text("ItemName") == "Ustad");
            // The order of skins in the shop; Ustad comes first and is already owned, so it shows
            // a select button.
            Assert.Equal(new[] { "UstadShop", "SaeenShop", "ShahzadaShop", "BabaShop" }, Commands.Active<ShopItem>().Select(i => i.GetComponent<UISprite>().spriteName));
            Assert.Equal("SelectButton", SelectUnlock());
            Click("Next");
            Assert.Equal(("500", "Calm at the crease, wild with the bat.", "UnlockButton"), (Text("ItemPrice"), Text("ItemDescription"), SelectUnlock()));
            Click("SelectUnlock");
            // Unlocking Saeen at 500 leaves 2600 - 500 = 2100, and the button turns into Select.
            Assert.Equal(("2100", "SelectButton"), (Text("PlayerScore"), SelectUnlock()));
            // Each save is sent at once and may overtake an earlier one, so a tap waits for the last.
            Until(() => ServerState().SelectToken("Player.Skins").Count() == 2);
            Click("SelectUnlock");
            // Selecting Saeen sets the AudioLanguage pref to that skin's name.
            Assert.Equal("Saeen", PlayerPrefs.GetString("AudioLanguage"));
            Until(() => (string)ServerState()["CurrentSkin"] == "Saeen");

            Click("Stadiums");
            Click("Next");
            Assert.Equal("City Stadium", Text("ItemName"));
            Click("SelectUnlock");
            // The stadium unlock takes 2000, because 2100 - 2000 = 100.
            Assert.Equal("100", Text("PlayerScore"));
            Until(() => (int)ServerState().SelectToken("Player.TotalScore") == 100);
            Click("SelectUnlock");
            Until(() => (string)ServerState()["CurrentStadium"] == "City Stadium");

            Click("Players");
            Click("SelectUnlock");  // Ustad speaks the default language
            // Back on Ustad, AudioLanguage returns to Urdu.
            Assert.Equal("Urdu", PlayerPrefs.GetString("AudioLanguage"));
            Click("Back");
            // Leaving the shop, the menu shows the remaining 100 runs, the selected stadium and
            // the selected skin.
            Assert.Equal("100", Text("PlayerScore"));
            Assert.Contains("Stadium: picture City Stadium", Commands.Screen());
            Assert.Contains("PlayerImage: picture Ustad", Commands.Screen());  // its picture or head shake
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void UnlockNeedsTheRunsAndEachStadiumThePreviousOne() {
            NewPlayer();
            Click("Shop");
            Click("Stadiums");
            Click("Next");
            Click("SelectUnlock");
            // 50 runs are short of the stadium's price. Answering No to the prompt leaves the
            // runs, the button and ownership unchanged.
            Assert.StartsWith("You are a few Runs short!", Text("Message"));
            Click("No");
            Assert.Equal(("50", "UnlockButton"), (Text("PlayerScore"), SelectUnlock()));
            Assert.DoesNotContain("City Stadium", GameState.Instance.Player.Stadiums);

            Click("Next");
            Assert.Equal(("National Stadium", "Requires all previous Stadiums to be unlocked"), (Text("ItemName"), Text("ItemDescription")));
            // National Stadium stays locked while City Stadium is not owned: no price, no button,
            // and a gray item.
            Assert.Equal((null, null, Color.gray), (Text("ItemPrice"), SelectUnlock(), Centred()));
            // The state is changed directly, and Previous then Next shows the page again so it
            // reads the new state.
            GameState.Instance.Player.Stadiums.Add("City Stadium");
            Click("Previous");
            Click("Next");
            Assert.Equal(("5000", "UnlockButton", Color.white), (Text("ItemPrice"), SelectUnlock(), Centred()));
            // 50 of 5000 is not enough, and Yes on the prompt opens the store at its first pack.
            Click("SelectUnlock");
            Click("Yes");
            Until(() => Text("ItemName") == "Asia Cup of Runs");
            // The Escape press is handled on the next step, which closes the store straight back
            // to the menu with runs unchanged and no prompt.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step();
            Assert.Equal(("50", null), (Text("PlayerScore"), Text("Message")));  // and no exit prompt
            Assert.Single(Commands.Active<MainMenuUIHandler>());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void StorePagesThroughThePacksAndRestoresNothing() {
            NewPlayer();
            OpenStore("Asia Cup of Runs");
            // The store pages through seven items.
            Assert.Equal(7, Commands.Active<InAppsItem>().Count());
            Assert.Equal(("$0.99", "2000"), (Text("ItemPrice"), Text("ItemReward")));
            Click("Next");
            Assert.Equal(("Champions Trophy of Runs", "$1.99", "5000"), (Text("ItemName"), Text("ItemPrice"), Text("ItemReward")));
            // From the second item, six Nexts would reach an eighth item. The last press therefore
            // stays on the final item, Remove Ads, which grants no runs.
            for (int i = 0; i < 6; i++) {
                Click("Next");
            }
            Assert.Equal(("Remove Ads", null), (Text("ItemName"), Text("ItemReward")));
            Click("Previous");
            Assert.Equal("Energy Refill", Text("ItemName"));
            // Five steps after Restore, nothing has changed: no runs added and ads not removed.
            Click("Restore");
            EngineHost.Step(5);
            Assert.Equal(("50", 0), (Text("PlayerScore"), PlayerPrefs.GetInt("AdsRemovedKey")));
            Click("Back");
            Assert.Single(Commands.Active<MainMenuUIHandler>());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void ACompletedPurchaseCreditsThePacksRunsAndSavesThem() {
            NewPlayer();
            OpenStore("Asia Cup of Runs");
            // Completing the first pack adds its 2000 runs at once, and the new total of 2050
            // reaches the server.
            SmartIAPAgent.CompletePurchaseForTest("com.beltenor.supercricket.asiacupruns");
            Assert.Equal("2050", Text("PlayerScore"));
            Until(() => (int)ServerState().SelectToken("Player.TotalScore") == 2050);
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void OutOfEnergyBuyIsUnpaidUntilTheStoreReportsThePurchase() {
            NewPlayer(() => {
                // Zero energy stamped with the current time, so no energy has come back by the
                // time Quick Play is tapped.
                PlayerPrefs.SetInt("PlayerEnergyKey", 0);
                PlayerPrefs.SetString("TimeStampKey", DateTime.UtcNow.Ticks.ToString());
            });
            string failed = null;
            // Keeps the product of the last failed purchase.
            SmartIAPAgent.OnPurchaseFailed += (sku, error) => failed = sku;
            Click("Quick Play");
            Click("Buy");
            Until(() => Text("ItemName") == "Energy Refill");
            Click("Buy");
            Assert.Equal("Do you want to make this purchase?", Text("Message"));
            // Declining the confirmation starts no purchase, so no failure is reported.
            Click("No");
            Assert.Null(failed);
            Click("Buy");
            Click("Yes");
            // Confirming starts a purchase that fails, and energy stays at 0 and runs at 50.
            Until(() => failed == "com.beltenor.supercricket.energyrefill");
            Assert.Equal((0, "50"), (PlayerPrefs.GetInt("PlayerEnergyKey"), Text("PlayerScore")));

            SmartIAPAgent.CompletePurchaseForTest("com.beltenor.supercricket.energyrefill");
            // Completing the refill and ad-removal purchases sets AdsRemovedKey without touching
            // runs, and back on the menu the energy slider is full.
            SmartIAPAgent.CompletePurchaseForTest("com.beltenor.supercricket.removeads");
            Assert.Equal((1, "50"), (PlayerPrefs.GetInt("AdsRemovedKey"), Text("PlayerScore")));
            Click("Back");
            Assert.Equal(1f, Commands.Active<UISlider>().Single().value);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
