using Game.Tests.Meta;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Social
{
    /// <summary>
    /// The rate-the-game popup is due from the third loading past the tutorial
    /// (RateGameFirstPauseCount); the first time it is due it always opens. With no country there
    /// is no contest, whose announcement would come first.
    /// </summary>
    public class RateGameTests
    {
        [Fact]
        public void TheRatePopupOpensOnTheThirdLoadingPastTheTutorialAndRateOpensTheStorePage()
        {
            using (SocialGame.Region(""))
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                Reboot(game);
                Assert.False(game.RunUntil(game.IsShowing<RateGameView>, 3));
                Reboot(game);
                Assert.True(game.RunUntil(game.IsShowing<RateGameView>, 5));

                var output = SocialGame.Output(() => game.Click("RateGameView/Rate"));
                Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", output);
                Assert.True(game.RunUntil(() => !game.IsShowing<RateGameView>(), 5));
            }
        }

        private static void Reboot(GameSession game)
        {
            PlayerGame.Quit();
            game.Boot();
            Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
        }
    }
}
