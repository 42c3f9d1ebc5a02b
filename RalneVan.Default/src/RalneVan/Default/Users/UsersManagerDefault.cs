using System;
using RalneVan.Default.Server;
using RalneVan.Users;
using UnityEngine;

namespace RalneVan.Default.Users
{
    /// <summary>
    /// The users of the local server are its accounts. No avatar is downloaded here, so every avatar
    /// is the caller's placeholder.
    /// </summary>
    internal class UsersManagerDefault : IUsersManager
    {
        public ITask<IUser> RequestUser(string uid, Guid? accountId = null)
        {
            return LocalServer.Answer<IUser>(() => new User(AccountsServer.UserAccount(uid)));
        }

        public Texture2D GetUserAvatar(string uid, Texture2D placeholder = null)
        {
            return placeholder;
        }
    }
}
