using System;
using JetBrains.Annotations;
using RalneVan.Impl.Users;
using UnityEngine;

namespace RalneVan.Android.Login
{
    /// <summary>
    /// Downloads avatars through the Java login manager, which keeps them in its file cache;
    /// AvatarListenerProxy then loads the cached file as a texture.
    /// </summary>
    internal class UsersAvatarsManagerBackend : IUsersAvatarsManagerBackend
    {
        private readonly AndroidJavaObject _manager;

        public UsersAvatarsManagerBackend([NotNull] AndroidJavaObject manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Only web urls can be fetched here; any other source gives no task.
        /// </summary>
        public IDownloadAvatarTask DownloadingTask(UserAvatarSourceType sourceType, string uuid, string url, DateTime timestamp)
        {
            if (sourceType != UserAvatarSourceType.Web)
            {
                return null;
            }

            var task = new DownloadAvatarTask();
            task.Action = () => SdkAndroid.RunOnUiThread(() => _manager.Call("downloadAvatar", uuid, url, new AvatarListenerProxy(task)));
            return task;
        }

        public void Dispose()
        {
        }
    }
}
