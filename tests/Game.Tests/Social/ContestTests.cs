using System.Collections.Generic;
using System.Linq;
using Game.Tests.Meta;
using RalneVan;
using RalneVan.Default.Server;
using WELDAZO.Runner;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Social
{
    /// <summary>
    /// The shipped config runs one weekly contest, WeeklyCup, for players in GB, US and six other
    /// countries; its run has a first checkpoint after 5 seconds, placed as the run starts.
    /// </summary>
    public class ContestTests
    {
        [Fact]
        public void ARunsContestItemsReachTheCompetitionsLeaderboardAndTheRatingViewShowsThePlayer()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                OnTheMainMenuOnceTheContestIsReady(game);
                var contest = game.Get<ContestController>();
                game.Command("click Play");
                Assert.True(game.RunUntil(() => contest.Session != null, 30));
                // The level lays the contest's balls before its checkpoint; those the run picks
                // up are banked there.
                PlayUntil(game, () => contest.Session.SavedItemCount > 0);
                var saved = contest.Session.SavedItemCount;
                Assert.True(saved > 0);

                var competitions = SdkMain.Competitions.RequestPlayerCompetitions();
                Assert.True(game.RunUntil(() => competitions.Finished, 5));
                var scores = competitions.Result.Single(c => c.Id == "WeeklyCup").CurrentStage.RequestScores();
                Assert.True(game.RunUntil(() => scores.Finished, 5));
                var player = SdkMain.Accounts.MainAccount.User;
                Assert.Equal(saved, scores.Result.Single(s => s.Player.Id == player.Id).Value);

                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                game.OnMainMenu();
                game.Command("click Friends");
                Assert.True(game.RunUntil(() => SocialGame.Active<LeagueRatingPlaceView>()
                    .Any(row => row.PointsLabel.text == saved.ToString() && row.GetComponentsInChildren<UILabel>().Any(l => l.text == player.GetName(true))), 10));
            }
        }

        /// <summary>
        /// Untouched, the contest's save-me popup plays its intro, then its countdown, which ends
        /// the run: the first score past the tutorial is a new record, whose tap goes on to the
        /// league panel, then the game over; the run's coins are kept.
        /// </summary>
        [Fact]
        public void TheContestsSaveMePopupCountsDownAndEndsTheRunWhoseLeaguePanelGoesOnToTheGameOver()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                OnTheMainMenuOnceTheContestIsReady(game);
                var before = game.Get<IInventory>().Coins;
                game.Command("click Play");
                Assert.True(game.RunUntil(game.IsShowing<SaveMePopupView>, 120));
                Assert.NotNull(UnityPlayer.Commands.Find("SaveMePopupView/EventPanel"));

                Assert.True(game.RunUntil(game.IsShowing<NewRecordView>, 10));
                Assert.True(game.RunUntil(() => UnityPlayer.Commands.Find("NewRecordView/TapToContinue") != null, 5));
                game.Command("click NewRecordView/TapToContinue");

                // The balls laid before the first checkpoint were banked: the league panel shows
                // the run's points, and its tap, once they are counted, goes on to the game over.
                Assert.True(game.RunUntil(game.IsShowing<GameOverLeagueView>, 5));
                var tap = UnityPlayer.Commands.Find("GameOverLeagueView/TapToContinue").GetComponent<UIButton>();
                Assert.True(game.RunUntil(() => tap.enabled, 10));
                game.Command("click GameOverLeagueView/TapToContinue");
                Assert.True(game.RunUntil(game.IsShowing<GameOverView>, 5));
                var coins = game.Get<IInventory>().Coins;
                Assert.True(game.Get<IGameState>().RunCoins > 0 && coins >= before + game.Get<IGameState>().RunCoins);
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 120));
                Assert.Equal(coins, game.Get<IInventory>().Coins);
            }
        }

        /// <summary>
        /// Last week's period in the saves, and the player first on the server in that week: the
        /// next boot settles the week and goes on to this week's scores, and the week's prizes
        /// are given.
        /// </summary>
        [Fact]
        public void AWeekEndedInTheSavesSettlesAtTheNextBootAndItsPrizeBoxesOpen()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                OnTheMainMenuOnceTheContestIsReady(game);
                var period = game.Get<ILeaderboardController>().Competition.Period;
                EndTheWeek(game);

                PlayerGame.Quit();
                game.Boot();
                var contest = game.Get<ContestController>();
                var leaderboard = game.Get<ILeaderboardController>();
                Assert.True(game.RunUntil(() => leaderboard.PlayerContestRates != null, 60));
                Assert.Equal(period, contest.CurrentCompetitionPeriod);
                Assert.True(contest.LastPeriodPrizeIsDue && contest.LastPeriodMedalReceived);

                // Claim, in the contest tab, opens the week's prize box; its coins are kept, and
                // the next boot opens the medal's box.
                game.OnMainMenu();
                var coins = game.Get<IInventory>().Coins;
                game.Command("click Friends");
                Shop.ShopTests.Click(game, "RatingView/Tabs/Contest");
                Shop.ShopTests.Click(game, "Claim");
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 10));
                OpenBoxes(game);
                coins = game.Get<IInventory>().Coins - coins;
                Assert.True(coins > 0 && !contest.LastPeriodPrizeIsDue);
                coins = game.Get<IInventory>().Coins;
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 120));
                OpenBoxes(game);
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 10));
                Assert.Equal(coins, game.Get<IInventory>().Coins);
            }
        }

        /// <summary>
        /// The main menu's contest side button opens the contest tab; after a week ended with the
        /// player placed, it shows the claim face, which gives the week's prize box.
        /// </summary>
        [Fact]
        public void TheContestSideButtonOpensTheContestTabAndItsClaimFaceGivesTheWeeksPrize()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                OnTheMainMenuOnceTheContestIsReady(game);
                game.Click("Contest/LeagueSide");
                Assert.True(game.RunUntil(() => UnityPlayer.Commands.Find("RatingView/Contest") != null, 10));

                EndTheWeek(game);
                PlayerGame.Quit();
                game.Boot();
                Assert.True(game.RunUntil(() => UnityPlayer.Commands.Find("Contest/PrizeSide/ButtonClaim") != null, 120));
                game.OnMainMenu();
                var coins = game.Get<IInventory>().Coins;
                game.Click("Contest/PrizeSide/ButtonClaim");
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 10));
                OpenBoxes(game);
                Assert.True(game.Get<IInventory>().Coins > coins && !game.Get<ContestController>().LastPeriodPrizeIsDue);
            }
        }

        /// <summary>
        /// Rules and prizes, in the contest tab, lists the premier league's prize places and the
        /// lower leagues; Close closes it.
        /// </summary>
        [Fact]
        public void RulesAndPrizesOpenFromTheContestTab()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                OnTheMainMenuOnceTheContestIsReady(game);
                game.Command("click Friends");
                Shop.ShopTests.Click(game, "RatingView/Tabs/Contest");
                Shop.ShopTests.Click(game, "RulesAndPrizes");

                Assert.True(game.RunUntil(game.IsShowing<RulesAndPrizesContainerView>, 5));
                var labels = SocialGame.Active<UILabel>().Select(l => l.text).ToList();
                Assert.Contains("1-3", labels);
                Assert.Contains("First league", labels);
                Shop.ShopTests.Click(game, "RulesAndPrizesContainerView/Rewards/Close");
                Assert.True(game.RunUntil(() => !game.IsShowing<RulesAndPrizesContainerView>(), 5));
            }
        }

        /// <summary>
        /// The week ends during a run, as the game finds when it comes back to the front: the
        /// league change popup shows the league's result, then the new contest, each for its
        /// tween's length, and goes; the other messages are let through again.
        /// </summary>
        [Fact]
        public void TheLeagueChangePopupOfAWeekEndedDuringARunGoesOnceItHasShown()
        {
            using (SocialGame.Region("en-GB"))
            using (var game = new GameSession())
            {
                OnTheMainMenuOnceTheContestIsReady(game);
                var held = new List<bool>();
                game.Get<DisableMessageQueueShowing>().AddListener(held.Add);
                game.Command("click Play");
                Assert.True(game.RunUntil(() => game.Get<IGameState>().IsRunning, 30));

                EndTheWeek(game);
                game.Get<AppPauseOrFocusChangedSignal>().Dispatch(false);
                // The popup waits for a moment in the run with no other message up.
                PlayUntil(game, () => held.Contains(true));
                Assert.Equal("1", UnityPlayer.Commands.Find("LeaguesChangeView/LeaguePlace/Place").GetComponent<UILabel>().text);
                var result = UnityPlayer.Commands.Find("LeaguesChangeView/LeaguePlace").GetComponent<UITweener>();
                var shown = UnityEngine.Time.unscaledTime;

                // The result stays up for its tween's length, then the new contest in the current league.
                PlayUntil(game, () => UnityPlayer.Commands.Find("LeaguesChangeView/NewContest") != null);
                Assert.True(UnityEngine.Time.unscaledTime - shown >= result.delay + result.duration);
                Assert.NotNull(UnityPlayer.Commands.Find("LeaguesChangeView/CurrLeague"));
                PlayUntil(game, () => !held.Last());
                Assert.Null(UnityPlayer.Commands.Find("LeaguesChangeView/CurrLeague"));
            }
        }

        /// <summary>
        /// The week's end as the next request finds it: the saved period is last week's, and the
        /// player's score on the server is in that week.
        /// </summary>
        private static void EndTheWeek(GameSession game)
        {
            var contest = game.Get<ContestController>();
            var period = game.Get<ILeaderboardController>().Competition.Period;
            var entry = new LeaderboardsServer.Entry { Account = SdkMain.Accounts.MainAccount.Id, Value = 5, Date = System.DateTime.UtcNow };
            LeaderboardsServer.Current.Boards["WeeklyCup"].Periods[period - 1] = new List<LeaderboardsServer.Entry> { entry };
            LocalServer.Save("leaderboards", LeaderboardsServer.Current);
            contest.CurrentCompetitionPeriod = period - 1;
            contest.Save();
        }

        /// <summary>
        /// A player past the tutorial on the main menu, once the contest and the player's score
        /// in it are there.
        /// </summary>
        private static void OnTheMainMenuOnceTheContestIsReady(GameSession game)
        {
            game.BootPastTutorial();
            Assert.True(game.RunUntil(() => game.Get<ContestController>().ContestReady && game.Get<ILeaderboardController>().ContestScore != null, 30));
            game.OnMainMenu();
        }

        /// <summary>
        /// Runs until done, each crash before continued with whistles, as the save-me popup
        /// offers once its intro is skipped.
        /// </summary>
        private static void PlayUntil(GameSession game, System.Func<bool> done)
        {
            game.Get<IInventory>().Whistles += 100;
            for (var i = 0; i < 10 && !done(); i++)
            {
                Assert.True(game.RunUntil(() => done() || game.IsShowing<SaveMePopupView>(), 120));
                if (!done())
                {
                    game.Command("click SaveMePopupView/Close");
                    game.Command("click SaveMePopupView/Continue");
                    game.RunUntil(() => game.Get<IGameState>().IsRunning, 10);
                }
            }
            Assert.True(done());
        }

        /// <summary>
        /// Taps the boxes open and on until the box view has gone.
        /// </summary>
        private static void OpenBoxes(GameSession game)
        {
            for (var i = 0; i < 10 && !game.RunUntil(() => !game.IsShowing<BagOpeningView>(), 2); i++)
            {
                game.Command("click BagOpeningView");
            }
        }

        [Fact]
        public void ThereIsNoContestWhereTheMachineNamesNoCountry()
        {
            using (SocialGame.Region(""))
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                game.Command("wait 5");

                Assert.False(game.Get<ContestController>().IsContestEnabled);
                Assert.Null(game.Get<ILeaderboardController>().Competition);
            }
        }

        [Fact]
        public void EachBankingRaisesTheMultiplierThatLaterItemsCountWith()
        {
            System.Action earn, save;
            var session = new ContestSession(out earn, out save, 0, 2, 3);

            earn();
            save();
            earn();
            save();
            save();
            save();
            earn();

            Assert.Equal(2u + 3u, session.SavedItemCount);
            Assert.Equal(2u + 3u, session.Multiplier);
            Assert.Equal(5u, session.CurrItemCount);
        }

        [Fact]
        public void APlayersMedalsShowTheHighestFirstAndUnknownOnesNot()
        {
            var medals = new ContestMedalsRegistry();
            medals.Configure(Game.GameWorld.LoadConfig().GetTable<ContestLeaguesMedalsTable>());

            Assert.Equal(new[] { "medal_premier", "medal_league" }, medals.ConvertToSprites(new[] { "Medal_League", "Medal_Gone", "Medal_Premier" }));
        }
    }
}
