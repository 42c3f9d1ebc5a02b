using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Impl.Users;
using RalneVan.Users;
using RalneVan.Users.Impl;
using UnityEngine;

namespace RalneVan.Android.Users
{
    /// <summary>
    /// Keeps one user object per user id: a user coming again from Java updates the object handed
    /// out before, which tells its listeners through Updated.
    /// </summary>
    internal class UsersManager : UsersManagerBase
    {
        private readonly AndroidJavaObject _manager;

        private readonly Dictionary<string, UserProxy> _users = new Dictionary<string, UserProxy>();

        public UsersManager([NotNull] AndroidJavaObject manager, [NotNull] IUsersAvatarsManager avatarsManager)
            : base(avatarsManager)
        {
            Assert.Is(manager != null, "manager is null");

            _manager = manager;
        }

        /// <summary>
        /// The user's avatar url is registered once the user arrives, so GetUserAvatar can load it.
        /// </summary>
        public override ITask<IUser> RequestUser(string uid, Guid? accountId = null)
        {
            var task = new AsyncTask<IUser>
            {
                LogErrorMessage = "User '" + uid + "' request failed",
                Action = t => _manager.Call("queryUser", uid, accountId.ConvertUid(), new AsyncTaskListenerProxy<IUser>(t, UpdateUser))
            };

            task.NotifyWhenSuccess(t => RegisterUserAvatar(t.Result));
            task.Start();

            return task;
        }

        [NotNull]
        public IUser UpdateUser([NotNull] AndroidJavaObject javaUser)
        {
            var user = new User(javaUser, this);

            UserProxy proxy;
            if (_users.TryGetValue(user.Id, out proxy))
            {
                proxy.Update(user);
            }
            else
            {
                _users.Add(user.Id, proxy = new UserProxy(user));
            }

            return proxy;
        }
    }
}
