using RalneVan;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using Xunit;
using Assert = Xunit.Assert;
using FB = Facebook.Unity.FB;

namespace Game.Tests.Social
{
    /// <summary>
    /// The FacebookLogin shop lot is the pack given for a first Facebook login: the Sam_Facebook
    /// uniform and 500 coins.
    /// </summary>
    public class FacebookTests
    {
        [Fact]
        public void ALoginFromTheRatingViewLinksTheAccountAndGivesTheFacebookLoginPack()
        {
            using (var game = new GameSession())
            {
                try
                {
                    game.BootToMainMenu();
                    game.OnMainMenu();
                    game.Command("click Friends");
                    game.Command("wait 1");

                    game.Command("click RatingView/Login");
                    var accounts = game.Get<BratetorAccountController>();
                    Assert.True(game.RunUntil(() => accounts.FacebookLinked, 10));
                    game.Command("wait 1");

                    Assert.True(FB.IsLoggedIn);
                    var link = SdkMain.Accounts.LinkFacebookToAccount(SdkMain.Accounts.MainAccount.Id, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
                    Assert.True(game.RunUntil(() => link.Finished, 5));
                    Assert.Null(link.Result.OtherAccount);
                    Assert.True(game.Get<IInventory>().IsUniformUnlocked("Sam_Facebook"));
                }
                finally
                {
                    game.Get<IRunnerFacebookHelper>().Logout();
                }
                Assert.False(FB.IsLoggedIn);
            }
        }
    }
}
