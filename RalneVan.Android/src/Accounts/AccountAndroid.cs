using JetBrains.Annotations;
using RalneVan.Accounts;
using RalneVan.Accounts.Impl;
using RalneVan.Android.Users;
using UnityEngine;

namespace RalneVan.Android.Accounts
{
    /// <summary>
    /// An account as the Java SDK reported it: its id, and its user shared through UsersManager.
    /// </summary>
    internal class AccountAndroid : AccountBase, IAccount
    {
        public AccountAndroid([NotNull] AndroidJavaObject obj, [NotNull] UsersManager usersManager)
            : base(usersManager.UpdateUser(obj.Call<AndroidJavaObject>("getUser")))
        {
            UpdateId(AndroidHelper.ConvertUidNotNull(obj.Call<AndroidJavaObject>("getUid")));
        }
    }

    /// <summary>
    /// The outcome of a link: the account that already held the linked identity, if any.
    /// </summary>
    internal class LinkAccountResult : ILinkAccountResult
    {
        public LinkAccountResult([NotNull] AndroidJavaObject obj, [NotNull] UsersManager usersManager)
        {
            var other = obj.Call<AndroidJavaObject>("getOtherAccount");
            OtherAccount = other != null ? new AccountAndroid(other, usersManager) : null;
        }

        public IAccount OtherAccount { get; private set; }
    }
}
