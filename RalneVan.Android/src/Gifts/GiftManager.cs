/*
 * Sends gift queries and actions to a Java gift manager. Gift and recipient status queries run on
 * the Android UI thread and finish a BasicTask from listener proxy callbacks. Consuming and
 * sending use an AsyncTask with a plain listener proxy. Every gift sender passes through one user
 * provider, which updates the shared user record and registers the avatar URL, keeping senders in
 * step with the users and avatar managers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using RalneVan.Gifts;
using RalneVan.Users;
using RalneVan.Impl.Users;

namespace RalneVan.Android.Gifts
{
    internal class GiftManager : IGiftManager
    {
        readonly AndroidJavaObject _manager;
        readonly Users.UserProvider _userProvider;

        public GiftManager(AndroidJavaObject manager, Users.UsersManager usersManager, IUsersAvatarsManager avatarsManager)
        {
            _manager = manager;
            // A null Java user returns null before either manager is touched, so a gift without a
            // sender creates no user entry.
            _userProvider = new Users.UserProvider(javaUser =>
                {
                    if (javaUser == null)
                    {
                        return null;
                    }
                    IUser user = usersManager.UpdateUser(javaUser);
                    // Registration uses the values from the updated user, so the avatar manager
                    // gets the latest URL and timestamp.
                    avatarsManager.RegisterUserAvatarUrl(user.Id, user.AvatarURL, user.AvatarTimestamp);
                    return user;
                });
        }

        public ITask<IEnumerable<IGift>> RequestGifts(Guid? accountId = null)
        {
            var task = new BasicTask<IEnumerable<IGift>>();
            task.Action = () =>
            {
                // The Java call is made on the UI thread, and the task completes only later, when
                // the proxy fires one of its callbacks.
                SdkAndroid.RunOnUiThread(() =>
                    {
                        _manager.Call("queryGifts", accountId.ConvertUid(), new GiftsRequestProxy(
                            _userProvider, 
                            result =>
                            {
                                task.FinishSuccessfully(result);
                            },
                            error =>
                            {
                                task.Finish(false, error);
                            }));
                    });
            };
            task.Start();

            return task;
        }

        public ITask ConsumeGift(string giftId, Guid? accountId = null)
        {
            var task = new AsyncTask
            {
                Action = t =>
                {
                    _manager.Call("consumeGift", giftId, accountId.ConvertUid(), new AsyncTaskListenerProxy(t));
                }
            }.Start();
            return task;
        }

        public ITask SendGift(string bundleId, string recipientId, string payload = null, Guid? accountId = null)
        {
            var task = new AsyncTask
            {
                Action = t =>
                {
                    _manager.Call("sendGift", bundleId, recipientId, payload, accountId.ConvertUid(), new AsyncTaskListenerProxy(t));
                }
            }.Start();
            return task;
        }

        public ITask<IEnumerable<IRecipientStatus>> RequestRecipientsStatus(string bundleId, IEnumerable<string> recipientIds, Guid? accountId = null)
        {
            var task = new BasicTask<IEnumerable<IRecipientStatus>>();
            // The ids are made into an array once, before the task runs. This enumerates a lazy
            // sequence a single time and gives the Java call a string array.
            var recipients = recipientIds as string[] ?? recipientIds.ToArray();
            task.Action = () =>
            {
                SdkAndroid.RunOnUiThread(() =>
                    {                        
                        _manager.Call("queryRecipientsStatus", bundleId, recipients, accountId.ConvertUid(), new RecipientsStatusRequestProxy(
                            result =>
                            {
                                task.FinishSuccessfully(result);
                            },
                            error =>
                            {
                                // On failure the task still carries an empty status array
                                // alongside the error, whereas a failed gift query finishes with
                                // no value.
                                task.FinishUnsuccessfully(new IRecipientStatus[0], error);
                            }));
                    });
            };
            task.Start();

            return task;
        }
    }
}
