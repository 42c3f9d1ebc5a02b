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
            return LocalServer.Answer<IUser>(() =>
            {
                Guid id;
                if (!Guid.TryParse(uid, out id) || !AccountsServer.Exists(id)) { throw new Refusal("User " + uid + " not found"); }
                return new User(id);
            });
        }

        public Texture2D GetUserAvatar(string uid, Texture2D placeholder = null)
        {
            return placeholder;
        }
    }
}
