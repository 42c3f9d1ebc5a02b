using Game.Tests.Meta;
using Game.Tests.Social;
using UnityEngine;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;
using Commands = UnityPlayer.Commands;

namespace Game.Tests.Run
{
    /// <summary>
    /// Runs played from the main menu of a fresh save: the first run is the tutorial, which slows
    /// the game at each hint and takes only the hinted move.
    /// </summary>
    public class RunTests
    {
        /// <summary>
        /// The tutorial's moves, in the order its hints ask for them: the swipes, then the first
        /// tap of the double tap.
        /// </summary>
        private static readonly string[] HintedMoves = { "swipe left", "swipe right", "swipe up", "swipe down", "tap" };

        private static string Label(string path)
        {
            return Commands.Find(path).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Makes each hinted move from the given one on as soon as its hint shows, which finishes
        /// the tutorial, then runs on untouched until the run ends in a crash into the first
        /// obstacle in its lane past the tutorial (the segments drawn, and so how soon, vary).
        /// </summary>
        private static void PlayUntilTheCrash(GameSession game, int firstMove = 0)
        {
            var gameState = game.Get<IGameState>();
            for (var i = firstMove; i < HintedMoves.Length; i++)
            {
                Assert.True(game.RunUntil(() => gameState.TutorialSlowdown, 60));
                game.Command(HintedMoves[i]);
            }
            game.Command("tap");
            Assert.True(game.RunUntil(game.IsShowing<SaveMePopupView>, 120));
        }

        [Fact]
        public void ARunEndsInTheGameOverWithItsScoreAndCoinsAddedToTheInventory()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var gameState = game.Get<IGameState>();
                var inventory = game.Get<IInventory>();
                var player = Object.FindObjectOfType<PlayerView>();
                game.Command("click Play");

                Assert.True(game.RunUntil(() => gameState.TutorialSlowdown, 30));
                game.Command("swipe left");
                Assert.Equal(-1, player.TargetLane);
                // Five coins lie ahead in the left lane.
                Assert.True(game.RunUntil(() => gameState.RunCoins == 5, 10));
                PlayUntilTheCrash(game, 1);
                Assert.False(gameState.IsRunning);
                var runCoins = gameState.RunCoins;
                var runScore = gameState.RunScore;
                // What the run may have won before (a daily challenge's word).
                var coins = inventory.Coins;

                // Declining the continue: each tap on Close moves its countdown on to the end.
                for (var i = 0; i < 10 && game.IsShowing<SaveMePopupView>(); i++)
                {
                    game.Command("click Close");
                }
                // The score is a new record once the tutorial's end has shown in the message queue
                // (when the crash comes late enough); its tap goes on to the game over.
                Assert.True(game.RunUntil(() => game.IsShowing<NewRecordView>() || game.IsShowing<GameOverView>(), 10));
                if (game.IsShowing<NewRecordView>())
                {
                    Assert.True(game.RunUntil(() => Commands.Find("NewRecordView/TapToContinue") != null, 5));
                    game.Command("click NewRecordView/TapToContinue");
                }
                Assert.True(game.RunUntil(game.IsShowing<GameOverView>, 10));
                game.RunUntil(() => false, 3);

                Assert.Equal(runCoins.ToString(), Label("GameOverView/RunCoins"));
                // The score counts each coin twice the player's rank over.
                var rank = game.Get<IProgressManager>().CurrentRank;
                Assert.Equal((runScore + runCoins * rank * 2).ToString(), Label("GameOverView/Score"));
                Assert.Equal(coins + runCoins, inventory.Coins);
                game.Command("click Menu");
                Assert.True(game.RunUntil(game.IsShowing<MainMenuView>, 10));
            }
        }

        /// <summary>
        /// Each hinted move, made on the first frame its hint shows or once the hint has stopped
        /// the runner, clears the tutorial's barriers: it ends with no stumble and no crash. The
        /// moves are the actions the game's input gives (a swipe is read over frames, so a
        /// player's command can't make one on the hint's first frame).
        /// </summary>
        [Fact]
        public void TheTutorialIsFinishedByEachHintedMoveMadeWhenItsHintShows()
        {
            var moves = new[] { PlayerMediator.PlayerAction.StepLeft, PlayerMediator.PlayerAction.StepRight,
                PlayerMediator.PlayerAction.Jump, PlayerMediator.PlayerAction.Slide, PlayerMediator.PlayerAction.ShieldActivate };
            foreach (var stopped in new[] { false, true })
            {
                using (var game = new GameSession())
                {
                    game.BootToMainMenu();
                    var gameState = game.Get<IGameState>();
                    var finished = false;
                    var hits = 0;
                    game.Get<TutorialFinished>().AddListener(done => finished = done);
                    game.Get<PlayerStumbleSignal>().AddListener((type, name) => hits++);
                    game.Get<PlayerCrashSignal>().AddListener(type => hits++);
                    game.Command("click Play");

                    foreach (var move in moves)
                    {
                        Assert.True(game.RunUntil(() => gameState.TutorialSlowdown && (!stopped || Time.timeScale == 0f), 30));
                        game.Get<PlayerActionSignal>().Dispatch(move);
                    }

                    Assert.True(game.RunUntil(() => finished, 30));
                    Assert.Equal(0, hits);
                }
            }
        }

        [Fact]
        public void TheTutorialTakesOnlyTheHintedMoveWhileItsHintShows()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var gameState = game.Get<IGameState>();
                var player = Object.FindObjectOfType<PlayerView>();
                game.Command("click Play");
                Assert.True(game.RunUntil(() => gameState.IsRunning, 30));

                game.Command("swipe left");
                Assert.Equal(0, player.TargetLane);
                Assert.True(game.RunUntil(() => gameState.TutorialSlowdown, 30));
                game.Command("swipe right");
                Assert.Equal(0, player.TargetLane);
                game.Command("swipe left");
                Assert.Equal(-1, player.TargetLane);
                Assert.False(gameState.TutorialSlowdown);
            }
        }

        [Fact]
        public void TheTutorialHoldsThePlayerAtItsHintUntilTheHintedMove()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var gameState = game.Get<IGameState>();
                var player = Object.FindObjectOfType<PlayerView>();
                game.Command("click Play");
                Assert.True(game.RunUntil(() => gameState.TutorialSlowdown, 30));

                game.RunUntil(() => false, 1);
                var z = player.transform.position.z;
                game.RunUntil(() => false, 2);
                Assert.Equal(z, player.transform.position.z);
                game.Command("swipe left");
                game.RunUntil(() => false, 0.5f);
                Assert.True(player.transform.position.z > z);
            }
        }

        [Fact]
        public void APausedRunStandsStillAndGoesOnAfterTheCountdown()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var gameState = game.Get<IGameState>();
                var player = Object.FindObjectOfType<PlayerView>();
                game.Command("click Play");
                Assert.True(game.RunUntil(() => gameState.IsRunning, 30));

                game.Command("click Pause");
                Assert.True(game.IsShowing<PausePopupView>());
                var z = player.transform.position.z;
                game.RunUntil(() => false, 2);
                Assert.Equal(z, player.transform.position.z);

                game.Command("click Resume");
                game.RunUntil(() => false, 2.5f);
                Assert.True(gameState.IsPaused);
                Assert.True(game.RunUntil(() => !gameState.IsPaused, 1));
                Assert.True(game.RunUntil(game.IsShowing<HudView>, 1));
                game.RunUntil(() => false, 0.5f);
                Assert.True(player.transform.position.z > z);
            }
        }

        /// <summary>
        /// Rank 2's multiplier (ProgressPath.Ranks) counts each cell run twice, and the HUD shows
        /// it.
        /// </summary>
        [Fact]
        public void AtRank2ARunCountsItsPointsTwice()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                var progress = game.Get<IProgressManager>();
                foreach (var id in progress.CurrentQuestIds)
                {
                    progress.AccomplishQuest(id, true);
                }
                Assert.Equal(2, progress.CurrentRank);
                game.Get<IInventory>().Shields = 5;
                game.OnQuietMainMenu();
                var gameState = game.Get<IGameState>();
                game.StartRun();

                Assert.Equal(2, gameState.ScoreMultiplier);
                Assert.Equal("2", MetaGame.Label("HudView/_multiplierLabel"));
            }
        }

        [Fact]
        public void AWhistleBuysTheCrashedRunAContinue()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var gameState = game.Get<IGameState>();
                var inventory = game.Get<IInventory>();
                var player = Object.FindObjectOfType<PlayerView>();
                inventory.Whistles = 1;
                game.Command("click Play");
                PlayUntilTheCrash(game);

                game.RunUntil(() => false, 1);
                game.Command("click Continue");

                Assert.Equal(0, inventory.Whistles);
                Assert.True(gameState.IsRunning);
                Assert.False(game.IsShowing<SaveMePopupView>());
                var z = player.transform.position.z;
                game.RunUntil(() => false, 1);
                Assert.True(player.transform.position.z > z + 1);
            }
        }
    }
}
