/*
 * Presses Escape on the main menu and checks the quit popup. No must close the popup, leave the
 * menu showing and request no quit. Yes must set Player.QuitRequested. A real quit must then make
 * the game's AppQuitSignal fire.
 */
using UnityEngine.Host;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using PlayerGame = UnityPlayer.Game;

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

                // The menu is brought forward again before the second Escape press so that the
                // popup opens from the main menu.
                game.OnMainMenu();
                Back(game);
                Assert.True(game.RunUntil(game.IsShowing<QuitGamePopupView>, 5));
                game.Command("click QuitGamePopupView/Yes");
                Assert.True(Player.QuitRequested);

                // The player ends: the game hears OnApplicationQuit and runs its quit handling.
                var quitHeard = false;
                // The listener is added before the quit so the signal's dispatch is caught.
                game.Get<AppQuitSignal>().AddListener(() => quitHeard = true);
                PlayerGame.Quit();
                Assert.True(quitHeard);
            }
        }

        private static void Back(GameSession game)
        {
            // Escape is the key press this test uses as the back button.
            game.Command("key Escape");
        }
    }
}
