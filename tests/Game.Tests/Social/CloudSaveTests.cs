using System.IO;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Controllers;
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
                var contest = game.Get<ContestController>();
                contest.AddLeaguePrizeToReceived(2, 7);
                contest.LastPeriodMedalReceived = true;
                // The save is written on a pool thread, then uploaded; the upload keeps its hash.
                var uploaded = PlayerPrefs.GetString("J4hlg89g_SHK");
                game.Get<SaveDataSignal>().Dispatch();
                Assert.True(game.RunUntil(() => PlayerPrefs.GetString("J4hlg89g_SHK") != uploaded, 60));
                PlayerGame.Quit();
                File.Delete(Player.PrefsPath);

                game.Boot();

                Assert.True(game.RunUntil(game.IsShowing<RestoreView>, 120));
                Assert.Equal(250, game.Get<IInventory>().Coins);
                Assert.Equal("250", UnityPlayer.Commands.Find("RestoreView/Container/Coins").GetComponent<UILabel>().text);
                // The main menu is made once Ok is pressed, when the earn-coins video is ready: its
                // side button takes that state from the menu's mediator as the menu wakes.
                var earnCoins = game.Get<EarnCoinsController>();
                Assert.True(game.RunUntil(() => earnCoins.CurrState == EarnCoinsVideoState.Whisles, 30));
                var exceptions = GameSession.Logged(() =>
                {
                    game.Command("click RestoreView/Ok");
                    Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 30));
                }, LogType.Exception);
                Assert.Empty(exceptions);

                // The contest's prizes and medal taken from the cloud copy are kept at the next start.
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                contest = game.Get<ContestController>();
                Assert.True(contest.IsLeaguePrizesReceived(2, 7) && contest.LastPeriodMedalReceived);
            }
        }
    }
}
