using Game.Tests.Social;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;

namespace Game.Tests.Meta
{
    public class AwardTests
    {
        /// <summary>
        /// The missions award's first level is one quest done; the shield raised in a run does
        /// "Use a shield" (the player holds a few). The award is announced during the run, and its
        /// reward, 100 whistles in a box that opens by itself, is collected on the awards screen.
        /// </summary>
        [Fact]
        public void A_quest_done_in_a_run_completes_an_award_whose_reward_is_collected_on_the_awards_screen()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                game.Get<IInventory>().Shields = 5;
                game.OnQuietMainMenu();
                var awards = game.Get<AwardsController>();
                var inventory = game.Get<IInventory>();

                game.StartRun();
                Assert.True(game.RunUntil(() => awards.HasUnlockedAwards, 5));
                Assert.True(game.RunOnUntil(() => MetaGame.Label("_awardDescriptionLabel") == "Complete 1 mission", 30));
                game.EndRun();

                game.Click("MainMenuView/Awards");
                Assert.True(game.RunUntil(() => UnityPlayer.Commands.Find("Complete/Collect") != null, 5));
                Assert.Equal("Collect 100", MetaGame.Label("Complete/Collect/Label"));
                game.Click("Complete/Collect");
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 5));

                Assert.True(game.RunUntil(() => inventory.Whistles == 100, 5));
                Assert.Equal(1, inventory.GetAwardProgress("Missions").UnlockedRewardLevel);
            }
        }
    }
}
