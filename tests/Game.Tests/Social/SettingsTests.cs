/*
 * Drives the settings screen through a GameSession. A shared helper boots to the main menu, clears
 * what covers it and opens settings. One test checks that switching the language rewrites a label
 * already on screen, and that both mute and language survive a quit and reboot. The other captures
 * console output to see which page the group button opens.
 */
using System;
using System.Linq;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Social
{
    public class SettingsTests
    {
        /// <summary>
        /// The menu must hold the focus before the Settings click, or the click would not be
        /// answered, so OnMainMenu runs between boot and click.
        /// </summary>
        private static void OpenSettings(GameSession game)
        {
            game.BootToMainMenu();
            game.OnMainMenu();
            game.Command("click MainMenuView/Settings");
            Assert.True(game.RunUntil(game.IsShowing<SettingsView>, 5));
        }

        [Fact]
        public void TheLanguageSwitchReLocalizesLabelsAndSoundOffIsKept()
        {
            using (var game = new GameSession())
            {
                OpenSettings(game);
                game.Command("wait 1");
                // Holding this one component lets the later check show the language switch rewrote
                // its text in place.
                var title = UnityPlayer.Commands.Find("SettingsView/Title").GetComponent<UILabel>();
                Assert.Equal("Settings", title.text);

                game.Command("click SettingsView/Sound");
                game.Command("click SettingsView/Language");
                game.Command("click LanguagePopup/Chinese");

                Assert.Equal("设置", title.text);
                Assert.True(game.Get<IRunnerSounds>().SoundMuted);
                // The reboot reuses the same saves, so mute and language must come back from
                // storage.
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                Assert.True(game.Get<IRunnerSounds>().SoundMuted);
                Assert.Equal("Chinese", Localization.language);
            }
        }

        [Fact]
        public void TheFacebookGroupButtonOpensTheGamesPage()
        {
            using (var game = new GameSession())
            {
                OpenSettings(game);

                var output = SocialGame.Output(() => game.Command("click SettingsView/FacebookGroup"));

                Assert.Contains("OpenURL: https://www.facebook.com/weldazo" + Environment.NewLine, output);
            }
        }
    }
}
