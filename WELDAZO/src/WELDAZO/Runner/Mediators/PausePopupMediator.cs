/*
 * Mediates the pause popup during a run by wiring view button events and signals to handlers and
 * filling the view with quests, daily challenge info and rank. Once the popup is shown it freezes
 * game time. The view's countdown resumes play: when it ends, the buttons are re-enabled, the HUD
 * is shown and the pause signal is dispatched with false. The main menu button reports the run as
 * finished by pause and dispatches game over, while the settings and contest buttons open other
 * views. OnRemove unsubscribes every handler that OnRegister attached.
 */
using System;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Model;

using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Controllers;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class PausePopupMediator : FocusableUiViewMediator<PausePopupView>
    {
        #region Injection

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public IDailyChallengeController DailyChallengeController { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public PauseGameSignal PauseSignal { private get; set; }

        [Inject]
        public CancelPauseCountdownSignal CancelPauseCountdownSignal { private get; set; }

        [Inject]
        public ShowSettingsSignal ShowSettingsSignal { private get; set; }

        [Inject]
        public GameOverSignal GameOverSignal { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }
        #endregion

        #region Lifecycle

        public override void OnRegister()
        {
            CancelPauseCountdownSignal.AddListener(OnCancelCountdown);
            View.MainMenuButtonClicked += OnMainMenuButtonClicked;
            View.SettingsButtonClicked += OnSettingsButtonClicked;
            View.CountdownFinished += OnCountdownFinished;
            View.ContestButtonClicked += OnContestButtonClicked;
            LeaderboardController.PlayerContestRatesReceived += OnPlayerContestRatesReceived;
            View.ShowContestButton(ContestController.IsContestEnabled);

            // Subscribed before View.Show() below, so the handler is in place for the first
            // showing.
            View.UIShown += OnViewShown;
            // Values are filled in before base.OnRegister and Show, so the popup does not appear
            // with stale data.
            Refresh();

            base.OnRegister();

            View.Show();
        }

        private void OnViewShown(BaseUIView view)
        {
            // A time scale of zero stops time-scaled updates while the popup is up;
            // OnContestButtonClicked sets it back to 1.
            Time.timeScale = 0.0f;
            View.ShowContestButton(ContestController.IsContestEnabled);
            // Enabled only when the contest is ready and the player's rates have arrived; if the
            // rates come later, OnPlayerContestRatesReceived enables the button.
            View.ContestButtonEnable(ContestController.ContestReady && LeaderboardController.PlayerContestRates != null);
        }

        private void OnDailyTimerExpired()
        {
            Refresh();
        }

        public void OnEnable()
        {
            // Unity can call OnEnable before injection has set the properties, so Refresh is
            // skipped while ProgressManager is still null.
            if (ProgressManager != null)
                Refresh();
        }

        private void Refresh()
        {
            // Dailies are rotated first so GetDailyChallengeInfo returns the current ones.
            DailyChallengeController.TryToRotateDailies();
            // Convert.ToUInt16 throws OverflowException if the rank is outside 0 to 65535.
            View.SetValues(ProgressManager.CurrentQuests, DailyChallengeController.GetDailyChallengeInfo(), Convert.ToUInt16(ProgressManager.CurrentRank));
        }

        private void OnMainMenuButtonClicked()
        {
            // Disabling the buttons keeps a second click from reporting the run and dispatching
            // game over twice.
            View.IsButtonsEnabled = false;
            StatsSender.OnRunFinished(FinishRunReason.Pause);
            GameOverSignal.Dispatch();
        }

        private void OnSettingsButtonClicked()
        {
            // Subscribed before the dispatch so the settings close is caught; the handler stays
            // attached until a SettingsView is hidden.
            ViewManager.ModalHidden += OnModalHidden;
            ShowSettingsSignal.Dispatch();
            StatsSender.OnUserPressedButton("Settings", "Pause");
        }

        private void OnModalHidden(IRootUIViewManager foo, BaseUIView view)
        {
            // Other modals closing are ignored and leave the subscription in place.
            if (view is SettingsView)
            {
                Refresh();
                ViewManager.ModalHidden -= OnModalHidden;
                StartCoroutine(View.TurnOffSceneCams());
            }
        }

        private void OnCountdownFinished()
        {
            View.IsButtonsEnabled = true;
            ViewManager.SwitchTo<HudView>(false);
            PauseSignal.Dispatch(false);
        }

        private void OnCancelCountdown()
        {
            View.CancelCountdown();
        }

        private void OnApplicationPause(bool pause)
        {
            // Refreshes when the app returns from the background, since the dailies may have
            // rotated meanwhile.
            if (!pause)
                Refresh();
        }

        #endregion

        #region Destroy

        public override void OnRemove()
        {
            base.OnRemove();

            CancelPauseCountdownSignal.RemoveListener(OnCancelCountdown);
            View.SettingsButtonClicked -= OnSettingsButtonClicked;
            View.MainMenuButtonClicked -= OnMainMenuButtonClicked;
            View.CountdownFinished -= OnCountdownFinished;
            View.UIShown -= OnViewShown;
            View.ContestButtonClicked -= OnContestButtonClicked;
            LeaderboardController.PlayerContestRatesReceived -= OnPlayerContestRatesReceived;
        }

        private void OnContestButtonClicked()
        {
            // Restores normal time before leaving the popup, undoing the freeze from OnViewShown.
            Time.timeScale = 1.0f;
            View.IsButtonsEnabled = false;

            // The pause popup is recorded in history before switching, so it can be returned to
            // from the rating view.
            ViewManager.AddCurrentViewToHistory();
            RatingView ratingView = ViewManager.SwitchTo<RatingView>(true);
            ratingView.ToContest();

            StatsSender.OnUserPressedButton("Contest", "Pause");
        }

        private void OnPlayerContestRatesReceived(bool stageChanged)
        {
            // Rates arriving while another view is current are ignored; OnViewShown checks again
            // when the popup is shown.
            if (ViewManager.CurrentView != View)
            {
                return;
            }
            if (ContestController.ContestReady && LeaderboardController.PlayerContestRates != null)
            {
                View.ContestButtonEnable(true);
            }
        }

        #endregion
    }
}
