using PlayerGame = UnityPlayer.Game;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;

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
                game.Get<SaveDataSignal>().Dispatch();
                PlayerGame.Quit();

                game.Boot();

                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                Assert.Equal(250, game.Get<IInventory>().Coins);
            }
        }
    }
}
