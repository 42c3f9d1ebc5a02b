using System;
using RalneVan.Default.Server;
using RalneVan.Users;
using RalneVan.Users.Impl;
using UnityEngine;

namespace RalneVan.Default.Users
{
    /// <summary>
    /// A user as the local server knows it: an account, its id as the user id, the name of the
    /// Facebook user linked to it as its profile name, and the account's metadata. The server has no
    /// avatar for it.
    /// </summary>
    internal class User : UserBase, IUser
    {
        public User(Guid accountId)
            : base(accountId.ToString(), AccountsServer.ProfileName(accountId), DateTime.UtcNow, null, default(DateTime), AccountsServer.Current.Metadata[accountId])
        {
        }

        /// <summary>
        /// A snapshot never changes.
        /// </summary>
        public event Action<IUser> Updated;

        public Texture2D GetAvatar(Texture2D placeholder = null)
        {
            return placeholder;
        }
    }
}
