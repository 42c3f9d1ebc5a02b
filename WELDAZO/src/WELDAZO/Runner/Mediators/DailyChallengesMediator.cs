/*
 * Keeps the daily challenges view up to date. On registration, on re-enable, on resume from pause
 * and on timer expiry it lets the controller rotate the dailies if due, then pushes fresh info to
 * the view. Both close and cancel dispatch ShowMainMenuSignal with false.
 */
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class DailyChallengesMediator : FocusableUiViewMediator<DailyChallengesView>
    {
        [Inject]
        public IDailyChallengeController DailyChallengeController { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

        public override void OnRegister()
        {
            View.CloseButtonClicked += OnViewCloseButtonClicked;

            base.OnRegister();

            UpdateView();
        }

        public override void OnRemove()
        {
            base.OnRemove();

            View.CloseButtonClicked -= OnViewCloseButtonClicked;
        }

        protected override void OnViewCanceled()
        {
            base.OnViewCanceled();

            OnViewCloseButtonClicked();
        }

        private void OnApplicationPause(bool pause)
        {
            // Unity passes false when the app resumes, which is when the dailies may have rolled
            // over.
            if (!pause)
            {
                UpdateView();
            }
        }

        private void OnEnable()
        {
            // OnEnable can run before injection has set the controller; in that case the update
            // done by OnRegister covers it.
            if (DailyChallengeController != null)
            {
                UpdateView();
            }
        }

        private void OnTimerExpired()
        {
            UpdateView();
        }

        private void OnViewCloseButtonClicked()
        {
            ShowMainMenuSignal.Dispatch(false);
        }

        private void UpdateView()
        {
            // Rotation runs before the info is read, so the view never shows dailies that are
            // already due to be replaced.
            DailyChallengeController.TryToRotateDailies();
            View.SetValues(DailyChallengeController.GetDailyChallengeInfo());
        }
    }
}
