using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using RalneVan.Accounts;
using RalneVan.Android.Users;
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Android.Accounts
{
    /// <summary>
    /// Wraps the Java account manager. Accounts are read from Java on each request, so they always
    /// show what Java holds; their users are shared through UsersManager.
    /// </summary>
    internal class AccountManagerAndroid : IAccountManager
    {
        private readonly AndroidJavaObject _manager;

        private readonly UsersManager _usersManager;

        public AccountManagerAndroid([NotNull] AndroidJavaObject manager, [NotNull] UsersManager usersManager)
        {
            Assert.Is(manager != null, "manager is null");

            _manager = manager;
            _usersManager = usersManager;
        }

        public IAccount MainAccount
        {
            get { return GetAccount(null); }
        }

        public bool IsAuthenticated
        {
            get { return _manager.Call<bool>("isAuthenticated"); }
        }

        /// <summary>
        /// A null id gives the main account, as in every other Java query.
        /// </summary>
        [NotNull]
        public IAccount GetAccount(Guid? accountId)
        {
            return new AccountAndroid(_manager.Call<AndroidJavaObject>("getAccount", accountId.ConvertUid()), _usersManager);
        }

        public ITask<ILinkAccountResult> LinkDeviceToAccount(Guid accountId)
        {
            return Link("linkDeviceToAccount", AndroidHelper.ConvertUid(accountId));
        }

        public ITask<ILinkAccountResult> LinkFacebookToAccount(Guid accountId, string userAccessToken)
        {
            return Link("linkFacebookToAccount", AndroidHelper.ConvertUid(accountId), userAccessToken);
        }

        public ITask<ILinkAccountResult> LinkGooglePlayGamesToAccount(Guid accountId, string accessToken, string idToken)
        {
            return Link("linkGooglePlayGamesToAccount", AndroidHelper.ConvertUid(accountId), accessToken, idToken);
        }

        /// <summary>
        /// The metadata goes to Java as the JSON text of the whole set, a null one as null.
        /// </summary>
        public ITask<IAccount> UpdateAccountMetadata(Guid accountId, IEnumerable<KeyValuePair<string, object>> metadata)
        {
            var json = metadata != null ? new JsonBuilder(metadata).ToString() : null;

            var task = new AsyncTask<IAccount>
            {
                LogErrorMessage = "Account metadata update failed",
                Action = t => _manager.Call("updateAccountMetadata", AndroidHelper.ConvertUid(accountId), json,
                                            new AsyncTaskListenerProxy<IAccount>(t, obj => new AccountAndroid(obj, _usersManager)))
            };

            task.Start();

            return task;
        }

        public void InvalidateDeviceCredentials()
        {
            _manager.Call("invalidateDeviceCredentials");
        }

        /// <summary>
        /// Calls the Java link method with the given arguments and a listener for the result.
        /// </summary>
        private ITask<ILinkAccountResult> Link(string method, params object[] args)
        {
            var task = new AsyncTask<ILinkAccountResult>
            {
                LogErrorMessage = "Account link (" + method + ") failed",
                Action = t => _manager.Call(method, args.Concat(new object[]
                {
                    new AsyncTaskListenerProxy<ILinkAccountResult>(t, obj => new LinkAccountResult(obj, _usersManager))
                }).ToArray())
            };

            task.Start();

            return task;
        }
    }
}
