using System.IO;
using UnityEngine.Host;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Social
{
    public class CloudSaveTests
    {
        [Fact]
        public void ADeviceThatLostItsSaveRestoresTheCloudCopy()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                game.Get<IInventory>().Coins += 250;
                game.Get<SaveDataSignal>().Dispatch();
                game.Command("wait 1");
                PlayerGame.Quit();
                File.Delete(Player.PrefsPath);

                game.Boot();

                Assert.True(game.RunUntil(game.IsShowing<RestoreView>, 120));
                Assert.Equal(250, game.Get<IInventory>().Coins);
                Assert.Equal("250", UnityPlayer.Commands.Find("RestoreView/Container/Coins").GetComponent<UILabel>().text);
                game.Command("click RestoreView/Ok");
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 30));
            }
        }
    }
}
