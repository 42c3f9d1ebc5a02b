/*
 * Shows either a login button or the rating panel with the avatar and the contest place.
 * ShowLoginButton switches to the login state, and SetAvatar, SetRate and SetRateNA each switch to
 * the panel before filling it, so a later call of either kind replaces the earlier state. Enabled
 * and Disabled are raised from OnEnable and OnDisable, which lets a listener tie its work to the
 * view being shown. A press on the login button is only passed on through LoginButtonPressed.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The player's contest place on the game-over screen, with the avatar; a login button when
    /// the player is not logged in. It tells when it is turned on and off.
    /// </summary>
    public class GameOverRatingView : FocusableUiView
    {
        [SerializeField]
        private GameObject _loginButton;

        [SerializeField]
        private GameObject _ratingPanel;

        [SerializeField]
        private UITexture _avatar;

        [SerializeField]
        private UILabel _rateLabel;

        public event Action Enabled;

        public event Action Disabled;

        public event Action LoginButtonPressed;

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void ShowLoginButton()
        {
            _loginButton.SetActive(true);
            _ratingPanel.SetActive(false);
        }

        public void SetAvatar(Texture2D avatar)
        {
            // Switching to the panel first also hides the login button.
            ShowRatingPanel();
            _avatar.mainTexture = avatar;
        }

        public void SetRate(long rank)
        {
            ShowRatingPanel();
            _rateLabel.SetText(rank);
        }

        public void SetRateNA()
        {
            ShowRatingPanel();
            _rateLabel.SetText("N/A");
        }

        public void OnLoginButton()
        {
            LoginButtonPressed.Dispatch();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Raised after the base enable. Disabled, below, is raised before the base disable, so
            // its listeners run while the view is still enabled.
            Enabled.Dispatch();
        }

        protected override void OnDisable()
        {
            Disabled.Dispatch();
            base.OnDisable();
        }

        /// <summary>
        /// The two objects are switched together, so only one of them is active after this call.
        /// </summary>
        private void ShowRatingPanel()
        {
            _loginButton.SetActive(false);
            _ratingPanel.SetActive(true);
        }
    }
}
