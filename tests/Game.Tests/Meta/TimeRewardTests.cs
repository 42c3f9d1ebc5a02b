using Game.Tests.Social;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;

namespace Game.Tests.Meta
{
    public class TimeRewardTests
    {
        /// <summary>
        /// The first time reward (100 coins) comes 5 minutes after the tutorial: its popup opens on
        /// the main menu when the wait has run, and its claim button gives the coins.
        /// </summary>
        [Fact]
        public void The_time_reward_pops_up_once_its_wait_has_run_and_its_claim_gives_it()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                game.OnQuietMainMenu();
                var inventory = game.Get<IInventory>();
                var coins = inventory.Coins;

                Assert.True(game.RunUntil(() => UnityPlayer.Commands.Find("TimeRewardView/Claim") != null, 5 * 60 + 10));
                Assert.Equal("x100", MetaGame.Label("TimeRewardView/Tabs/Coin/Amount"));
                game.Click("TimeRewardView/Claim");

                Assert.True(game.RunUntil(() => !game.IsShowing<TimeRewardView>(), 5));
                Assert.Equal(coins + 100, inventory.Coins);
            }
        }
    }
}
