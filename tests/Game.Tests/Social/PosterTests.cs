/*
 * Tests two posters shown over the main menu. The contest's announce poster appears after a boot
 * past the tutorial in the en-GB region, and its Ok button must close it and move focus away from
 * it. The Facebook poster is opened directly through the root UI view manager; its labels must
 * show the login pack's coins and whistles, and Close must hand focus back to the main menu.
 */
using Game.Tests.Meta;
using WELDAZO.Runner;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Social
{
    /// <summary>
    /// The posters PosterController opens over the main menu on a loading past the tutorial.
    /// </summary>
    public class PosterTests
    {
        [Fact]
        public void TheContestsAnnouncePosterClosesOnItsButtonAndGivesTheMenuBack()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                Assert.True(game.RunUntil(game.IsShowing<AnnouncePosterView>, 10));

                game.Click("AnnouncePosterView/Ok");
                Assert.True(game.RunUntil(() => !game.IsShowing<AnnouncePosterView>(), 5));
                // Checks that the poster no longer holds focus, not only that it has been hidden.
                Assert.IsNotType<AnnouncePosterView>(FocusableUiView.CurrInteractibleView);
            }
        }

        [Fact]
        public void TheFacebookPosterListsTheLoginPacksRewardsAndClosesBackToTheMainMenu()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                game.OnMainMenu();
                // From is set to MainMenu on the shown poster so that closing it leads back to the
                // main menu.
                game.Get<IRootUIViewManager>().ShowPopup<FacebookPosterView>().From = FacebookPosterView.FromScreen.MainMenu;
                game.Command("wait 1");

                // Matches the FacebookLogin pack: 500 coins and 5 whistles.
                Assert.Equal("x500", MetaGame.Label("FacebookPosterView/_gridContainer/FacebookCoins"));
                Assert.Equal("x5", MetaGame.Label("FacebookPosterView/_gridContainer/FacebookWhistles"));
                game.Click("FacebookPosterView/Close");
                Assert.True(game.RunUntil(() => !game.IsShowing<FacebookPosterView>() && FocusableUiView.CurrInteractibleView is MainMenuView, 5));
            }
        }
    }
}
