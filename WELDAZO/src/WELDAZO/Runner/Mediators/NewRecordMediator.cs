/*
 * Presents the new-record screen for a finished run. It fills the view with the inventory score
 * and the selected character and uniform, enables sharing when logged in, and plays a coin-counter
 * sound on each CountCoins event. Submitting and cancelling both go through Continue, which runs
 * the base cancel handling and then dispatches NextAfterRunViewSignal. When the view reports it is
 * hidden, the view manager destroys the NewRecordView.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;


namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Mediator for record view
    /// </summary>
    public class NewRecordMediator: FocusableUiViewMediator<NewRecordView>
    {
        #region Injections

        [Inject]
        public IRootUIViewManager UiManager
        {
            private get;
            set;
        }

        [Inject]    
        public IInventory Inventory
        {
            private get;
            set;
        }
        
        [Inject]
        public ICharacters Characters
        {
            private get;
            set;
        }

        [Inject]
        public IRunnerSounds RunnerSounds
        {
            private get;
            set;
        }

        [Inject]
        public NextAfterRunViewSignal NextViewSignal
        {
            get; set;
        }

        [Inject]
        public IRunnerFacebookHelper FBHelper
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        public override void OnRegister()
        {
            // Score, character and uniform are read from the inventory at registration, so the
            // view shows the values current when it opens.
            View.Init(Inventory.Score, Characters.GetCharacter(Inventory.SelectedCharacter, Inventory.SelectedUniform, true));
            View.SwitchShareBtn(FBHelper.IsLoggedIn);

            base.OnRegister();
            View.CountCoins += OnCountCoins;
            View.ShareBtnClicked += OnShareBtnClicked;
            FBHelper.PostingFinished += OnPostingFinished;

            //assets cleanup
            View.UIHidden += (BaseUIView v) => UiManager.DestroyView<NewRecordView>();
        }

        void OnPostingFinished(bool success)
        {
            if (success)
                View.SwitchShareBtn(false);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.CountCoins -= OnCountCoins;
            View.ShareBtnClicked -= OnShareBtnClicked;
            FBHelper.PostingFinished -= OnPostingFinished;
        }

        #endregion

        #region Event handlers

        void OnShareBtnClicked()
        {
            // Shares the inventory score as read at click time.
            FBHelper.ShareRecord(Inventory.Score);
        }

        protected override void OnViewSubmited()
        {
            Continue();
        }

        protected override void OnViewCanceled()
        {
            Continue();
        }

        private void OnCountCoins()
        {
            RunnerSounds.PlayCoinsCounterLoopOnce();
        }

        private void Continue()
        {
            // Calls the base cancel handling directly, because this class overrides OnViewCanceled
            // to call Continue; calling the override here would loop back into Continue.
            base.OnViewCanceled();
            NextViewSignal.Dispatch();
        }
        #endregion
    }
}
