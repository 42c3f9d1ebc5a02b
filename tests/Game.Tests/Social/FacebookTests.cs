/*
 * Drives the rating view's Login button through a GameSession and checks what a Facebook login
 * does to the account. The first test checks that the account is linked and that the coins,
 * whistles and uniform of the login pack reach the inventory, then logs out again. The second test
 * logs in, quits, reboots and logs in again, then counts the links kept on the local accounts
 * server. The LogIn helper holds the clicks and waits that the second test uses twice.
 */
using System.Linq;
using RalneVan;
using Game.Tests.Meta;
using RalneVan.Default.Server;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using FB = Facebook.Unity.FB;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Social
{
    /// <summary>
    /// The FacebookLogin shop lot is the pack given for a first Facebook login: the Sam_Facebook
    /// uniform, 500 coins and 5 whistles. The Facebook stand-in signs in "Local Test User".
    /// </summary>
    public class FacebookTests
    {
        [Fact]
        public void ALoginFromTheRatingViewLinksTheAccountAndGivesTheFacebookLoginPack()
        {
            using (var game = new GameSession())
            {
                // The logout sits in finally, so FB is logged out again even when an assertion
                // fails; the check after the block depends on this.
                try
                {
                    game.BootToMainMenu();
                    game.OnMainMenu();
                    game.Command("click Friends");
                    game.Command("wait 1");
                    var inventory = game.Get<IInventory>();
                    // Coins and whistles are read before Login is pressed so the pack can be
                    // checked as a difference: for example, 120 coins before must become 620
                    // after.
                    var coins = inventory.Coins;
                    var whistles = inventory.Whistles;

                    game.Command("click RatingView/Login");
                    var accounts = game.Get<BratetorAccountController>();
                    Assert.True(game.RunUntil(() => accounts.FacebookLinked, 10));
                    game.Command("wait 1");

                    Assert.True(FB.IsLoggedIn);
                    Assert.Equal("Local Test User", MetaGame.Label("_name_Me_Top"));
                    // This links the current token to the main account a second time; a null
                    // OtherAccount in the answer means the server has no other account holding
                    // this Facebook login.
                    var link = SdkMain.Accounts.LinkFacebookToAccount(SdkMain.Accounts.MainAccount.Id, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
                    Assert.True(game.RunUntil(() => link.Finished, 5));
                    Assert.Null(link.Result.OtherAccount);
                    Assert.True(inventory.IsUniformUnlocked("Sam_Facebook"));
                    Assert.Equal(coins + 500, inventory.Coins);
                    Assert.Equal(whistles + 5, inventory.Whistles);
                }
                finally
                {
                    game.Get<IRunnerFacebookHelper>().Logout();
                }
                Assert.False(FB.IsLoggedIn);
            }
        }
    
        [Fact]
        public void LoggingInAgainAfterARestartKeepsOneFacebookLink()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                LogIn(game);
                // Logging out before the quit means the second LogIn has to wait for a new login,
                // not find the old one still active.
                FB.LogOut();
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                LogIn(game);
                FB.LogOut();

                // Each Facebook link is stored under a key that starts with "facebook:", so
                // logging in twice must leave exactly one such key.
                Assert.Single(AccountsServer.Current.Links.Keys.Where(k => k.StartsWith("facebook:")));
            }
        }

        /// <summary>
        /// Opens the rating view from the main menu and presses Login, failing the test unless FB
        /// reports a login within 10 seconds; the one-second waits give the view and the login time
        /// to settle.
        /// </summary>
        private static void LogIn(GameSession game)
        {
            game.OnMainMenu();
            game.Command("click Friends");
            game.Command("wait 1");
            game.Command("click RatingView/Login");
            Assert.True(game.RunUntil(() => FB.IsLoggedIn, 10));
            game.Command("wait 1");
        }
    }
}
