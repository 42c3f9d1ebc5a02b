/*
 * Checks shop rules in the booted game using the ShopTests helpers. It covers coins or whistles
 * falling short, a whistle pack unlocking its rewards, an upgrade leaving the shop at its top
 * grade, the reward-video view limit (also under en-GB settings), coins bought from the offers,
 * and the main menu's quick shield buy. Each test sets inventory amounts directly, plays clicks as
 * commands, waits with RunUntil, and then asserts on the inventory, the views shown and their
 * labels.
 */
using System.Linq;
using RalneVan.Default.IAP;
using UnityEngine.Host;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using Commands = UnityPlayer.Commands;
using static Game.Tests.Shop.ShopTests;

namespace Game.Tests.Shop
{
    /// <summary>
    /// The rules the shop's jobs rest on, in the booted game.
    /// </summary>
    public class ShopRulesTests
    {
        /// <summary>
        /// One short, the text is the singular one.
        /// </summary>
        [Fact]
        public void Short_of_coins_or_whistles_the_offers_tell_how_many_are_missing_and_nothing_is_spent()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                // Row 201 costs 300 coins (ShopTests takes 1000 down to 700), so 120 leaves 180
                // missing.
                inventory.Coins = 120;
                // Lot 103 costs 30 whistles (the pack test takes 40 down to 10), so 29 is exactly
                // one short.
                inventory.Whistles = 29;
                var shields = inventory.Shields;
                OpenShop(game);

                Click(game, "Boosts/201/BuyButton");

                Assert.True(game.IsShowing<SpecialOffersView>());
                Assert.Contains("You need 180 more coins", Labels(game.Get<IRootUIViewManager>().GetView<SpecialOffersView>()));
                Assert.Equal(120, inventory.Coins);
                Assert.Equal(shields, inventory.Shields);
                Click(game, "SpecialOffersView/Close");
                // The offers view must be gone before the whistle click, so that the labels read
                // next come from the view that click opens.
                Assert.True(game.RunUntil(() => !game.IsShowing<SpecialOffersView>(), 5));
                Click(game, "Boosts/103/BuyButton");
                Assert.Contains("You need 1 more whistle", Labels(game.Get<IRootUIViewManager>().GetView<SpecialOffersView>()));
                Assert.Equal(29, inventory.Whistles);
            }
        }

        [Fact]
        public void A_pack_paid_in_whistles_unlocks_its_uniform_and_character()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                inventory.Whistles = 40;
                OpenShop(game);

                Click(game, "Boosts/103/BuyButton");

                // The 30 whistles are the only amount taken; the pack's rewards are unlocks, not
                // counts.
                Assert.Equal(10, inventory.Whistles);
                Assert.True(inventory.IsUniformUnlocked("Sam_Facebook"));
                Assert.True(inventory.IsCharacterUnlocked("Sam"));
            }
        }

        [Fact]
        public void An_upgrade_at_its_top_grade_is_no_longer_for_sale()
        {
            using (var game = Boot())
            {
                game.Get<IInventory>().Coins = 2000;
                OpenShop(game);

                Click(game, "Boosts/301/BuyButton");
                // The predicate never holds, so RunUntil plays the full half second, letting the
                // purchase's effects land before the checks.
                game.RunUntil(() => false, 0.5f);

                // One purchase at 1000 takes 2000 down to 1000; at grade 1 the row's BuyButton is
                // gone, so a second purchase cannot happen.
                Assert.Equal(1000, game.Get<IInventory>().Coins);
                Assert.Equal(1, game.Get<IProgressManager>().PowerupGrades.Single(g => g.Powerup == PowerupType.Boots && g.Target == ImprovementTarget.Duration).Grade);
                Assert.Null(Commands.Find("Boosts/301/BuyButton"));
            }
        }

        [Fact]
        public void Videos_stop_once_the_view_limit_is_reached()
        {
            using (var game = Boot())
            {
                var ad = game.Get<IAdController>();
                // ViewLimit is read from the config, so the loop follows whatever limit is
                // configured.
                var limit = game.Get<WELDAZO.Runner.Model.Config.IRunnerConfig>().AdTable.ViewLimit;

                for (var i = 0; i < limit; i++)
                {
                    // Each round waits for an ad that is ready, starts it and waits for it to
                    // leave the showing state, with 10 as RunUntil's limit for each wait.
                    Assert.True(game.RunUntil(() => ad.GetEarnCoinsAdState() == TAdState.adReadyToShow, 10));
                    ad.StartShowingEarnCoinsAd();
                    Assert.True(game.RunUntil(() => ad.GetEarnCoinsAdState() != TAdState.adShowing, 10));
                }

                // After exactly ViewLimit views, the ad is disabled and the controller reports
                // that no video is available.
                Assert.Equal(TAdState.adDisabled, ad.GetEarnCoinsAdState());
                Assert.Equal(EarnCoinsVideoState.Unavailable, game.Get<EarnCoinsController>().CurrState);
                Assert.Equal(limit, game.Get<IGameState>().RewardAdTimesWatched);
            }
        }

        /// <summary>
        /// The deadline is saved in the invariant culture and must read back under any region.
        /// </summary>
        [Fact]
        public void Under_british_regional_settings_videos_stay_stopped_once_the_view_limit_is_reached()
        {
            // The using block keeps the en-GB region in force for the whole session, from boot
            // through to disposal.
            using (Social.SocialGame.Region("en-GB"))
            using (var game = Boot())
            {
                var ad = game.Get<IAdController>();
                var limit = game.Get<WELDAZO.Runner.Model.Config.IRunnerConfig>().AdTable.ViewLimit;

                for (var i = 0; i < limit; i++)
                {
                    Assert.True(game.RunUntil(() => ad.GetEarnCoinsAdState() == TAdState.adReadyToShow, 10));
                    ad.StartShowingEarnCoinsAd();
                    Assert.True(game.RunUntil(() => ad.GetEarnCoinsAdState() != TAdState.adShowing, 10));
                }
                // Playing a further 15 with nothing to wait for means the disabled state is
                // checked after time has passed, not only right after the last view.
                game.RunUntil(() => false, 15);

                Assert.Equal(TAdState.adDisabled, ad.GetEarnCoinsAdState());
                Assert.Equal(limit, game.Get<IGameState>().RewardAdTimesWatched);
            }
        }

        [Fact]
        public void Coins_bought_from_the_offers_in_a_paid_store_are_given_and_the_offers_close()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                inventory.Coins = 120;
                OpenShop(game);
                Click(game, "Boosts/201/BuyButton");
                // Being short for row 201 opens the offers view; its first blue offer opens the
                // test-purchase dialog, whose Buy button is awaited next.
                Click(game, "Coins/Offer1/Blue/Button");
                Assert.True(game.RunUntil(() => Player.GuiButtons().Contains("Buy"), 5));
                // StorePaid is static, so it is reset in finally to keep it from carrying into
                // later tests.
                InAppPurchaseManagerDefault.StorePaid = true;
                try
                {
                    game.Command("click Buy");
                }
                finally
                {
                    InAppPurchaseManagerDefault.StorePaid = false;
                }

                Assert.True(game.RunUntil(() => !game.IsShowing<SpecialOffersView>(), 5));
                // The offer gives 1500 coins, so 120 becomes 1620, and the shield bought next
                // takes 300, leaving 1320.
                Assert.Equal(120 + 1500, inventory.Coins);
                Click(game, "Boosts/201/BuyButton");
                Assert.Equal(120 + 1500 - 300, inventory.Coins);
            }
        }

        [Fact]
        public void Quick_buy_on_the_main_menu_trades_200_coins_for_a_shield_and_nothing_for_less()
        {
            using (var game = Boot())
            {
                var inventory = game.Get<IInventory>();
                // A quick buy costs 200, so 399 covers one shield and leaves 199, which is too few
                // for the second click.
                inventory.Coins = 399;
                var shields = inventory.Shields;

                game.Command("click ScooterBuy");
                game.Command("click ScooterBuy");

                Assert.Equal(199, inventory.Coins);
                Assert.Equal(shields + 1, inventory.Shields);
            }
        }
    }
}
