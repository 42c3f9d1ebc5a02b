using System.Linq;
using Game.Tests.Social;
using WELDAZO.Runner.Model;
using Xunit;

namespace Game.Tests.Meta
{
    public class QuestTests
    {
        /// <summary>
        /// Rank 1's quests: collect 100 coins (done in earlier runs here), jump 10 times in one
        /// run, use a shield (the player holds a few). Finishing them moves the player to rank 2
        /// when the run ends, and the run's total already counts its coins at the new rank
        /// (score + coins x rank x 2).
        /// </summary>
        [Fact]
        public void A_run_that_finishes_the_rank_s_quests_moves_up_a_rank_that_pays_on_the_run_s_coins()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                var progress = game.Get<IProgressManager>();
                progress.AccomplishQuest(1, false);
                game.Get<IInventory>().Shields = 5;
                game.OnQuietMainMenu();
                var state = game.Get<IGameState>();

                game.StartRun();
                var jumps = progress.CurrentQuests.Single(q => q.ID == 2);
                for (var i = 0; i < 30 && state.IsRunning && !jumps.Accomplished; i++)
                {
                    game.Command("swipe up");
                    game.RunOnUntil(() => jumps.Accomplished, 0.7f);
                }
                Assert.All(progress.CurrentQuests, q => Assert.True(q.Accomplished));
                Assert.True(game.RunUntil(() => progress.CurrentRank == 2, 300));

                Assert.Equal(new[] { 4, 5, 6 }, progress.CurrentQuestIds);
                Assert.Equal(state.RunScore + state.RunCoins * 2 * 2, game.Get<IInventory>().Score);
                Assert.True(game.RunUntil(() => MetaGame.Label("_missionScoreLabel") == "2", 10));
            }
        }
    }
}
