/*
 * Runs the "save me" popup shown when a run ends. On registration it prices the continue offer,
 * returns the UI to the HUD, fills either a contest rank panel or the whistle count, and shows the
 * popup. Paying to continue asks the continuation controller to retry and bumps the retry counter;
 * letting the countdown run out, or cancelling, sends the death stats and the game-over signal,
 * then removes the popup a frame later.
 */
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Model;

using UnityEngine;

using System.Collections;

namespace WELDAZO.Runner.Mediators {
    public class SaveMePopupMediator : FocusableUiViewMediator<SaveMePopupView> {
        [Inject]
        public IContinuationController ContinuationController { private get; set; }

        [Inject]
        public GameOverSignal GameOverSignal { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }
        
        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }
        
        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }

        [Inject]
        public ILevelController LevelController { private get; set; }

        public override void OnRegister() {
            View.ContinueButtonClicked     += OnContinueButtonClicked;
            View.CountdownFinished         += OnCountdownFinished;
            View.HideFinished              += OnHideFinished;

            // Cost doubles with each retry and is capped at 512: Retries 0 gives 1, 3 gives 8, 8
            // gives 256, 9 and above give 512.
            if(GameState.Retries > 8) {
                RetryCost = 512;
            }
            else {
                RetryCost = 1 << GameState.Retries;
            }

            View.SetRetryCost(RetryCost);

            // Passing false as the argument, the UI goes back to (or switches to) the HUD before
            // the popup itself is shown.
            ViewManager.GoBackOrSwitchTo<HudView>(false);
            
            TryShowContestButton();

            View.Show();

            base.OnRegister();
        }

        public override void OnRemove() {
            base.OnRemove();

            View.CountdownFinished -= OnCountdownFinished;
            View.ContinueButtonClicked -= OnContinueButtonClicked;
            View.HideFinished -= OnHideFinished;
        }

        /// <summary>
        /// Cancelling counts as declining the offer, so the run ends exactly as when the countdown
        /// expires.
        /// </summary>
        protected override void OnViewCanceled() {
            base.OnViewCanceled();
            OnCountdownFinished();
        }

        private int RetryCost {
            get; set;
        }

        private void OnContinueButtonClicked() {
            // RetryCost is the value fixed at registration, so the price paid matches the one
            // shown.
            ContinuationController.Try(RetryCost);

            // Raising Retries makes the next popup in this run cost twice as much, up to the cap.
            GameState.Retries++;
            ViewManager.KillPopupsOf<SaveMePopupView>();
        }

        private void OnCountdownFinished() {
            StatsSender.OnRunFinished(FinishRunReason.Death);
            GameOverSignal.Dispatch();

            // The coroutine runs on the view, so the popup is killed only on the frame after the
            // game-over dispatch.
            View.StartCoroutine(DelayedDestroyView());
        }

        private IEnumerator DelayedDestroyView() {
            yield return null;

            ViewManager.KillPopupsOf<SaveMePopupView>();
        }

        private void OnHideFinished() {
            Destroy(gameObject);
        }

        /// <summary>
        /// The contest panel needs an active contest session, a contest-enabled run and rank info
        /// with an avatar uid; in every other case the panel is hidden and the whistle count is
        /// shown instead.
        /// </summary>
        private void TryShowContestButton() {
            bool needShow = ContestController.Session != null && GameState.IsRunContestActive;
            if(needShow) {
                SaveMePopupInfo info = ContestController.GetNotSavedRankInfo();
            
                if(info.AvatarUid != null) {
                    View.ToggleContestPanel(true);

                    // Progress and avatar are filled in here because the rank info does not carry
                    // them; DefaultAvatar is passed as the fallback image.
                    info.Avatar = LeaderboardController.GetAvatar(info.AvatarUid, info.AvatarUrl, View.DefaultAvatar);
                    info.Progress = LevelController.ToNextContestCheckPointRate;
                            
                    View.SetContestData(info);
                    
                    return;
                }
            }

            View.ToggleContestPanel(false);
            View.SetData(Inventory.Whistles);
        }
    }
}
