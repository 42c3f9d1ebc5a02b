/*
 * Wires the account window's events to the name check, the avatar picker modal and Facebook login,
 * each path ending in one AccountWindowSubmitSignal dispatch whose second argument tells whether
 * Facebook was used. The open picker is kept in a field so its handlers can be removed from the
 * same instance when it closes. Handlers added in OnRegister are removed in OnRemove, together
 * with any Facebook login subscription still pending.
 */
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// The window that creates the player's account: a name is needed before it can be sent,
    /// the avatar is picked among the guest avatars, and Facebook may be chosen instead (once its
    /// login succeeds). Sending goes to whoever waits on AccountWindowSubmitSignal.
    /// </summary>
    public class AccountMediator : FocusableUiViewMediator<AccountView>
    {
        [Inject]
        public AccountWindowSubmitSignal AccountWindowSubmitSignal { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public IRunnerConfig Config { private get; set; }

        [Inject]
        public FacebookLoginController FacebookLoginController { private get; set; }

        private AccountAvatarSelectorView _avatarSelector;

        public override void OnRegister()
        {
            base.OnRegister();

            View.FacebookButtonPressed += OnFacebookButtonPressed;
            View.AvatarButtonPressed += OnAvatarButtonPressed;
            View.Updated += OnViewUpdated;
        }

        public override void OnRemove()
        {
            base.OnRemove();

            View.FacebookButtonPressed -= OnFacebookButtonPressed;
            View.AvatarButtonPressed -= OnAvatarButtonPressed;
            View.Updated -= OnViewUpdated;
            FacebookLoginController.LoginFinished -= OnFacebookLoginFinished;
        }

        protected override void OnViewSubmited()
        {
            if (View.Name.IsNotBlank())
            {
                // A blank name sends nothing here, matching the disabled submit button, so a
                // submit raised some other way still cannot send a nameless account.
                AccountWindowSubmitSignal.Dispatch(new AccountInfo(View.Name, View.Avatar), false);
            }
        }

        private void OnFacebookButtonPressed()
        {
            // Subscribed per attempt; OnFacebookLoginFinished and OnRemove unsubscribe it, so a
            // login that ends after the window is removed does not dispatch.
            FacebookLoginController.LoginFinished += OnFacebookLoginFinished;
            FacebookLoginController.TryToLoginFacebook("account");
        }

        private void OnFacebookLoginFinished(bool success)
        {
            FacebookLoginController.LoginFinished -= OnFacebookLoginFinished;
            if (success)
            {
                // No name check on this path: whatever name and avatar the view holds are sent,
                // with true as the Facebook flag.
                AccountWindowSubmitSignal.Dispatch(new AccountInfo(View.Name, View.Avatar), true);
            }
        }

        private void OnViewUpdated()
        {
            // Runs on every view update, so the submit button and the enter-your-name hint always
            // show opposite states.
            var hasName = View.Name.IsNotBlank();
            View.EnableSubmitButton = hasName;
            View.ShowEnterYourName = !hasName;
        }

        private void OnAvatarButtonPressed()
        {
            _avatarSelector = ViewManager.ShowModal<AccountAvatarSelectorView>();
            _avatarSelector.Avatars = Config.GetTable<GuestAvatarsConfigTable>().Avatars();
            // Current and new avatar both start as the window's avatar, so submitting without a
            // change keeps it.
            _avatarSelector.CurrentAvatar = View.Avatar;
            _avatarSelector.NewAvatar = View.Avatar;
            _avatarSelector.Submitted += OnAvatarSelected;
            _avatarSelector.Canceled += OnAvatarSelectorClosed;
        }

        private void OnAvatarSelected()
        {
            View.Avatar = _avatarSelector.NewAvatar;
            // Selecting goes through the close path, so unsubscribing and hiding the modal happen
            // in one place for both outcomes.
            OnAvatarSelectorClosed();
        }

        private void OnAvatarSelectorClosed()
        {
            _avatarSelector.Submitted -= OnAvatarSelected;
            _avatarSelector.Canceled -= OnAvatarSelectorClosed;
            ViewManager.HideModal<AccountAvatarSelectorView>();
        }
    }
}
