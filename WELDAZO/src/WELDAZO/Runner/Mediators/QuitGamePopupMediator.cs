/*
 * Handles the quit confirmation popup. Confirming dispatches the quit signal. Cancelling returns
 * to the main menu, drawn over the current UI; if a run is in progress, it first ends that run and
 * then dispatches the signal that sets up a new one.
 */
namespace WELDAZO.Runner.Mediators
{
    using IO.Ads;
    using Model;
    using Signals;
    using UnityEngine;
    using Views;

    public class QuitGamePopupMediator : FocusableUiViewMediator<QuitGamePopupView> {

        [Inject] public QuitGameSignal QuitGameSignal { private get; set; }
        [Inject] public EndRunSignal EndRunSignal { private get; set; }
        [Inject] public InitRunSignal InitRunSignal { private get; set; }
        [Inject] public IRootUIViewManager UIManager { private get; set; }
        [Inject] public IGameState GameState { private get; set; }

        protected override void OnViewCanceled() {
            base.OnViewCanceled();

            if (GameState.IsRunning)
            {
                EndRunSignal.Dispatch();
                InitRunSignal.Dispatch();
            }

            UIManager.SwitchTo<MainMenuView>(overDraw: true);
        }

        protected override void OnViewSubmited() {
            QuitGameSignal.Dispatch();
        }

    }

}
