using Game.Tests.Meta;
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
                Assert.IsNotType<AnnouncePosterView>(FocusableUiView.CurrInteractibleView);
            }
        }
    }
}
