using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Social
{
    public class QuitGamePopupTests
    {
        [Fact]
        public void TheBackButtonOnTheMainMenuAsksBeforeTheGameQuits()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                game.OnMainMenu();

                Back(game);
                Assert.True(game.RunUntil(game.IsShowing<QuitGamePopupView>, 5));
                game.Command("click QuitGamePopupView/No");
                Assert.True(game.RunUntil(() => !game.IsShowing<QuitGamePopupView>() && game.IsShowing<MainMenuView>(), 5));
                Assert.False(Player.QuitRequested);

                game.OnMainMenu();
                Back(game);
                Assert.True(game.RunUntil(game.IsShowing<QuitGamePopupView>, 5));
                game.Command("click QuitGamePopupView/Yes");
                Assert.True(Player.QuitRequested);
            }
        }

        private static void Back(GameSession game)
        {
            Player.SetKey(KeyCode.Escape, true);
            game.Command("wait 0.1");
            Player.SetKey(KeyCode.Escape, false);
        }
    }
}
