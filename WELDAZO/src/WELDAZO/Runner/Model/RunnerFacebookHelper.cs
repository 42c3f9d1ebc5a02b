/*
 * Wraps Facebook initialization, login, feed sharing and app invites for the runner game, and
 * pauses the game with popups around each share. Init starts an init task that a coroutine polls
 * once per second, retrying on failure. It also starts a dispatcher coroutine that runs queued
 * actions, such as the LoggedIn event, on later frames. Login keeps at most one login task alive
 * and gives it a real-time timeout once the app resumes. Each Share* method goes through
 * PrepareSharing, which checks reachability, freezes time and shows a loading modal. Share then
 * records the post's ShareType so OnPostFinished can hide the modal, report stats and restore the
 * time scale.
 */
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using RalneVan;
using RalneVan.Facebook;
using RalneVan.Facebook.Impl;
using RalneVan.Leaderboards;
using static RalneVan.SdkMain;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class RunnerFacebookHelper : IRunnerFacebookHelper
    {
        /// <summary>
        /// Values are sent to stats by name through ToString, so renaming a member changes the
        /// reported label.
        /// </summary>
        public enum ShareType : byte
        {
            Award = 0,
            NewCharacter,
            Record,
            ContestResult,
        }

        const string _fbAppId = "YOUR_FACEBOOK_APP_ID";

        const string FacebookAppLinkKey = "FB_APP_LINK";
        const string DefaultContestImg = "DEFAULT_CONTEST_SHARE_IMAGE";
        const string DefaultShareImg = "DEFAULT_SHARE_IMAGE";

        const string Share1stPlaceKey = "EA_SHARE_FIRST_PLACE";
        const string Share2ndPlaceKey = "EA_SHARE_SECOND_PLACE";
        const string ShareOtherKey = "EA_SHARE_OTHER";
        const string ShareTitleKey = "EA_SHARE_TITLE";
        const string RecordShareImg = "NEW_RECORD_SHARE_IMAGE";

        /// <summary>
        /// Description keys like this get a number from RandomUtils.Range(1, 3) appended before
        /// lookup, so each numbered variant key must exist in localization.
        /// </summary>
        const string RecordShareTitle = "SHARE_NEW_RECORD_HEADER";
        const string RecordShareDescr = "SHARE_NEW_RECORD_DESCR";

        const string NewCharShareTitle = "SHARE_NEW_FOOTBALLER_HEADER";
        const string NewCharShareDescr = "SHARE_NEW_FOOTBALLER_DESCR";
        /// <summary>
        /// Never used alone: it is appended to a character id, so the id "Hero" gives the resource
        /// key "Hero_OWNED_SHARE_IMAGE".
        /// </summary>
        const string NewCharShareImg = "_OWNED_SHARE_IMAGE";

        const string AwardShareImg = "ACHIEV_COMPLETE_SHARE_IMAGE";
        const string AwardShareTitle = "SHARE_ACHIEV_HEADER";
        const string AwardShareDescr = "SHARE_ACHIEV_DESCR";

        const string AppInviteAppLinkKey = "FB_APPINVITE_LINK";
        const string AppInviteBannerResourceId = "FbAppInviteBanner";

        /// <summary>
        /// Counted in seconds of real time (Time.realtimeSinceStartup), so it keeps running while
        /// timeScale is 0.
        /// </summary>
        const float LoginTimeout = 7f;

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject] public StatsSender StatsSender { private get; set; }

        public event System.Action AvatarLoaded;
        public event System.Action LoggedIn;
        public event System.Action<string> LoginFailed;
        public event System.Action<bool> PostingFinished;

        /// <summary>
        /// Non-null while a login runs; Login hands this same task to repeat callers, and the
        /// task's finish callback clears it.
        /// </summary>
        private FacebookLogin _loginTask;
        private Coroutine _loginTimeoutCoroutine;

        private Texture2D _avatar;
        private string _currLogin;
        /// <summary>
        /// Filled by the init coroutine and drained by DispatchWaitingActions, so queued actions
        /// run on a later frame rather than inline.
        /// </summary>
        private readonly Queue<System.Action> _waitingActions = new Queue<System.Action>();
        private ITask _initTask;
        private ITask _appInviteTask;
        private bool _isInited;

        /// <summary>
        /// Replaced wholesale by Configure; the share methods fall back to the DefaultShareImg
        /// entry, so Configure must supply that key before any share.
        /// </summary>
        private Dictionary<string, string> _bratetorResources = new Dictionary<string, string>();
        /// <summary>
        /// Maps each running feed post to its kind so the finish callback can report stats; the
        /// entry is removed once the post finishes.
        /// </summary>
        private readonly Dictionary<ITask, ShareType> _shareTasks = new Dictionary<ITask, ShareType>();

        public Texture2D Avatar
        {
            get { return _avatar; }
            private set
            {
                // Null assignments are ignored, so the previous avatar stays and AvatarLoaded
                // fires only for a real texture.
                if (value != null)
                {
                    _avatar = value;
                    if (AvatarLoaded != null)
                    {
                        AvatarLoaded.Dispatch();
                    }
                }
            }
        }

        public bool IsInited
        {
            get { return _isInited; }
            private set
            {
                // One-way flag: once true it cannot be reset, and assigning false is always
                // ignored.
                if (_isInited || !value)
                {
                    return;
                }

                _isInited = value;
            }
        }

        public bool IsLoggedIn
        {
            get { return Facebook.Unity.FB.IsLoggedIn; }
        }

        private void SendShareStats(ShareType share, bool sharingResult)
        {
            StatsSender.FBSharingAction(share.ToString(), sharingResult);
        }

        public void Configure(params IConfigTable[] configTables)
        {
            // Only the first table is examined, so at least one must be passed; if it is not a
            // BRATETORResourcesTable, the current resources stay.
            var resourcesTable = configTables[0] as BRATETORResourcesTable;

            if (resourcesTable != null)
            {
                _bratetorResources = resourcesTable.GetResources();
            }
        }

        public IEnumerator DispatchWaitingActions()
        {
            // Loops until its coroutine is stopped; TryFacebookInit starts it only on the first
            // init attempt.
            while (true)
            {
                // Drains everything queued, including actions enqueued by a dispatched action,
                // before yielding to the next frame.
                while (_waitingActions.Count > 0)
                {
                    _waitingActions.Dequeue().Dispatch();
                }

                yield return null;
            }
        }

        public void Init()
        {
            TryFacebookInit();
        }

        public IFacebookRequestTask Login()
        {
            // Repeated calls while a login runs return the same task instead of starting another.
            if (_loginTask == null)
            {
                _loginTask = new FacebookLogin(new string[0]);
                _loginTask.NotifyWhenFinished(
                    t =>
                        {
                            // Clearing the task lets the next Login start fresh; unhooking the
                            // resume handler stops a timeout from starting after the login has
                            // ended.
                            _loginTask = null;
                            if (_loginTimeoutCoroutine != null)
                            {
                                MessageQueue.Instance.StopCoroutine(_loginTimeoutCoroutine);
                                _loginTimeoutCoroutine = null;
                            }

                            MessageQueue.Instance.EventResume -= OnApplicationResume;
                        });
                _loginTask.Start();

                // No timeout starts here; the countdown begins only when OnApplicationResume runs
                // while this login is still pending.
                MessageQueue.Instance.EventResume += OnApplicationResume;
            }

            return _loginTask;
        }

        public ITask<Dictionary<string, object>> GetAvailablePermissions()
        {
            var task = new GetPermissionsTask();
            task.Start();
            return task;
        }

        public void Logout()
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                Facebook.Unity.FB.LogOut();
            }
        }

        public void ShareAward(string awardNameKey)
        {
            if (!PrepareSharing())
            {
                return;
            }

            var awardName = Localization.Get(awardNameKey);

            // Picks a description variant by appending the random number to the key, then inserts
            // the localized award name as {0}.
            var description = string.Format(Localization.Get(AwardShareDescr + RandomUtils.Range(1, 3)),awardName);
            // Falls back to the default image when no award-specific image is configured.
            var img = _bratetorResources.ContainsKey(AwardShareImg)
                          ? _bratetorResources[AwardShareImg]
                          : _bratetorResources[DefaultShareImg];
            var link = Localization.Get(FacebookAppLinkKey);
            var title = string.Format(Localization.Get(AwardShareTitle), awardName);

            Share(ShareType.Award, link, description, title, img);
        }

        public void SendAppInvite(System.Action<bool> onComplete)
        {
            // Calls are ignored while an invite is still running, and onComplete is not invoked in
            // that case.
            if(_appInviteTask != null && !_appInviteTask.Finished)

            {
                return;
            }

            var task = new AppInviteTask(Localization.Get(AppInviteAppLinkKey), AppInviteBannerResourceId);
            task.NotifyWhenFinished(
                t =>
                {
                    _appInviteTask = null;
                    // Reports the outcome as a label plus the error message, with "Success" used
                    // when there is no message.
                    StatsSender.SendAppInvite(t.Success ? "Success" : t.Canceled ? "Canceled" : "Failed", t.ErrorMessage ?? "Success");
                    // Only real failures show a popup, and any open message popup is hidden first
                    // so just one is shown; a cancel only passes false to onComplete.
                    if(!t.Success && !t.Canceled)
                    {
                        ViewManager.HideModal<MessagePopupView>();
                        var popup = ViewManager.ShowModal<MessagePopupView>();
                        popup.SetLocalizationIds("MESSAGE_TITLE_POSTING_FAILED", "MESSAGE_POSTING_FAILED");
                    }

                    onComplete.Dispatch(t.Success);
                });

            task.Start();

            _appInviteTask = task;
        }

        private bool PrepareSharing()
        {
            // Without a connection it shows the popup and returns false before pausing, so callers
            // exit with no loading modal and time left running.
            if (!Reachability.IsBratetorReachable())
            {
                AlarmNoInternet();

                return false;
            }

            // Time stays frozen until OnPostFinished sets timeScale back to 1, so every path after
            // this must end in a finished feed post.
            Time.timeScale = 0f;
            ViewManager.ShowModal<LoadingPopupView>();

            return true;
        }

        private void AlarmNoInternet()
        {
            var popup = ViewManager.ShowModal<MessagePopupView>();
            popup.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");
        }

        public void ShareNewCharacter(string characterId)
        {
            if (!PrepareSharing())
            {
                return;
            }

            // Line breaks in the localized name become spaces, so a multi-line display name reads
            // as one line in the title and description.
            var characterName = Localization.Get(characterId).Replace('\n',' ');

            var description = string.Format(Localization.Get(NewCharShareDescr + RandomUtils.Range(1, 3)),characterName);
            // For example, the id "Hero" looks up "Hero_OWNED_SHARE_IMAGE" and falls back to the
            // default image if that key is absent.
            var imgId = characterId + NewCharShareImg;
            var img = _bratetorResources.ContainsKey(imgId) ? _bratetorResources[imgId] : _bratetorResources[DefaultShareImg];
            var link = Localization.Get(FacebookAppLinkKey);
            var title = string.Format(Localization.Get(NewCharShareTitle), characterName);

            Share(ShareType.NewCharacter, link, description, title, img);
        }

        public void ShareRecord(int points)
        {
            if (!PrepareSharing())
            {
                return;
            }

            // The point total fills {0} of the chosen description variant.
            var description = string.Format(Localization.Get(RecordShareDescr + RandomUtils.Range(1, 3)), points);
            var img = _bratetorResources.ContainsKey(RecordShareImg) ? _bratetorResources[RecordShareImg] : _bratetorResources[DefaultShareImg];
            var link = Localization.Get(FacebookAppLinkKey);
            var title= Localization.Get(RecordShareTitle);

            Share(ShareType.Record, link, description, title, img);
        }

        private void Share(ShareType share, string link, string descr, string title, string img)
        {
            var task = new FeedPostTask(link, descr, title, img);

            // Registered before Start so the entry already exists if the task finishes
            // immediately.
            _shareTasks.Add(task, share);
            task.NotifyWhenFinished(OnPostFinished);

            task.Start();
        }

        private void OnPostFinished(ITask task)
        {
            ViewManager.HideModal<LoadingPopupView>();

            // True only for posts started through Share; it guards the stats lookup below.
            var shareResult = _shareTasks.ContainsKey(task);
            var stateResult = true;

            // A user cancel is not treated as a failure: no popup appears and stateResult stays
            // true, yet PostingFinished still receives task.Success, which is false.
            if (!task.Success && !task.ErrorMessage.Contains("User cancelled"))
            {
                var popup = ViewManager.ShowModal<MessagePopupView>();
                popup.SetLocalizationIds("MESSAGE_TITLE_POSTING_FAILED", "MESSAGE_POSTING_FAILED");
                stateResult = false;
            }

            PostingFinished.Dispatch(task.Success);

            if (shareResult)
            {
                SendShareStats(_shareTasks[task], stateResult);
                _shareTasks.Remove(task);
            }

            // Restores the time scale frozen in PrepareSharing, whether the post succeeded or
            // failed.
            Time.timeScale = 1f;
        }

        public void ShareContestResult(string contestTitle, IScore score, ContestRatingRewardInfo reward)
        {
            if (!PrepareSharing())
            {
                return;
            }

            var descrTemplate = GetShareMessageTemplate(reward);
            // Prize text is empty when there is no real prize; the template receives prize as {0},
            // score as {1}, contest title as {2} and rank as {3}.
            var prize = reward.RealPrize != null ? reward.RealPrize.GetDescription(Localization.language) : string.Empty;

            var descr = string.Format(descrTemplate, prize, score.Value, contestTitle, score.Rank);
            var img = GetContestImageLink(reward);
            var title = Localization.Get(ShareTitleKey);

            Share(ShareType.ContestResult, Localization.Get(FacebookAppLinkKey), descr, title, img);
        }

        private IEnumerator FaceBookInitCoroutine()
        {
            // WaitForSeconds uses scaled time, so while timeScale is 0 the poll waits until time
            // runs again.
            var period = 1f;

            while (_initTask != null)
            {
                yield return new WaitForSeconds(period);

                if (_initTask.Finished)
                {
                    if (_initTask.Success)
                    {
                        IsInited = true;
                        if (Facebook.Unity.FB.IsLoggedIn)
                        {
                            // Enqueued rather than invoked, so LoggedIn handlers run from the
                            // dispatcher loop on a later frame.
                            _waitingActions.Enqueue(LoggedIn);
                        }
                    }
                    else if (_initTask.IsFailed())
                    {
                        // A failed task starts a fresh attempt with its own polling coroutine, and
                        // this one breaks out; a finished task that is neither successful nor
                        // IsFailed gets no retry.
                        TryFacebookInit();
                    }
                    break;
                }
            }
        }

        private static string GetContestImageLink(ContestRatingRewardInfo reward)
        {
            // Uses the prize icon link when there is a real prize, otherwise the localized default
            // contest image.
            return reward.RealPrize != null ? reward.RealPrize.IconLink : Localization.Get(DefaultContestImg);
        }

        private static string GetShareMessageTemplate(ContestRatingRewardInfo reward)
        {
            // A Compulsory prize uses the first-place text and a Drawing prize the second-place
            // text; anything else, including no prize, uses the generic text.
            if (reward.RealPrize != null && reward.RealPrizeType == RealPrizeType.Compulsory)
            {
                return Localization.Get(Share1stPlaceKey);
            }

            if (reward.RealPrize != null && reward.RealPrizeType == RealPrizeType.Drawing)
            {
                return Localization.Get(Share2ndPlaceKey);
            }

            return Localization.Get(ShareOtherKey);
        }

        private void TryFacebookInit()
        {
            // After a successful init, further Init calls do nothing.
            if (IsInited)
            {
                return;
            }

            // The first attempt starts the one dispatcher loop; retries leave it running.
            if (_initTask == null)
            {
                RunnerContext.MonoInstance.StartCoroutine(DispatchWaitingActions());
            }

            // Overwrites the previous failed task; its polling coroutine has already exited.
            _initTask = new InitTask().Start();

            RunnerContext.MonoInstance.StartCoroutine(FaceBookInitCoroutine());
        }

        private void OnApplicationResume()
        {
            if (_loginTask != null)
            {
                // Each resume restarts the full window, stopping any earlier countdown so only one
                // timeout is pending.
                if (_loginTimeoutCoroutine != null)
                {
                    MessageQueue.Instance.StopCoroutine(_loginTimeoutCoroutine);
                }

                _loginTimeoutCoroutine = MessageQueue.Instance.StartCoroutine(LoginTimeoutCoroutine());
            }
        }

        private IEnumerator LoginTimeoutCoroutine()
        {
            // Measured with realtimeSinceStartup so the countdown advances while Time.timeScale is
            // 0.
            var timeoutTime = Time.realtimeSinceStartup + LoginTimeout;

            while (Time.realtimeSinceStartup < timeoutTime)
            {
                yield return null;
            }

            _loginTimeoutCoroutine = null;
            // Only a login still running is failed with "Timeout"; one that finished during the
            // wait is left alone.
            if (_loginTask != null && !_loginTask.Finished)
            {
                _loginTask.Finish(false, "Timeout");
            }
        }
    }
}
