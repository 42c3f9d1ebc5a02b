/*
 * Keeps the SDK main account linked to the player's Facebook and Google Play Games logins and
 * makes sure the account has been set up once. Init waits for the SDK to start, links whichever
 * login is active, repeats the account-creation dialog until the account's metadata carries the
 * "created" key, and resumes any relink that was left unfinished. It then links later Facebook
 * logins as they happen. Link state and the pending relink target live in PlayerPrefs, so they
 * survive restarts. The link and relink routines wait on the shared Busy flag, so only one of them
 * runs its SDK calls at a time.
 */
namespace WELDAZO.Runner.Controllers
{
    using Generic.Monads;
    using Generic.Routines;
    using Model;
    using RalneVan;
    using RalneVan.Accounts;
    using RalneVan.Impl;
    using RalneVan.Users;
    using Signals;
    using Social;
    using Stats;
    using UnityEngine;
    using Utility;
    using Views;

    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class BratetorAccountController
    {
        /// <summary>
        /// PlayerPrefs key for the Guid of an account being relinked to; it is written before a
        /// relink starts and deleted on success, so Init can resume the relink after a failure or
        /// restart.
        /// </summary>
        private const string KRelinkTo = "bratetor_relink_to";
        /// <summary>
        /// PlayerPrefs key for the Facebook access token that was last linked successfully; whether
        /// it is present decides FacebookLinked.
        /// </summary>
        private const string KFbLinked = "fb_linked";
        /// <summary>
        /// PlayerPrefs key for the Google Play Games link, stored as 1 or 0.
        /// </summary>
        private const string KSPLinked = "sp_linked";

        /// <summary>
        /// Metadata key on the main account's user that marks setup as done; CreateAccount and both
        /// link routines set it, and IsAccountCreated reads it.
        /// </summary>
        private const string KAccountCreated = "created";

        [Inject]
        public FacebookLoginController FacebookLoginController { private get; set; }

        [Inject]
        public GameServicesController GameServicesController { private get; set; }

        [Inject]
        public BratetorAccountChangedSignal BratetorAccountChangedSignal { private get; set; }

        [Inject]
        public ShowAccountWindowSignal ShowAccountWindowSignal { private get; set; }

        [Inject]
        public AccountWindowSubmitSignal AccountWindowSubmitSignal { private get; set; }

        [Inject]
        public FacebookLinkedToBratetorSignal FacebookLinkedToBratetorSignal { private get; set; }

        [Inject]
        public SocialPlatformLinkedToBratetorSignal SocialPlatformLinkedToBratetorSignal { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public CloudSaveController CloudSaveController { private get; set; }

        /// <summary>
        /// In-memory guard that the link and relink routines wait on, set, and clear through
        /// Finally.Action.
        /// </summary>
        private bool Busy { get; set; }

        /// <summary>
        /// True when any token is stored, even one that differs from the current login's token;
        /// InitRoutine compares the two to decide whether to relink.
        /// </summary>
        public bool FacebookLinked { get { return LinkedFacebookToken != null; } }

        /// <summary>
        /// A missing key reads as 0, meaning not linked.
        /// </summary>
        public bool SocialPlatformLinked { get { return PlayerPrefs.GetInt(KSPLinked, 0) != 0; } private set { PlayerPrefs.SetInt(KSPLinked, (value) ? (1) : (0)); } }

        private string LinkedFacebookToken
        {
            // The null default makes a missing key read as not linked.
            get { return PlayerPrefs.GetString(KFbLinked, null); }
            set { PlayerPrefs.SetString(KFbLinked, value); }
        }

        /// <summary>
        /// Null when the key is absent; assigning null deletes the key instead of storing an empty
        /// value.
        /// </summary>
        private Guid? IncompleteRelinkToAccount
        {
            get
            {
                return (PlayerPrefs.HasKey(KRelinkTo)) ? ((Guid?) new Guid(PlayerPrefs.GetString(KRelinkTo))) : (null);
            }
            set
            {
                if (value.HasValue)
                {
                    PlayerPrefs.SetString(KRelinkTo, value.ToString());
                }
                else
                {
                    PlayerPrefs.DeleteKey(KRelinkTo);
                }
            }
        }

        /// <summary>
        /// Wraps InitRoutine in a Routine and advances it once per frame through RoutineExecute
        /// until it reports completion, so callers can run it as a plain coroutine.
        /// </summary>
        public IEnumerator Init()
        {
            var routine = new Routine(InitRoutine());

            while (RoutineExecute.Execute(routine))
                yield return null;
        }

        private IEnumerator InitRoutine()
        {
            ViewManager.ShowModal<LoadingPopupView>();
            // Foreground plus retry: if SDK initialization fails, the no-internet popup is shown
            // and the task is retried until it succeeds.
            yield return WaitTask(SdkMain.InitializationTask, true, true);
            ViewManager.HideModal<LoadingPopupView>();

            // Facebook takes priority, so Google Play Games is linked here only when Facebook is
            // not logged in. With a new Facebook login, the full LinkFacebook flow runs. With a
            // changed token, only the new token is linked to the main account, and metadata is
            // left alone.
            if (FacebookLoginController.IsLoggedIn)
            {
                if (!FacebookLinked)
                {
                    yield return new Routine(LinkFacebook());
                }
                else if (LinkedFacebookToken != FacebookLoginController.AccessToken)
                {
                    yield return new Routine(WaitTask(LinkFacebookToAccount(SdkMain.Accounts.MainAccount.Id)));
                }
            }
            else if (GameServicesController.IsLoggedIn && !SocialPlatformLinked)
            {
                yield return new Routine(LinkSocialPlatform());
            }

            // The stored avatar, or null if it is absent or not a string, seeds the creation
            // dialog.
            object avatar;
            SdkMain.Accounts.MainAccount.User.Metadata.TryGetValue("avatar", out avatar);

            var accountInfo = new AccountInfo(SdkMain.Accounts.MainAccount.User.GetName(false), avatar as string);

            // If the metadata save fails, WaitTask leaves CreateAccount without the flag set, so
            // the dialog is shown again.
            while (!IsAccountCreated())
            {
                yield return new Routine(CreateAccount(accountInfo));
            }

            ViewManager.DestroyView<AccountView>();
            ViewManager.DestroyView<AccountAvatarSelectorView>();

            // Resumes a relink that was recorded by RelinkToAccount but never cleared by its
            // success handler.
            if (IncompleteRelinkToAccount != null)
            {
                yield return new Routine(CompleteRelink());
            }

            // Subscribed only after setup, so Facebook logins made later are linked with
            // foreground error popups on the controller's MonoBehaviour.
            FacebookLoginController.LoginFinished += success =>
            {
                if (success)
                    RunnerContext.MonoInstance.StartCoroutine(new Routine(LinkFacebook(true)));
            };
        }

        private bool IsAccountCreated()
        {
            // The monad fallback treats missing metadata as not created.
            return SdkMain.Accounts.MainAccount.User.Metadata
                .Return(x => x.ContainsKey(KAccountCreated), false);
        }

        /// <summary>
        /// Shows the account window and waits for its submit signal. The guest choice writes name,
        /// avatar and the created flag to metadata. The Facebook choice hands over to
        /// LinkFacebook(true), which sets the flag itself.
        /// </summary>
        private IEnumerator CreateAccount(AccountInfo accountInfo)
        {
            bool facebook = false, submited = false;

            // Copies the submitted values into accountInfo and raises the flags that the
            // Wait.Until and the Finally step read.
            Action<AccountInfo, bool> onSubmit = (i, fb) =>
            {
                accountInfo.Name   = i.Name;
                accountInfo.Avatar = i.Avatar;
                facebook = fb;
                submited = true;
            };

            // Registered before the dialog so the result stat reports the final outcome. It sends
            // Facebook when chosen. Otherwise it sends Guest if the created flag now exists, or
            // Error if not.
            yield return Finally.Action(() => {
                if (!facebook)
                {
                    StatsSender.SendBratetorAccountCreationDialogResult(IsAccountCreated() ? StatsSender.AccountCreationDialogResult.Guest : StatsSender.AccountCreationDialogResult.Error, accountInfo.Avatar);
                }
                else
                {
                    StatsSender.SendBratetorAccountCreationDialogResult(StatsSender.AccountCreationDialogResult.Facebook, null);
                }
            });

            StatsSender.SendBratetorAccountCreationDialogStart();

            // The listener is attached before the window is dispatched, so an immediate submit is
            // not missed, and it is detached once the flag is seen.
            AccountWindowSubmitSignal.AddListener(onSubmit);
            ShowAccountWindowSignal.Dispatch(accountInfo);
            yield return Wait.Until(() => submited);
            AccountWindowSubmitSignal.RemoveListener(onSubmit);

            yield return null;

            if (!facebook)
            {
                ITask<IAccount> mdTask = AccountMetadataHelper.ModifyAccountMetadata(SdkMain.Accounts, SdkMain.Accounts.MainAccount, data => {
                    data["username"] = accountInfo.Name;
                    data["avatar"]   = accountInfo.Avatar;
                    data[KAccountCreated] = true;
                });

                // Foreground without retry: a failed save shows the error popup and ends this
                // routine, and InitRoutine's loop then reopens the dialog.
                ViewManager.ShowModal<LoadingPopupView>();
                yield return Finally.Action(() => {
                    ViewManager.HideModal<LoadingPopupView>();
                });

                yield return WaitTask(mdTask, true, false);
            }
            else
            {
                yield return LinkFacebook(true);
            }
        }

        /// <summary>
        /// Waits for Busy and for an access token, then links Facebook to the main account. If that
        /// identity already belongs to another account, it relinks this device there, carrying over
        /// the current Google Play Games state. Finally it clears username and avatar and sets the
        /// created flag, then reports success.
        /// </summary>
        private IEnumerator LinkFacebook(bool foreground = false, bool retryIfFail = false)
        {
            bool success = false;
            yield return Finally.Action(() => StatsSender.SendLinkFbToBratetor(success));

            ViewManager.ShowModal<LoadingPopupView>();
            yield return Finally.Action(() => ViewManager.HideModal<LoadingPopupView>());

            yield return Wait.While(() => Busy);
            Busy = true;
            yield return Finally.Action(() => Busy = false);

            yield return Wait.While(() => FacebookLoginController.AccessToken == null);
            ITask<ILinkAccountResult> fbTask = LinkFacebookToAccount(SdkMain.Accounts.MainAccount.Id);

            yield return WaitTask(fbTask, foreground, retryIfFail);

            // A different OtherAccount id means the Facebook identity is already attached to
            // another account, so the player moves to that account instead of keeping this one.
            if (fbTask.Result.OtherAccount != null && (fbTask.Result.OtherAccount.Id != SdkMain.Accounts.MainAccount.Id))
            {
                ITask relinkTask = RelinkToAccount(fbTask.Result.OtherAccount.Id, linkFb: true, linkSp: SocialPlatformLinked);
                yield return WaitTask(relinkTask, foreground, retryIfFail);
            }

            ITask<IAccount> mdTask = AccountMetadataHelper.ModifyAccountMetadata(SdkMain.Accounts, SdkMain.Accounts.MainAccount, m => {
                m.Remove("username");
                m.Remove("avatar");
                m[KAccountCreated] = true;
            });

            yield return WaitTask(mdTask, foreground, retryIfFail);
            success = true;

            FacebookLinkedToBratetorSignal.Dispatch();
        }

        /// <summary>
        /// Same flow as LinkFacebook for Google Play Games, except it needs no token wait and the
        /// relink carries over FacebookLinked.
        /// </summary>
        private IEnumerator LinkSocialPlatform(bool foreground = false, bool retryIfFail = false)
        {
            bool success = false;
            yield return Finally.Action(() => StatsSender.SendLinkSpToBratetor(success));

            ViewManager.ShowModal<LoadingPopupView>();
            yield return Finally.Action(() => ViewManager.HideModal<LoadingPopupView>());

            yield return Wait.While(() => Busy);
            Busy = true;
            yield return Finally.Action(() => Busy = false);

            ITask<ILinkAccountResult> spTask = LinkSocialPlatformToAccount(SdkMain.Accounts.MainAccount.Id);

            yield return WaitTask(spTask, foreground, retryIfFail);

            if (spTask.Result.OtherAccount != null && (spTask.Result.OtherAccount.Id != SdkMain.Accounts.MainAccount.Id))
            {
                ITask relinkTask = RelinkToAccount(spTask.Result.OtherAccount.Id, linkFb: FacebookLinked, linkSp: true);
                yield return WaitTask(relinkTask, foreground, retryIfFail);
            }


            ITask<IAccount> mdTask = AccountMetadataHelper.ModifyAccountMetadata(SdkMain.Accounts, SdkMain.Accounts.MainAccount, m => {
                m.Remove("username");
                m.Remove("avatar");
                m[KAccountCreated] = true;
            });
			
			yield return WaitTask(mdTask, foreground, retryIfFail);
			// Logs the user's name after the metadata save.
			Log.V("USER NAME: " + SdkMain.Accounts.MainAccount.User.Name);
            success = true;

            SocialPlatformLinkedToBratetorSignal.Dispatch();
		}

        /// <summary>
        /// Waits for authentication and Busy, then checks the persisted target again, because
        /// another flow may have completed the relink in the meantime. Errors are not shown and not
        /// retried.
        /// </summary>
        private IEnumerator CompleteRelink()
        {
            ViewManager.ShowModal<LoadingPopupView>();
            yield return Finally.Action(() => ViewManager.HideModal<LoadingPopupView>());

            while (!SdkMain.Accounts.IsAuthenticated) yield return null;

            yield return Wait.While(() => Busy);
            Busy = true;
            yield return Finally.Action(() => Busy = false);

            if (IncompleteRelinkToAccount == null) yield break;

            ITask task = RelinkToAccount(IncompleteRelinkToAccount.Value, FacebookLinked, SocialPlatformLinked);
            yield return WaitTask(task);
        }

        private ITask<ILinkAccountResult> LinkFacebookToAccount(Guid accountId)
        {
            // The token is captured before the call, so the value stored on success is the one
            // actually linked, even if the login changes while the call runs.
            string token = FacebookLoginController.AccessToken;

            return SdkMain.Accounts.LinkFacebookToAccount(accountId, token).NotifyWhenSuccess(t =>
            {
                LinkedFacebookToken = token;
            });
        }

        private ITask<ILinkAccountResult> LinkSocialPlatformToAccount(Guid accountId)
        {
            // The Google Play Games access and ID tokens both go to the link call; the flag is set
            // only on success.
            string accToken = GameServicesController.GPGAccessToken;
            string idToken = GameServicesController.GPGIdToken;

            return SdkMain.Accounts.LinkGooglePlayGamesToAccount(accountId, accToken, idToken).NotifyWhenSuccess(t =>
            {
                SocialPlatformLinked = true;
            });
        }

        private ITask<ILinkAccountResult> LinkDeviceToAccount(Guid accountId)
        {
            return SdkMain.Accounts.LinkDeviceToAccount(accountId);
        }

        /// <summary>
        /// Records the target first, then disables cloud save for the whole task. It links the
        /// device, then Google Play Games if requested and logged in, then Facebook if requested
        /// and logged in. For example, with linkFb true, linkSp false and Facebook logged in, it
        /// links the device and then Facebook. Any failure finishes the task with that step's error
        /// message. Success clears the target; if the main account id changed, it also
        /// force-reloads cloud save and dispatches the account-changed signal before finishing.
        /// </summary>
        private ITask RelinkToAccount(Guid accountId, bool linkFb, bool linkSp)
        {
            // Captured before linking, so success can tell whether linking switched the main
            // account.
            var currentAccountId = SdkMain.Accounts.MainAccount.Id;

            IncompleteRelinkToAccount = accountId;

            var task = new BasicTask();

            Action<ITask> success = t =>
            {
                IncompleteRelinkToAccount = null;

                if (currentAccountId != SdkMain.Accounts.MainAccount.Id)
                {
                    CloudSaveController.ForceReload().NotifyWhenFinished(st => { BratetorAccountChangedSignal.Dispatch(); task.FinishSuccessfully(); });
                }
                else
                {
                    task.FinishSuccessfully();
                }
            };

            Action<ITask> fail = t =>
            {
                task.Finish(false, t.ErrorMessage);
            };

            CloudSaveController.DisableSave(true);

            task.Action = () =>
            {
                LinkDeviceToAccount(accountId).NotifyWhenSuccess(t1 =>
                {
                    if (linkSp && GameServicesController.IsLoggedIn)
                    {
                        LinkSocialPlatformToAccount(accountId).NotifyWhenSuccess(t2 =>
                        {
                            if (linkFb && FacebookLoginController.IsLoggedIn)
                            {
                                LinkFacebookToAccount(accountId).NotifyWhenSuccess(success).NotifyWhenFail(fail);
                            }
                            else
                            {
                                success(t2);
                            }
                        }).NotifyWhenFail(fail);
                    }
                    else
                    {
                        if (linkFb && FacebookLoginController.IsLoggedIn)
                        {
                            LinkFacebookToAccount(accountId).NotifyWhenSuccess(success).NotifyWhenFail(fail);
                        }
                        else
                        {
                            success(t1);
                        }
                    }
                }).NotifyWhenFail(fail);
            };

            // Cloud save is re-enabled whether the task succeeds or fails.
            task.NotifyWhenFinished(t => { CloudSaveController.DisableSave(false); });

            return task.Start();
        }

        /// <summary>
        /// Waits for the no-internet popup to appear and then close, so a retry in WaitTask happens
        /// only after the player dismisses it.
        /// </summary>
        private IEnumerator ShowErrorMessage()
        {
            MessagePopupView view = ViewManager.ShowPopup<MessagePopupView>();
            view.SetLocalizationIds("MESSAGE_TITLE_NO_INTERNET", "MESSAGE_NO_INTERNET");

            while (!view.IsShowing)
                yield return null;

            while (view.IsShowing)
                yield return null;
        }

        /// <summary>
        /// Waits for the task to finish. Success ends the loop. On failure, a foreground wait first
        /// shows the error popup. A retrying wait restarts the same task and loops back. Otherwise
        /// it yields Exit.With(null) instead of continuing the calling routine.
        /// </summary>
        private IEnumerator WaitTask(ITask task, bool foreground = false, bool retryIfFail = false)
        {
            while (true)
            {
                yield return Wait.While(() => !task.Finished);
                if (task.Success)
                    break;
                if (foreground)
                    yield return ShowErrorMessage();

                if (retryIfFail)
                {
                    task.Retry(0f);
                }
                else
                {
                    yield return Exit.With(null);
                }

            }
        }
    }
}
