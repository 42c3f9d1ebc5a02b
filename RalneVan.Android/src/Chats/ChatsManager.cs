/*
 * Wraps the Java chats manager and sets up a UserProvider. The provider turns Java user objects
 * into IUser instances through UsersManager.UpdateUser, and a null Java user gives null.
 */
using JetBrains.Annotations;
using RalneVan.Android.Users;
using RalneVan.Chats;
using RalneVan.Users;
using UnityEngine;

namespace RalneVan.Android.Chats
{
    internal class ChatsManager : IChatsManager
    {
        private readonly AndroidJavaObject _manager;

        private readonly UserProvider _userProvider;

        public ChatsManager([NotNull] AndroidJavaObject manager, [NotNull] UsersManager usersManager)
        {
            Assert.Is(manager != null, "manager is null");

            _manager = manager;

            _userProvider = new UserProvider(
                javaUser =>
                {
                    // Null is passed through without calling UpdateUser.
                    IUser user = javaUser != null ? usersManager.UpdateUser(javaUser) : null;
                    return user;
                });
        }
    }
}
