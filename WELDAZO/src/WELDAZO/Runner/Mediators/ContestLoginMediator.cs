/*
 * Shows a contest login poster and drives the two login paths it offers. On registration it looks
 * up the current contest, fetches its competition info asynchronously and instantiates the
 * contest's poster prefab. It wires the poster's button and period-end events, and re-runs the
 * fetch when the period ends. The platform path may first request an account permission, whose
 * outcome is read when the app regains focus. Both login paths then wait for a leaderboard
 * best-score result before hiding the view. A loading modal is shown around each asynchronous step
 * and hidden when it ends or fails.
 */
using System;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Controllers.Social;
using WELDAZO.Runner.Views;
using UnityEngine;
using RalneVan;
using System.Collections;

namespace WELDAZO.Runner.Mediators
{
    public class ContestLoginMediator : FocusableUiViewMediator<ContestLoginContainerView>
    {
        [Inject]
        public ContestController ContestController
        {
            set; get;
        }

        [Inject]
        public FacebookLoginController FacebookLoginController
        {
            private get; set;
        }

        [Inject]
        public IRootUIViewManager ViewManager
        {
            private get; set;
        }

        [Inject]
        public Stats.StatsSender StatsSender
        {
            private get; set;
        }

        [Inject]
        public ILeaderboardController LeaderboardController
        {
            private get; set;
        }

        /// <summary>
        /// Instantiated poster for the current contest; replaced and destroyed on every refresh.
        /// </summary>
        private ContestLoginView _poster;
        
        /// <summary>
        /// Set while the account permission request is pending, so OnApplicationFocus knows to
        /// finish the platform login.
        /// </summary>
        private bool _permissionRequested;
        
        public override void OnRegister()
        {
            UpdatePeriodInfo();
        }

        public override void OnRemove()
        {
            if (_poster != null)
            {
                _poster.ContestLoginButtonPressed -= OnContestLoginButtonPressed;
            }
        }
        
        /// <summary>
        /// Hides the view at once when there is no compatible contest. Otherwise it shows the
        /// loading modal until the competition request finishes.
        /// </summary>
        private void UpdatePeriodInfo()
        {
            var contestInfo = ContestController.GetCompatibleContest();

            if (contestInfo == null)
            {
                View.Hide();
            }
            else
            {
                ViewManager.ShowModal<LoadingPopupView>();
                var competitionListTask = SdkMain.Competitions.RequestComptetitionInfo(contestInfo.ID);
                competitionListTask.NotifyWhenFinished(task =>
                {
                    // A refresh tears down the previous poster and its handlers before a new one
                    // is built, so handlers are not attached twice.
                    if (_poster != null)
                    {
                        _poster.ContestLoginButtonPressed -= OnContestLoginButtonPressed;
                        _poster.PeriodFinished -= OnPeriodFinished;
                        Destroy(_poster.gameObject);
                    }
                    
                    ViewManager.HideModal<LoadingPopupView>();
                    if (task.Success)
                    {
                        var competitionInfo = task.Result;
                        // The prefab is loaded by the path stored on the contest info;
                        // Resources.Load returns null for an unknown path, and then no instance is
                        // created.
                        var posterPrefab = Resources.Load(contestInfo.PosterPrefab);
                        var poster = posterPrefab != null ? Instantiate(posterPrefab) as GameObject : null;
                        if (poster)
                        {
                            _poster = poster.GetComponent<ContestLoginView>();
                        }

                        if (_poster == null)
                        {
                            View.Hide();     
                        }
                        else
                        {
                            // The end time is now in UTC plus the remaining seconds; for example,
                            // 3600 remaining gives an end one hour from now.
                            _poster.Init(competitionInfo.Period, DateTime.UtcNow.AddSeconds(competitionInfo.PeriodRemainingTime));
                            _poster.ContestLoginButtonPressed += OnContestLoginButtonPressed;
                            _poster.PeriodFinished += OnPeriodFinished;
                            View.Init(_poster);
                        }
                    }
                    else
                    {
                        View.Hide();                        
                    }
                });
            }
        }

        /// <summary>
        /// When the period ends, the whole contest lookup runs again, which also replaces this
        /// poster.
        /// </summary>
        private void OnPeriodFinished()
        {
            UpdatePeriodInfo();
        }

        /// <summary>
        /// Both login buttons check reachability first and then show the loading modal, which a
        /// later completion handler hides.
        /// </summary>
        private void OnContestLoginButtonPressed(ContestLoginView.ContestLoginButton contestLoginButton)
        {
            switch (contestLoginButton)
            {
                case ContestLoginView.ContestLoginButton.PlatformService:

                    if (!CheckInternet())
                    {
                        break;
                    }
                    StatsSender.OnUserPressedButton("GooglePlayLogin", "ContestLoginPoster");
                    ViewManager.ShowModal<LoadingPopupView>();
                    StartCoroutine(PlatformLogin());
                    break;
                case ContestLoginView.ContestLoginButton.Facebook:

                    if (!CheckInternet())
                    {
                        break;
                    }
                    StatsSender.OnUserPressedButton("FacebookLogin", "ContestLoginPoster");
                    ViewManager.ShowModal<LoadingPopupView>();
                    // Subscribed before the login call, so a completion raised during the call is
                    // still received.
                    FacebookLoginController.LoginFinished += OnFacebookLoginFinished;
                    FacebookLoginController.TryToLoginFacebook("contests");
                    break;                
                case ContestLoginView.ContestLoginButton.Close:
                    StatsSender.OnUserPressedButton("Close", "ContestLoginPoster");
                    // Close also hides any loading modal still up from a login in progress.
                    ViewManager.HideModal<LoadingPopupView>();
                    View.Hide();
                    break;
            }
        }

        /// <summary>
        /// Returns false after showing a no-internet message; no loading modal has been shown yet
        /// at that point.
        /// </summary>
        private bool CheckInternet()
        {
            if (SdkMain.Reachability.IsBratetorReachable())
            {
                return true;
            }
            else
            {
                var messagePopup = ViewManager.ShowModal<MessagePopupView>();
                messagePopup.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
                return false;
            }
        }

        /// <summary>
        /// Waits one frame, then either completes the login or asks for the account permission. The
        /// permission's outcome is handled in OnApplicationFocus, not here.
        /// </summary>
        IEnumerator PlatformLogin()
        {
            yield return null;
            
            if (!GameServicesController.CheckGetAccountsPermission())
            {
                _permissionRequested = true;
                GameServicesController.RequestPremission("android.permission.GET_ACCOUNTS");
            }
            else
            {
                FinishPlatformLogin();
            }
        }

        /// <summary>
        /// Every regain of focus shows the loading modal for two seconds. If a permission request
        /// was pending, it is cleared and login continues only when the permission is now granted;
        /// otherwise the loading modal is hidden.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                StartCoroutine(ShowSpinner());
            }
            if (!focus || !_permissionRequested )
            {
                return;
            }
            _permissionRequested = false;
            if (GameServicesController.CheckGetAccountsPermission())
            {
                FinishPlatformLogin();
            }
            else
            {
                ViewManager.HideModal<LoadingPopupView>();
            }
        }

        IEnumerator ShowSpinner()
        {
            ViewManager.ShowModal<LoadingPopupView>();
            yield return new WaitForSeconds(2f);
            ViewManager.HideModal<LoadingPopupView>();
        }

        /// <summary>
        /// When signed in, it waits for either leaderboard outcome, success or failure, before
        /// completing. When not signed in it completes at once, which ends in the error popup.
        /// </summary>
        void FinishPlatformLogin()
        {
            if (SdkMain.Accounts.IsAuthenticated)
            {
                LeaderboardController.BestScoreReceived += PlatformLoginComplete;
                LeaderboardController.BestScoreReceiveFailed += PlatformLoginComplete;        
            }
            else
            {
                PlatformLoginComplete();
            }
        }

        /// <summary>
        /// Both subscriptions are removed first, so only the first of the two leaderboard events is
        /// handled.
        /// </summary>
        void PlatformLoginComplete()
        {
            LeaderboardController.BestScoreReceived -= PlatformLoginComplete;
            LeaderboardController.BestScoreReceiveFailed -= PlatformLoginComplete;
            ViewManager.HideModal<LoadingPopupView>();
            if (SdkMain.Accounts.IsAuthenticated)
            {
                View.Hide();
            }
            else
            {
                ShowError();
            }

        }

        void ShowError()
        {
            var messagePopup = ViewManager.ShowModal<MessagePopupView>();
            messagePopup.SetLocalizationIds("MESSAGE_TITLE_ERROR", "MESSAGE_LOGIN_ERROR");
        }

        /// <summary>
        /// Handles one login attempt and then unsubscribes. On failure it only hides the loading
        /// modal; no error popup is shown.
        /// </summary>
        void OnFacebookLoginFinished(bool success)
        {
            FacebookLoginController.LoginFinished -= OnFacebookLoginFinished;
            if (success)
            {
                LeaderboardController.BestScoreReceived += LoginComplete;
                LeaderboardController.BestScoreReceiveFailed += LoginComplete;                
            }     
            else
            {
                ViewManager.HideModal<LoadingPopupView>();
            }
        }

        /// <summary>
        /// Unlike the platform path, this path shows no error when the account is not signed in;
        /// the poster stays open.
        /// </summary>
        void LoginComplete()
        {
            LeaderboardController.BestScoreReceived -= LoginComplete;
            LeaderboardController.BestScoreReceiveFailed -= LoginComplete;
            ViewManager.HideModal<LoadingPopupView>();

            if (SdkMain.Accounts.IsAuthenticated)
            {
                View.Hide();
            }
        }
    }
}
