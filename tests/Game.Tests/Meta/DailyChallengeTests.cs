using Game.Tests.Social;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Views;
using Xunit;

namespace Game.Tests.Meta
{
    public class DailyChallengeTests
    {
        /// <summary>
        /// The day's word (GOAL, the first) lies on the track a letter at a time; picking up its
        /// letters in runs completes the day and gives the first day's reward, 100 coins.
        /// </summary>
        [Fact]
        public void Letters_picked_up_in_runs_spell_the_day_s_word_and_give_its_reward()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                game.Get<IInventory>().Shields = 5;
                game.OnQuietMainMenu();
                var daily = game.Get<IDailyChallengeModel>();
                var inventory = game.Get<IInventory>();
                Assert.Equal("GOAL", daily.CurrentWord);

                var coins = 0;
                for (var run = 0; run < 5 && !daily.CurrentChallengeCompleted; run++)
                {
                    game.StartRun();
                    coins = inventory.Coins;
                    if (!game.RunOnUntil(() => daily.CurrentChallengeCompleted, 120))
                    {
                        game.EndRun();
                    }
                }

                Assert.True(daily.CurrentChallengeCompleted);
                Assert.Equal(1, daily.ConsecutiveDaysCount);
                Assert.Equal(coins + 100, inventory.Coins);
                game.EndRun();
                game.Click("MainMenuView/Challenges");
                Assert.True(game.RunUntil(game.IsShowing<DailyChallengesView>, 5));
                Assert.Equal("1", MetaGame.Label("_consecutiveDaysLabel"));
            }
        }
    }
}
