// The shop (issue 6): buying items with coins, not enough coins and the video offer, coin packs,
// the server's tuning, and coins kept on the device and on the server across restarts.
using System.IO;
using Host;
using UnityEngine.UI;
using Xunit;
using static Tests.Fresh;
using S = ScreenManager.eScreens;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Paths of the first three solo item buttons. The tests link Sombrero to items[1], Scarf
        /// to items[2] and Crown to items[3].
        /// </summary>
        const string Sombrero = "SoloItemsContent/ItemElement(Clone)#1", Scarf = "SoloItemsContent/ItemElement(Clone)#2", Crown = "SoloItemsContent/ItemElement(Clone)#3";
        /// <summary>
        /// The expected text of the coin pack page: name, price and coins for each of three packs.
        /// </summary>
        const string Packs = "Small pack | 0.99 | 1000 | Medium pack | 2.99 | 3500 | Large pack | 4.99 | 7500";

        /// <summary>
        /// The balance is read from IAPManager.instance on every use, so each assertion sees the
        /// current amount.
        /// </summary>
        static int Coins { get { return IAPManager.instance.Coins; } }

        /// <summary>A start with that many coins given by the game (to the server when signed in), on the survival select page.</summary>
        static Player Survival(int coins, string folder = null, bool online = true)
        {
            // folder and online go straight through to Start. A zero coin count skips AddCoins
            // entirely.
            Player p = Start(folder: folder, online: online);
            if (coins > 0) IAPManager.instance.AddCoins(coins, () => { });
            p.Click("Btn1P");
            // Two seconds let the screen change finish before currentScreen is checked.
            p.Seconds(2);
            Assert.Equal(S.ES_PLAYER_SELECT_SURVIVAL, ScreenManager.sInst.currentScreen);
            return p;
        }

        /// <summary>
        /// Shared check after a popup closes: the select and back sets are shown, and none of the
        /// purchase or crest popups are.
        /// </summary>
        static void AssertBackOnThePage()
        {
            Assert.Equal(S.ES_PLAYER_SELECT_SURVIVAL, ScreenManager.sInst.currentScreen);
            Assert.True(Shown(S.ES_SELECT_SET) && Shown(S.ES_BACK_SET));
            Assert.False(Shown(S.ES_PURCHASE_BUY) || Shown(S.ES_PURCHASE_BOUGHT) || Shown(S.ES_PURCHASE_NOT_ENOUGH) || Shown(S.ES_POPUP_BACKGROUND_CREST));
        }

        [Fact]
        public void BuyingAnItemTakesItsPriceOwnsItAndRefreshesTheGrids()
        {
            Player p = Survival(1000);
            p.Click(Sombrero);
            Assert.True(Shown(S.ES_PURCHASE_BUY) && !Shown(S.ES_SELECT_SET));
            Assert.Contains("Buy Sombrero? | A wide hat. | <sprite=1><size=26>x</size>300 | image ITEM_SOMBRERO", p.Describe());
            // The coin pack button is disabled while the buy popup is up.
            Assert.False(CoinsManager.sInst.buyCoinPackButton.interactable);
            // Backing out of the popup charges nothing, so the balance stays at 1000.
            p.Click("BtnBack");
            AssertBackOnThePage();
            Assert.Equal(1000, Coins);

            p.Click(Sombrero);
            p.Click("BtnBuy");
            // 1000 less the Sombrero's price of 300 leaves 700.
            Assert.Equal(700, Coins);
            Assert.True(Shown(S.ES_PURCHASE_BOUGHT) && !Shown(S.ES_PURCHASE_BUY) && !Shown(S.ES_BACK_SET));
            Assert.Contains("You bought Sombrero! | image ITEM_SOMBRERO", p.Describe());
            Assert.True(SetupManager.sInst.items[1].bought);
            p.Click("BtnBoughtOk");
            AssertBackOnThePage();
            // The bought item is disabled in both the solo grid and the P1 grid, so both grids
            // were rebuilt.
            Assert.False(p.Find(Sombrero).GetComponent<Button>().interactable);
            Assert.False(p.Find("P1ItemsContent/ItemElement(Clone)#1").GetComponent<Button>().interactable);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void APurchaseTheServerRefusesSaysSoAndReEnablesBuy(bool signedInAtBoot)
        {
            Player p = Survival(signedInAtBoot ? 2000 : 0, online: signedInAtBoot);
            // Without sign-in at boot, the coins are added after the start instead, so both cases
            // reach 2000 before any purchase.
            if (!signedInAtBoot) IAPManager.instance.AddCoins(2000, () => { });
            // A sale on the sombrero: each sync of the shop reads its discount again.
            PlayFab.StandInServer.AddCatalogItem(Catalog.ItemsCatalog, SetupManager.sInst.items[1].playfabID, 300, "{\"DISCOUNT_PERCENTAGE\":\"10\"}");
            p.Seconds(1);
            p.Click(Sombrero);
            // With the server offline, Buy fails: the message appears, BtnBuy is back, the spinner
            // is off, and neither the balance nor the bought flag changes.
            PlayFab.StandInServer.Online = false;
            p.Click("BtnBuy");
            Assert.Equal("The item could not be bought.", Message());
            Assert.True(p.Find("BtnBuy").activeInHierarchy && !p.Find("BuySpinner").activeSelf);
            Assert.Equal(2000, Coins);
            Assert.False(SetupManager.sInst.items[1].bought);

            PlayFab.StandInServer.Online = true;
            // Back online, pressing Buy again in the same popup succeeds without reopening it.
            p.Click("BtnBuy");
            Assert.True(Shown(S.ES_PURCHASE_BOUGHT));
            Assert.True(SetupManager.sInst.items[1].bought);

            p.Click("BtnBoughtOk");
            p.Click(Scarf);
            // The scarf takes the same path, a refused Buy and then a retry; the final balance
            // must be 900.
            PlayFab.StandInServer.Online = false;
            p.Click("BtnBuy");
            PlayFab.StandInServer.Online = true;
            p.Click("BtnBuy");
            Assert.True(Shown(S.ES_PURCHASE_BOUGHT) && SetupManager.sInst.items[2].bought);
            Assert.Equal(900, Coins);
        }

        [Theory]
        [InlineData(650, true)]
        [InlineData(649, false)]
        public void NotEnoughCoinsOffersTheVideoOnlyWhenOneRewardCoversTheGap(int coins, bool offered)
        {
            // Scarf costs 800. With the 150-coin video reward that the signed-in start loads, 650
            // + 150 reaches 800 but 649 + 150 falls one short, so only the first case shows
            // BtnVideoCoins.
            Player p = Survival(coins);
            p.Click(Scarf);
            Assert.True(Shown(S.ES_PURCHASE_NOT_ENOUGH) && !Shown(S.ES_PURCHASE_BUY));
            Assert.Contains("You need 800 coins for Scarf.", p.Describe());
            Assert.Equal(offered, p.Find("BtnVideoCoins").activeSelf);
            Assert.True(p.Find("BtnBuyCoins").activeSelf);
        }

        [Fact]
        public void AWatchedVideoAddsTheRewardAndGoesOnToBuyingAndASkippedOneSaysItFailed()
        {
            Player p = Survival(700);
            p.Click(Scarf);
            Heyzap.HZIncentivizedAd.StandInViewerSkips = true;
            // A skipped video shows the failure message, adds nothing and stays on the not-enough
            // popup.
            p.Click("BtnVideoCoins");
            Assert.Equal("The video could not be shown.", Message());
            Assert.Equal(700, Coins);
            Assert.True(Shown(S.ES_PURCHASE_NOT_ENOUGH));

            Heyzap.HZIncentivizedAd.StandInViewerSkips = false;
            p.Click("BtnVideoCoins");
            // A watched video gives 700 + 150 = 850, which moves straight on to the buy popup;
            // buying the scarf at 800 leaves 50.
            Assert.Equal(850, Coins);
            Assert.True(Shown(S.ES_PURCHASE_BUY) && !Shown(S.ES_PURCHASE_NOT_ENOUGH));
            p.Click("BtnBuy");
            Assert.Equal(50, Coins);
        }

        [Fact]
        public void BuyCoinsOpensThePacksAndComingBackWithEnoughGoesOnToThePurchase()
        {
            Player p = Survival(0);
            p.Click(Crown);
            // With 0 coins, no video reward covers the crown, so no video is offered.
            Assert.False(p.Find("BtnVideoCoins").activeSelf);
            p.Click("BtnBuyCoins");
            Assert.True(Shown(S.ES_COIN_PACK_BUY));
            // Leaving the pack page returns to the not-enough popup, not to the buy popup.
            p.Click("BtnBack");
            Assert.True(Shown(S.ES_PURCHASE_NOT_ENOUGH) && !Shown(S.ES_COIN_PACK_BUY) && !Shown(S.ES_PURCHASE_BUY));

            p.Click("BtnBuyCoins");
            Prime31.IAP.StandInSetPaysForTests(true);
            // Once StandInSetPaysForTests(true) is set, CoinPack1 adds 3500. That covers the
            // crown, so the buy popup opens, and buying leaves 1000, making the crown cost 2500.
            p.Click("CoinPack1/CoinPackButton(Clone)");
            Assert.Equal(3500, Coins);
            Assert.True(Shown(S.ES_PURCHASE_BUY) && !Shown(S.ES_COIN_PACK_BUY) && !Shown(S.ES_PURCHASE_NOT_ENOUGH));
            p.Click("BtnBuy");
            Assert.Equal(1000, Coins);
            Assert.True(SetupManager.sInst.items[3].bought);
        }

        [Fact]
        public void CoinPackPageOpensOnceSignedInWithThePacksAnUnpaidPurchaseLeavesTheBalanceAndAPaidOneAddsThePack()
        {
            Player p = Start(online: false);
            p.Seconds(3);
            p.Click("BtnCoins");
            Assert.False(Shown(S.ES_COIN_PACK_BUY));
            // Offline, BtnCoins refuses with a message and the pack page stays shut.
            Assert.Equal("Not connected to the game server.", Message());

            p.Seconds(3);
            // An Android store gives the price as the device shows it.
            Prime31.IAP.StandInAddProduct(Catalog.CoinPackIds[1].ToLower(), "2,99 €", "EUR");
            PlayFab.StandInServer.Online = true;
            p.Click("BtnCoins");
            Assert.True(Shown(S.ES_COIN_PACK_BUY));
            Assert.Contains(Packs.Replace("2.99", "2,99 €"), p.Describe());
            // Without the pays setting, the purchase fails: coins stay 0, the page closes and the
            // main menu is current.
            p.Click("CoinPack0/CoinPackButton(Clone)");
            Assert.Equal("The purchase did not go through.", Message());
            Assert.Equal(0, Coins);
            Assert.False(Shown(S.ES_COIN_PACK_BUY));
            Assert.Equal(S.ES_MAIN_MENU, ScreenManager.sInst.currentScreen);

            p.Seconds(3);
            p.Click("BtnCoins");
            Prime31.IAP.StandInSetPaysForTests(true);
            p.Click("CoinPack1/CoinPackButton(Clone)");
            Assert.Equal(3500, Coins);
            var sale = UnityEngine.Cloud.Analytics.UnityAnalytics.events.FindLast(e => e.name == "Transaction").data;
            // The last Transaction analytics event must carry amount 2.99 as a decimal and
            // currency EUR, read from the "2,99 €" product.
            Assert.True((decimal)sale["amount"] == 2.99m && (string)sale["currency"] == "EUR");
        }

        [Fact]
        public void ServerTuningReplacesTheDefaultsAtSignInAndIsKeptForAnOfflineStart()
        {
            // The same folder is passed to every Start, so data saved by one start is read by the
            // next.
            string folder = Folder();
            Player p = Start(folder: folder, online: false);
            // An offline first start keeps the defaults 10, 500, 50 and 0. Signing in replaces
            // them with 25, 150, 75 and 7500. An offline start after Quit still has 25, 150 and
            // 75; the coin pack is not checked there.
            Assert.Equal(new[] { 10, 500, 50, 0 }, new[] { Settings.sInst.multiplayerGoalBonus, Settings.sInst.videoCoinReward, Settings.sInst.survivalRoundWinBonus, SetupManager.sInst.coinPacks[2].coinsAwarded });
            p = Start(folder: folder);
            Assert.Equal(new[] { 25, 150, 75, 7500 }, new[] { Settings.sInst.multiplayerGoalBonus, Settings.sInst.videoCoinReward, Settings.sInst.survivalRoundWinBonus, SetupManager.sInst.coinPacks[2].coinsAwarded });
            p.Quit();
            Start(folder: folder, online: false);
            Assert.Equal(new[] { 25, 150, 75 }, new[] { Settings.sInst.multiplayerGoalBonus, Settings.sInst.videoCoinReward, Settings.sInst.survivalRoundWinBonus });
        }

        [Fact]
        public void CoinsAndItemsAreKeptAcrossRestartsOnTheDeviceAndOnTheServer()
        {
            string folder = Folder();
            Player p = Survival(1000, folder);
            p.Click(Sombrero);
            p.Click("BtnBuy");
            p.Quit();
            // The saved prefs file must not contain ITEM_SOMBRERO after the purchase.
            Assert.DoesNotContain("ITEM_SOMBRERO", File.ReadAllText(Path.Combine(folder, "playerprefs.txt")));

            // An offline restart from the same folder still has 700 coins and an owned sombrero,
            // both read from the device.
            p = Survival(0, folder, online: false);
            Assert.Equal(700, Coins);
            Assert.False(p.Find(Sombrero).GetComponent<Button>().interactable);
            p.Quit();

            File.Delete(Path.Combine(folder, "playerprefs.txt"));
            // Once the prefs file is deleted, a signed-in start must get the same balance and
            // ownership from the server.
            p = Survival(0, folder);
            Assert.Equal(700, Coins);
            Assert.False(p.Find(Sombrero).GetComponent<Button>().interactable);
        }

        [Fact]
        public void CoinsAwardedOfflineAreKeptAndAddedToTheAccountAtTheNextSignIn()
        {
            string folder = Folder();
            Player p = Start(folder: folder, online: false);
            // f1 and four OPT presses reach the "100 Coins" entry. The description reports all 100
            // as not synced.
            p.Key("f1");
            for (int i = 0; i < 4; i++) p.Gui("OPT " + i);
            p.Gui("100 Coins");
            Assert.Equal(100, Coins);
            Assert.Contains("coins: 100 (100 not synced)", p.Describe());
            p.Quit();

            p = Start(folder: folder);
            // At sign-in the offline coins are sent up: the balance stays 100 and storedCoins
            // drops to 0. The run after the prefs are deleted shows the server holds them.
            Assert.Equal(100, Coins);
            Assert.Equal(0, IAPManager.instance.storedCoins);
            p.Quit();
            File.Delete(Path.Combine(folder, "playerprefs.txt"));
            Start(folder: folder);
            Assert.Equal(100, Coins);
        }
    }
}
