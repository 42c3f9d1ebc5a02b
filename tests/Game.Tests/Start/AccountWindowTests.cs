/*
 * Runs a first boot up to the account window and works its controls through GameSession commands.
 * One test picks a guest avatar other than the current one, checks that the window shows it,
 * creates the account, and after a reboot reads the same avatar from the main account. The other
 * test clicks the Facebook part and expects the window to close with the account linked.
 */
using System.Linq;
using Game.Tests.Social;
using RalneVan;
using UnityEngine;
using WELDAZO.Runner;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using Commands = UnityPlayer.Commands;
using FB = Facebook.Unity.FB;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Start
{
    /// <summary>
    /// The account window of a first boot: its avatar opens the selector of the guest avatars, and
    /// its Facebook part logs in instead of a name.
    /// </summary>
    public class AccountWindowTests
    {
        [Fact]
        public void TheAvatarChosenInTheSelectorShowsInTheWindowAndStaysAfterARestart()
        {
            using (var game = new GameSession())
            {
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<AccountView>, 120));
                var window = Commands.Find("AccountView").GetComponent<AccountView>();
                game.Command("click AccountView/Avatar");
                // The selector counts as ready only when exactly four items are active, waiting up
                // to 5 for them.
                Assert.True(game.RunUntil(() => SocialGame.Active<AccountAvatarSelectorItem>().Length == 4, 5));

                // Choosing an avatar unlike the window's means the equality check below cannot
                // pass if the choice were ignored.
                var other = SocialGame.Active<AccountAvatarSelectorItem>().First(i => i.Avatar != window.Avatar);
                other.SendMessage("OnClick");
                game.Command("click AccountAvatarSelectorView/Submit");
                game.Command("wait 1");
                Assert.False(game.IsShowing<AccountAvatarSelectorView>());
                Assert.Equal(other.Avatar, Commands.Find("AccountView/Avatar").GetComponent<UITexture>().mainTexture.name);

                game.Command("click Create");
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 30));
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                // After the reboot the avatar is read from the account user, not from the window,
                // so this shows the choice was stored.
                Assert.Equal(other.Avatar, SdkMain.Accounts.MainAccount.User.GetAvatarURL());
            }
        }

        [Fact]
        public void TheFacebookPartLogsInAndCreatesTheAccount()
        {
            using (var game = new GameSession())
            {
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<AccountView>, 120));
                try
                {
                    game.Command("click AccountView/Facebook");

                    Assert.True(game.RunUntil(() => !game.IsShowing<AccountView>(), 10));
                    Assert.True(game.Get<BratetorAccountController>().FacebookLinked);
                    Assert.Equal("Local Test User", SdkMain.Accounts.MainAccount.User.GetName());
                }
                finally
                {
                    // Logging out in finally ends the Facebook session even when an assertion
                    // above fails.
                    FB.LogOut();
                }
            }
        }
    }
}
