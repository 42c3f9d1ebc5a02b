using System;
using JetBrains.Annotations;
using RalneVan.Users;
using RalneVan.Users.Impl;
using UnityEngine;

namespace RalneVan.Android.Users
{
    /// <summary>
    /// A user as the Java SDK reported it, read once; UsersManager hands it out inside the proxy
    /// that later reports of the same user update.
    /// </summary>
    internal class User : UserBase, IUser
    {
        private readonly UsersManager _usersManager;

        public User([NotNull] AndroidJavaObject obj, [NotNull] UsersManager usersManager)
            : base(obj.Call<string>("getUserId"),
                   obj.Call<string>("getName"),
                   AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getLastSeenAt"), default(DateTime)),
                   obj.Call<string>("getAvatarUrl"),
                   AndroidHelper.ConvertDateTime(obj.Call<AndroidJavaObject>("getAvatarUpdatedAt"), default(DateTime)),
                   obj.Call<string>("getMetadata"))
        {
            _usersManager = usersManager;
        }

        /// <summary>
        /// A snapshot never changes; the proxy around it raises Updated.
        /// </summary>
        public event Action<IUser> Updated;

        public Texture2D GetAvatar(Texture2D placeholder = null)
        {
            return _usersManager.GetUserAvatar(Id, placeholder);
        }
    }
}
