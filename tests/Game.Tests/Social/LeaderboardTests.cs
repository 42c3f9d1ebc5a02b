/*
 * Checks that scores sent to the leaderboard server come back. A best score reported and then
 * cleared on the device must return when the Friends view is opened and must appear in a rating
 * row. A friends board whose player name contains double quotes is kept across a quit and must be
 * read back at the next boot without exceptions and with the name unchanged.
 */
using System.Linq;
using WELDAZO.Runner;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Social
{
    public class LeaderboardTests
    {
        [Fact]
        public void ABestScoreReportedComesBackFromTheFriendsLeaderboard()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var inventory = game.Get<IInventory>();
                inventory.Score = 1234;
                // The score must be on the server before the local copy is cleared; the one-second
                // wait gives the report time to arrive.
                game.Get<ILeaderboardController>().SendScoreToServer();
                game.Command("wait 1");
                // The device forgets it, as one that lost its save.
                inventory.Score = 0;

                game.OnMainMenu();
                game.Command("click Friends");

                Assert.True(game.RunUntil(() => inventory.Score == 1234, 10));
                // The score is shown with a space between thousands, so 1234 appears as "1 234" in
                // the row labelled "Player".
                Assert.True(game.RunUntil(() => SocialGame.Active<RatingPlaceView>()
                    .Any(row => row.GetComponentsInChildren<UILabel>().Any(l => l.text == "1 234") && row.GetComponentsInChildren<UILabel>().Any(l => l.text == "Player")), 10));
            }
        }

        [Fact]
        public void AFriendsBoardKeptWithAQuotedNameIsReadBackAfterARestart()
        {
            using (var game = new GameSession())
            {
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<AccountView>, 120));
                // The name is set directly on the AccountView before Create, so the account's name
                // contains double quotes.
                UnityPlayer.Commands.Find("AccountView").GetComponent<AccountView>().Name = "Jo \"Ace\"";
                game.Command("click Create");
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 30));
                game.Get<IInventory>().Score = 1234;
                game.Get<ILeaderboardController>().SendScoreToServer();
                game.Command("wait 1");
                // Refreshing fills FriendsRates, so the board exists in memory before the quit.
                game.Get<ILeaderboardController>().RefreshFriendsRates();
                Assert.True(game.RunUntil(() => game.Get<ILeaderboardController>().FriendsRates.Any(), 10));
                UnityPlayer.Game.Quit();

                // Collects exceptions logged during the reboot; reading back the kept board must
                // log none.
                var exceptions = GameSession.Logged(() =>
                {
                    game.Boot();
                    Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                }, UnityEngine.LogType.Exception);
                Assert.Empty(exceptions);
                // The board holds only this player, and the quotes in the name must survive being
                // kept and read back.
                Assert.Equal("Jo \"Ace\"", game.Get<ILeaderboardController>().FriendsRates.Single().Player.GetName(true));
            }
        }
    }
}
