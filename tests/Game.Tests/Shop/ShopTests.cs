/*
 * Drives the shop from the main menu of a booted GameSession by clicking command paths such as
 * Boosts/201/BuyButton, then checks the inventory, the game state, the views shown, logged events
 * and shop signals. Boot, OpenShop, Click and Labels are shared with ShopRulesTests through a
 * static import. Click waits up to 5 for its path before clicking and fails with that path as its
 * message. Each test disposes its session with using. Purchases that go through the store meet the
 * default test-purchase dialog, which is answered by clicking its GUI buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Tests.Social;
using UnityEngine.Host;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using Commands = UnityPlayer.Commands;

namespace Game.Tests.Shop
{
    /// <summary>
    /// The shop's jobs from the main menu of the booted game, through the player's clicks.
    /// </summary>
    public class ShopTests
    {
        /// <summary>
        /// The game booted to its main menu.
        /// </summary>
        internal static GameSession Boot()
        {
            var game = new GameSession();
            game.BootToMainMenu();
            return game;
        }

        /// <summary>
        /// Opens the shop from the main menu on the tab given and waits until its rows are there.
        /// </summary>
        internal static void OpenShop(GameSession game, string tab = null)
        {
            game.Command("click Shop");
            // Row 201's buy button on the first tab shown is the sign that the rows are built; tab
            // clicks only follow once it is found.
            Assert.True(game.RunUntil(() => Commands.Find("Boosts/201/BuyButton") != null, 5));
            // Null leaves the first tab, which is where the Boosts rows are.
            if (tab != null)
            {
                game.Command("click Tabs/" + tab);
            }
        }

        internal static void Click(GameSession game, string path)
        {
            // The path doubles as the assertion message, so a button that never appears is named
            // in the failure.
            Assert.True(game.RunUntil(() => Commands.Find(path) != null, 5), path);
            game.Command("click " + path);
        }

        [Fact]
        public void A_shield_bought_with_coins_is_in_the_inventory()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                inventory.Coins = 1000;
                var shields = inventory.Shields;
                OpenShop(game);

                Click(game, "Boosts/201/BuyButton");

                Assert.Equal(shields + 1, inventory.Shields);
                // Row 201 costs 300 coins: 1000 − 300 = 700.
                Assert.Equal(700, inventory.Coins);
            }
        }

        [Fact]
        public void A_medal_bought_is_sent_with_the_whistles_held_as_the_toot_count()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                inventory.Coins = 500;
                inventory.Whistles = 7;
                OpenShop(game);

                // Logged collects what is logged while the action runs; the 3 played after the
                // click let the event be sent before the capture ends.
                var logged = GameSession.Logged(() =>
                {
                    Click(game, "Boosts/202/BuyButton");
                    game.RunUntil(() => false, 3);
                });

                Assert.Equal(1, inventory.ScoreBoosts);
                // The event's JSON must carry tootCount 7, the whistles held; the trailing comma
                // makes sure 7 is the whole number and not the start of 70.
                Assert.Contains(logged, m => m.StartsWith("[RalneVan] Event: lot_purchased") && m.Contains("\"tootCount\":7,"));
            }
        }

        [Fact]
        public void The_shop_closed_sends_the_return_to_the_main_menu_with_the_shop_as_its_reason()
        {
            using (var game = Boot())
            {
                OpenShop(game);

                var logged = GameSession.Logged(() =>
                {
                    Click(game, "ShopView/Close");
                    Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 5));
                    game.RunUntil(() => false, 3);
                });

                // Last takes the newest matching event, in case more than one switch was sent
                // during the capture.
                var sent = logged.Last(m => m.StartsWith("[RalneVan] Event: switchUI_to_MainMenu"));
                // EndsWith pins reason as the last field of the event's JSON and Shop as its
                // value.
                Assert.EndsWith("\"reason\":\"Shop\"}", sent);
            }
        }

        [Fact]
        public void A_coins_pack_paid_in_the_store_fails_on_Buy_and_is_cancelled_on_Cancel_and_gives_nothing()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                var results = new List<string>();
                game.Get<ShopLotPurchaseFailed>().AddListener(lot => results.Add("failed " + lot.Id));
                game.Get<ShopLotPurchaseCancelled>().AddListener(lot => results.Add("cancelled " + lot.Id));
                OpenShop(game, "Store");

                // StorePaid stays false here, so Buy fails while Cancel cancels, and both paths
                // end in the same "cancelled" popup, which must be closed with Ok before the next
                // round.
                foreach (var button in new[] { "Buy", "Cancel" })
                {
                    Click(game, "Store/101/BuyButton");
                    Assert.True(game.RunUntil(() => Player.GuiButtons().Contains("Buy"), 5));
                    game.Command("click " + button);
                    Assert.True(game.RunUntil(game.IsShowing<MessagePopupView>, 5));
                    Assert.Contains("The purchase was cancelled", Labels(game.Get<IRootUIViewManager>().GetView<MessagePopupView>()));
                    Click(game, "MessagePopupView/Ok");
                }

                // Failed comes first (from Buy) and cancelled second (from Cancel), both for lot
                // 401, and no coins arrive.
                Assert.Equal(new[] { "failed 401", "cancelled 401" }, results);
                Assert.Equal(0, inventory.Coins);
                // Neither path may leave a loading popup up or a store purchase in progress.
                Assert.False(game.IsShowing<LoadingPopupView>());
                Assert.False(RalneVan.SdkMain.IAP.PurchaseInProgress);
            }
        }

        [Fact]
        public void A_video_watched_from_the_shop_gives_the_daily_coins_and_the_next_a_box()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                OpenShop(game, "EarnItems");
                Click(game, "Daily/Watch");
                // Coins start at 0 in this session, so reaching 100 means the daily reward
                // arrived.
                Assert.True(game.RunUntil(() => inventory.Coins == 100, 10));

                Click(game, "Sponsored/Watch");

                // The sponsored video gives a box rather than coins, so coins stay at 100 while
                // its Money gift of 100 to 200 waits in BagGifts.
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 10));
                var gift = game.Get<IGameState>().BagGifts.Single();
                Assert.Equal(BagGiftType.Money, gift.Gift);
                Assert.InRange((int)gift.Count, 100, 200);
                Assert.Equal(100, inventory.Coins);
            }
        }

        [Fact]
        public void A_box_bought_in_the_shop_opens_on_a_tap_and_gives_its_gift()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                inventory.Coins = 100;
                OpenShop(game);

                Click(game, "Boosts/204/BuyButton");
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 5));
                var gift = game.Get<IGameState>().BagGifts.Single();
                // Held reads the inventory amount that matches the gift's type, so the check works
                // whichever gift the box drew.
                var before = Held(inventory, gift);
                game.RunUntil(() => false, 1);
                game.Command("click BagOpeningView");

                // The amount must grow by exactly gift.Count, and the list of pending gifts must
                // be empty once the box is open.
                Assert.True(game.RunUntil(() => Held(inventory, gift) == before + gift.Count, 5));
                Assert.Empty(game.Get<IGameState>().BagGifts);
            }
        }

        /// <summary>
        /// The banner names the four players that shirt collections unlock, with their numbers.
        /// </summary>
        [Fact]
        public void The_mystery_box_banner_opens_from_the_shop_item_and_the_box_screen_and_closes()
        {
            using (var game = Boot())
            {
                game.Get<IInventory>().Coins = 100;
                OpenShop(game);

                // The banner is checked twice: once from the shop row's prizes button, and once
                // from the box view after buying.
                ShowsThePlayersAndCloses(game, "Boosts/204/ViewPrizes");
                Click(game, "Boosts/204/BuyButton");
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 5));
                ShowsThePlayersAndCloses(game, "BagOpeningView/ViewPrizes");

                // Closing the banner leaves the box view underneath still showing.
                Assert.True(game.IsShowing<BagOpeningView>());
            }
        }

        [Fact]
        public void The_mystery_box_banner_opens_after_the_mini_boxs_banner_was_shown()
        {
            using (var game = Boot())
            {
                // The mini box banner is shown and closed first, and the full banner must still
                // open from the shop afterwards.
                game.Get<IRootUIViewManager>().ShowModal<MiniMysteryBoxBannerView>();
                Click(game, "MiniMysteryBoxBannerView/Close");
                Assert.True(game.RunUntil(() => !game.IsShowing<MiniMysteryBoxBannerView>(), 5));
                OpenShop(game);

                ShowsThePlayersAndCloses(game, "Boosts/204/ViewPrizes");
            }
        }

        /// <summary>
        /// Opens the banner with the button given, checks that its labels include the players and
        /// their numbers, then closes it and waits until it is gone.
        /// </summary>
        private static void ShowsThePlayersAndCloses(GameSession game, string prizesButton)
        {
            Click(game, prizesButton);
            Assert.True(game.RunUntil(game.IsShowing<MysteryBoxBannerView>, 5));
            var labels = Labels(game.Get<IRootUIViewManager>().GetView<MysteryBoxBannerView>());
            // Subset lets the labels hold these texts in any order, alongside other text.
            Assert.Subset(new HashSet<string>(labels), new HashSet<string> { "Leo", "7", "Kai", "9", "Tom", "10", "Ben", "11" });
            Click(game, "MysteryBoxBannerView/Close");
            Assert.True(game.RunUntil(() => !game.IsShowing<MysteryBoxBannerView>(), 5));
        }

        [Fact]
        public void The_double_coins_banner_sells_the_double_coins_in_the_store_and_closes()
        {
            using (var game = Boot())
            {
                var cancelled = new List<string>();
                // Records the ObjID of each cancelled lot; the banner sells the DoubleCoins lot.
                game.Get<ShopLotPurchaseCancelled>().AddListener(lot => cancelled.Add(lot.ObjId));
                game.Get<IRootUIViewManager>().ShowModal<DoubleCoinBannerView>();

                Click(game, "DoubleCoinBannerView/BuyButton");
                // The test-purchase dialog draws GUI buttons, so the wait checks Player.GuiButtons
                // rather than a command path.
                Assert.True(game.RunUntil(() => Player.GuiButtons().Contains("Cancel"), 5));
                game.Command("click Cancel");
                // Cancelling shows a message popup, and its Ok must be clicked before the banner's
                // Close can be.
                Click(game, "MessagePopupView/Ok");
                Click(game, "DoubleCoinBannerView/Close");

                Assert.Equal(new[] { "DoubleCoins" }, cancelled);
                // The purchase was cancelled, so no bundle is owned.
                Assert.Empty(game.Get<IInventory>().BundlesOwned);
                Assert.False(game.IsShowing<DoubleCoinBannerView>());
            }
        }

        [Fact]
        public void The_main_menus_interstitial_is_cached_and_shown_when_the_menu_shows_again()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                var states = new List<TAdState>();
                // The listener is added before the first OnMainMenu, so every ad state change from
                // then on is recorded.
                game.Get<MainMenuAdStateChanged>().AddListener(states.Add);
                game.OnMainMenu();

                // Two round trips to the shop, each followed by OnMainMenu, give the cached ad a
                // showing of the menu to appear on.
                for (var i = 0; i < 2; i++)
                {
                    OpenShop(game);
                    Click(game, "ShopView/Close");
                    game.OnMainMenu();
                }

                Assert.Contains(TAdState.adShowing, states);
                // The menu's buttons, locked while the ad shows, answer again once it has closed.
                Click(game, "MainMenuView/Settings");
                Assert.True(game.RunUntil(game.IsShowing<SettingsView>, 5));
            }
        }

        /// <summary>
        /// Maps a box gift to the inventory count it adds to; any gift type outside these four
        /// throws, so the test fails instead of comparing the wrong count.
        /// </summary>
        private static int Held(IInventory inventory, BagGift gift)
        {
            switch (gift.Gift)
            {
                case BagGiftType.Money: return inventory.Coins;
                case BagGiftType.Shield: return inventory.Shields;
                case BagGiftType.Toot: return inventory.Whistles;
                case BagGiftType.Collection: return inventory.GetCollectionItemsCount(gift.Name);
                default: throw new InvalidOperationException("A gift the box does not hold: " + gift);
            }
        }

        internal static string[] Labels(Component view)
        {
            // GetComponentsInChildren skips inactive objects by default, so only the texts of
            // active labels are returned.
            return view.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
        }
    }
}
