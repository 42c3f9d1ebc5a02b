/*
 * Checks the boot path. An empty save stops at the account window until Create is clicked. A coin
 * change saved in one session is read back by the next boot on the same saves. Analytics events
 * are logged by the SDK, each one before its matching Localytics line.
 */
using System.Linq;
using PlayerGame = UnityPlayer.Game;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Start
{
    public class BootTests
    {
        [Fact]
        public void AnEmptySaveBootsToTheMainMenuOnceTheAccountIsCreated()
        {
            using (var game = new GameSession())
            {
                game.Boot();

                Assert.True(game.RunUntil(game.IsShowing<AccountView>, 120));
                Assert.False(game.IsShowing<MainMenuView>());
                game.Command("click Create");

                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 30));
                // The loader must be gone as well, not just the menu shown.
                Assert.False(game.IsShowing<LoaderView>());
            }
        }

        [Fact]
        public void ASecondBootReadsTheSaveTheFirstLeft()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                game.Get<IInventory>().Coins += 250;
                // The save signal is dispatched before Quit so the added coins are written for the
                // second boot to read.
                game.Get<SaveDataSignal>().Dispatch();
                PlayerGame.Quit();

                game.Boot();

                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                Assert.Equal(250, game.Get<IInventory>().Coins);
            }
        }

        [Fact]
        public void The_games_events_reach_the_sdk_and_then_localytics_in_the_order_they_were_queued()
        {
            var logged = GameSession.Logged(() =>
            {
                using (var game = new GameSession())
                {
                    game.BootToMainMenu();
                    game.Command("click Shop");
                    // A condition that never holds makes RunUntil just run the game for a second,
                    // giving the queued events time to be sent.
                    game.RunUntil(() => false, 1);
                }
            });

            // Each event is matched in both spellings. Four lines are expected: the menu switch
            // and then the button press, each SDK line directly followed by its Localytics line.
            var sent = logged.Where(m => m.Contains("Event: switchUI_to_MainMenu") || m.Contains("event SwitchUIToMainMenu")
                || m.Contains("Event: button_pressed") || m.Contains("event ButtonPressed")).ToList();
            Assert.Equal(4, sent.Count);
            Assert.Contains("[RalneVan] Event: switchUI_to_MainMenu", sent[0]);
            Assert.Contains("Localytics: event SwitchUIToMainMenu", sent[1]);
            Assert.Contains("[RalneVan] Event: button_pressed", sent[2]);
            Assert.Contains("Localytics: event ButtonPressed", sent[3]);
        }
    }
}
