/*
 * Shows the player's contest rank and avatar on the game-over screen, or a Facebook login button
 * when the player is not logged in. Each time the view is enabled, the mediator subscribes to
 * login and contest-score events and asks the leaderboard controller to refresh the best score;
 * disabling the view removes those subscriptions. A later login or an arriving contest score runs
 * ShowAvatar and ShowRating again, so the panel fills in whenever the data becomes available.
 */
using RalneVan;
using RalneVan.Users;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    class GameOverRatingMediator : FocusableUiViewMediator<GameOverRatingView>
    {
        [Inject] public IRunnerFacebookHelper FacebookHelper { private get; set; }
        [Inject] public ILeaderboardController LeaderboardController { private get; set; }
        [Inject] public FacebookLoginController LoginController { private get; set; }
        [Inject] public StatsSender StatsSender { private get; set; }

        public override void OnRegister()
        {
            View.Enabled += OnViewEnabled;
            View.Disabled += OnViewDisabled;

            base.OnRegister();
            // OnViewEnabled is called directly here as well as through the Enabled event, so the
            // subscriptions and the score refresh also happen at registration.
            OnViewEnabled();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.Enabled -= OnViewEnabled;
            View.Disabled -= OnViewDisabled;
        }

        private void OnViewEnabled()
        {
            FacebookHelper.LoggedIn += OnUserLoggedIn;
            LeaderboardController.ContestScoreRecieved += ShowRating;
            // ContestScoreRecieved is subscribed on the line above, so ShowRating is already
            // attached when this refresh starts.
            LeaderboardController.RefreshBestScore();

            if (!FacebookHelper.IsLoggedIn)
            {
                View.ShowLoginButton();
                View.LoginButtonPressed += OnLoginButtonPressed;
            }
            else
            {
                ShowAvatar();
                ShowRating();
            }
        }

        private void OnViewDisabled()
        {
            View.LoginButtonPressed -= OnLoginButtonPressed;
            FacebookHelper.LoggedIn -= OnUserLoggedIn;
            FacebookHelper.AvatarLoaded -= ShowAvatar;
            LeaderboardController.ContestScoreRecieved -= ShowRating;
        }

        private void OnUserLoggedIn()
        {
            // Once logged in, the button handler is detached so that further presses do not start
            // another login.
            View.LoginButtonPressed -= OnLoginButtonPressed;

            ShowAvatar();
            ShowRating();
        }

        private void ShowAvatar()
        {
            IUser user = SdkMain.Accounts.MainAccount.User;

            // No fallback texture is passed here, while HudMediator passes the view's default
            // texture in this position.
            var avatar = LeaderboardController.GetAvatar(user.Id, user.GetAvatarURL(), null);
            View.SetAvatar(avatar);
        }

        private void ShowRating()
        {
            // A contest score shows its rank; with no score, a logged-in player sees N/A, and a
            // logged-out player's view is left untouched with its login button.
            if (LeaderboardController.ContestScore != null)
            {
                View.SetRate(LeaderboardController.ContestScore.Rank);
            }
            else if (FacebookHelper.IsLoggedIn)
            {
                View.SetRateNA();
            }
        }

        private void OnLoginButtonPressed()
        {
            StatsSender.OnUserPressedButton(Stats.Name.FacebookLogin, "GameOverScreen");
            // The game-over screen is recorded as the purchase source before the login attempt
            // begins.
            StatsSender.PurchaseStartedFrom = PurchaseScreen.GameOverScreen;
            LoginController.TryToLoginFacebook("game_over");
        }
    }
}
