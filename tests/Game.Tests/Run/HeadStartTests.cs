using Game.Tests.Meta;
using Game.Tests.Social;
using UnityEngine;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;
using Commands = UnityPlayer.Commands;

namespace Game.Tests.Run
{
    public class HeadStartTests
    {
        /// <summary>
        /// A run started with a medal and a superball offers both on the HUD; each press uses one
        /// and starts its effect, and the superball carries the runner through the obstacles it
        /// meets (each goes back to the pool whole) for its duration, after which the run goes on
        /// to a crash.
        /// </summary>
        [Fact]
        public void A_run_offers_the_held_medal_and_superball_and_each_press_uses_one()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                var inventory = game.Get<IInventory>();
                var state = game.Get<IGameState>();
                inventory.ScoreBoosts = 1;
                inventory.Superballs = 1;
                game.OnQuietMainMenu();
                var errors = GameSession.Logged(() =>
                {
                    game.Click("MainMenuView/Play");
                    MetaGame.Check(game.RunUntil(() => Commands.Find("HeadStarts/Superball") != null, 30), "the head starts");

                    game.Click("HeadStarts/Medal");
                    Assert.True(game.RunUntil(() => state.IsScoreMutiplierUsing, 5));
                    game.Click("HeadStarts/Superball");
                    Assert.True(game.RunUntil(() => state.IsSuperballUsing, 5));
                    Assert.Equal(0, inventory.ScoreBoosts);
                    Assert.Equal(0, inventory.Superballs);

                    Assert.True(game.RunUntil(() => !state.IsSuperballUsing, 15));
                    Assert.True(state.IsRunning);
                    Assert.True(game.RunUntil(game.IsShowing<SaveMePopupView>, 120));
                }, LogType.Exception);
                Assert.Empty(errors);
            }
        }
    }
}
