/*
 * Shows a newly obtained character and lets the player share it through the Facebook helper.
 * SetupNewCharacterSignal supplies the character and uniform IDs, and the character ID is kept for
 * the share button. The share button is turned on only when the player is logged in and turned off
 * after a successful post. The game object starts inactive on register, and each enable shows the
 * contest start multiplier.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;


namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Mediator for New Character view
    /// </summary>
    public class NewCharacterMediator : Mediator
    {
        #region Injections

        [Inject]
        public NewCharacterView View
        {
            private get;
            set;
        }

        [Inject]
        public SetupNewCharacterSignal SetupNewCharacterSignal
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
        public IRunnerFacebookHelper FBHelper
        {
            get;
            set;
        }

        [Inject]
        public ContestController ContestController
        {
            private get;
            set;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Set by OnSetupNewCharacterScreen; until the first setup it is null, and that is what a
        /// share would send.
        /// </summary>
        private string _newCharacterId;

        #endregion

        #region Implemented methods

        public override void OnRegister()
        {
            this.SetupNewCharacterSignal.AddListener(OnSetupNewCharacterScreen);
            // Starts hidden; activating the object later triggers OnEnable.
            this.gameObject.SetActive(false);
            FBHelper.PostingFinished += OnPostingFinished;
            View.ShareBtnClicked += OnShareBtnClicked;
        }

        public override void OnRemove()
        {
            this.SetupNewCharacterSignal.RemoveListener(OnSetupNewCharacterScreen);
            FBHelper.PostingFinished -= OnPostingFinished;
            View.ShareBtnClicked -= OnShareBtnClicked;
        }

        #endregion

        #region Implemented methods

        private void OnShareBtnClicked()
        {
            FBHelper.ShareNewCharacter(this._newCharacterId);
        }

        private void OnPostingFinished(bool success)
        {
            // A failed post leaves the share button state unchanged.
            if (success)
                View.SwitchShareBtn(false);
        }

        #endregion

        #region Callbacks

        private void OnSetupNewCharacterScreen(string character, string uniform)
        {
            _newCharacterId = character;
            View.Init(Characters.GetCharacter(character, uniform, true), character);
            // The button is offered only when already logged in.
            View.SwitchShareBtn(FBHelper.IsLoggedIn);
        }

        void OnEnable()
        {
            // ContestController is null before injection, so the multiplier is shown only once it
            // is set.
            if (ContestController != null)
                View.ShowContestMultiplier(ContestController.ContestStartMultiplier);
        }
        #endregion
    }
}
