/*
 * Ends a run when the game-over signal fires, then shows the after-run screens one at a time.
 * OnGameOver stops the run, computes the run's total score and calls ShowPossibleView.
 * ShowPossibleView shows the first view still due, in this order: new record, bag gift opening,
 * league promotion, and finally the game-over popup. It also listens on the after-run view signal,
 * so each later dispatch re-enters the chain. The two flags make the record and league views
 * appear at most once per game over.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Params;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
    class GameOverController : IGameOverController
    {
        #region External dependencies

        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public GameOverSignal GameOverSignal { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public IRunnerSounds RunnerSounds { private get; set; }

        [Inject]
        public IRootUIViewManager UIViewManager { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public NextAfterRunViewSignal ViewSignal { private get; set; }

        [Inject]
        public EndRunSignal EndRun { private get; set; }

        [Inject]
        public InitRunSignal InitRun { private get; set; }

        [Inject]
        public PauseGameSignal Pause { private get; set; }

        [Inject("Shop")]
        public IShopController ShopController { private get; set; }

        [Inject]
        public SaveDataSignal SaveDataSignal { private get; set; }

        [Inject]
        public IBagGiftOpeningController BagOpenController { private get; set; }

        [Inject]
        public IAdController AdController { private get; set; }

        [Inject]
        public AwardDoubleCoinsSignal AwardDoubleCoinsSignal { private get; set; }

        [Inject]
        public GameOverLeagueController GameOverLeagueController { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }

        #endregion

        #region Init

        /// <summary>
        /// Must run before a run ends so the three signals reach their handlers. Subscribing
        /// ViewSignal is what lets other views continue the after-run chain.
        /// </summary>
        public void Init()
        {
            AwardDoubleCoinsSignal.AddListener(OnAwardDoubleCoins);
            GameOverSignal.AddListener(OnGameOver);
            ViewSignal.AddListener(ShowPossibleView);
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Set in OnGameOver and cleared once their view is shown, so a later pass of
        /// ShowPossibleView skips views already seen.
        /// </summary>
        private bool _checkRecordView, _checkLeagueStatus;
        /// <summary>
        /// Total of the last run, kept between passes of ShowPossibleView and held as an
        /// ObscuredInt from the anti-cheat library.
        /// </summary>
        private ObscuredInt _totalRunScore;

        /// <summary>
        /// Award player for video watching
        /// </summary>
        private void OnAwardDoubleCoins()
        {
            // Credits the run coins to the inventory and then doubles the run count. For example,
            // 40 run coins adds 40 to the inventory and leaves RunCoins at 80.
            Inventory.Coins += GameState.RunCoins;
            GameState.RunCoins *= 2;
        }

        /// <summary>
        /// Game is over! Finish run, open appropriate views
        /// </summary>
        private void OnGameOver()
        {
            // These flags are cleared before the signals below fire, so their listeners already
            // see a stopped run.
            GameState.CanRun = false;
            GameState.IsRunning = false;
            GameState.IsWaitingForSave = false;
            RunnerSounds.StopRun();

            // The rank switch comes before the total because the total multiplies by CurrentRank,
            // so a promotion here raises this run's total.
            ProgressManager.TryToSwitchToNextRank();

            _checkRecordView = true;

            // Example: 1200 points, 30 coins and rank 3 give 1200 + 30 * 3 * 2 = 1380.
            _totalRunScore = GameState.RunScore + GameState.RunCoins * ProgressManager.CurrentRank * 2;

            EndRun.Dispatch();
            Pause.Dispatch(false);
            // Restores Unity's normal time scale, whatever scale the run left behind, before the
            // after-run views play.
            Time.timeScale = 1f;
            // Read once per game over; ShowPossibleView clears it after showing the league view.
            _checkLeagueStatus = GameOverLeagueController.IsUserMovedUp();
            ShowPossibleView();
        }

        private void ShowPossibleView()
        {
            // A record needs a finished tutorial and a total strictly above the stored score. An
            // equal total falls through to the next branch.
            if (_checkRecordView && Inventory.Score < _totalRunScore && GameState.TutorialFinished)
            {
                Inventory.Score = _totalRunScore;
                LeaderboardController.SendScoreToServer();

                UIViewManager.SwitchTo<NewRecordView>(true);
                _checkRecordView = false;
            }
            else if (GameState.BagGifts.Any())
            {
                // This branch is taken again on every pass while BagGifts has items. When opening
                // finishes, the callback dispatches ViewSignal and the chain runs again.
                BagOpenController.StartOpening(() => { ViewSignal.Dispatch(); }, false);
            }
            else if (_checkLeagueStatus)
            {
                _checkLeagueStatus = false;
                UIViewManager.SwitchTo<GameOverLeagueView>(true);
            }
            else
            {
                // Reached only when the record, gift and league checks all fall through. Run coins
                // reach the inventory in this branch.
                ProgressManager.HasCrashes = false;
                Inventory.Coins += GameState.RunCoins;

                GameOverView view = UIViewManager.SwitchTo<GameOverView>(true);
                GameObject characterObject = Characters.GetCharacter(Inventory.SelectedCharacter, Inventory.SelectedUniform, true);
                // Tells the popup whether the player owns the bundle of the shop lot named
                // DoubleCoins.
                bool hasDoubleCoinsBundle = Inventory.BundlesOwned.Contains(ShopController.GetLotByName("DoubleCoins").BundleId);
                // RunContestItems falls back to the last run's saved count when no contest session
                // exists. HighScore is read here, before the update below, so the popup receives
                // the previous best.
                view.SetValues(new GameOverPopupUpdateParams
                {
                    RunScore = GameState.RunScore,
                    RunCoins = GameState.RunCoins,
                    RunContestItems = (int)(ContestController.Session == null ? ContestController.LastRunSavedItems: ContestController.Session.SavedItemCount),
                    PlayerCoins = Inventory.Coins,
                    PlayerToots = Inventory.Whistles,
                    PlayerScore = Inventory.Score,
                    TotalScore = _totalRunScore,
                    Character = characterObject,
                    HighScore = GameState.HighScore,
                    HasDoubleCoiner = hasDoubleCoinsBundle,
                    VideoBannerAvailable = AdController.GetEarnCoinsAdState() == TAdState.adReadyToShow,
                    ShowContestInfo = GameState.IsRunContestActive && GameState.TutorialFinished,
                    ContestInfo = ContestController.NearestContest
                }, RunnerSounds);

                // The high score is only ever raised, and only after the popup has taken the old
                // value.
                if (_totalRunScore > GameState.HighScore)
                {
                    GameState.HighScore = _totalRunScore;
                }

                // Saving runs after coins, score and high score are all updated.
                SaveDataSignal.Dispatch();
                view.UIShown += OnGameOverViewShown;
            }
        }

        private void OnGameOverViewShown(BaseUIView view)
        {
            // Unsubscribing first makes this handler fire once per popup, so each game over
            // dispatches InitRun a single time.
            view.UIShown -= OnGameOverViewShown;
            InitRun.Dispatch();
        }

        #endregion
    }
}
