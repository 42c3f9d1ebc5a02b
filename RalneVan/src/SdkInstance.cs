using System;
using UnityEngine;

namespace RalneVan
{
    /// <summary>
    /// The SDK the game runs on: the ISdk and ISdkUtils of the platform assembly, found through
    /// Impl.Platform as Log finds its logger (RalneVan.Android on a phone, RalneVan.Default in the
    /// editor and elsewhere). Each is created on first use and then shared.
    /// </summary>
    public static class SdkInstance
    {
        private static ISdk _sdk;
        private static ISdkUtils _utils;

        public static ISdk Sdk
        {
            get { return _sdk ?? (_sdk = Create<ISdk>()); }
        }

        public static ISdkUtils Utils
        {
            get { return _utils ?? (_utils = Create<ISdkUtils>()); }
        }

        /// <summary>
        /// Null, with an error in the log, when the platform assembly is not loaded or has no such
        /// type.
        /// </summary>
        private static T Create<T>() where T : class
        {
            Type type = Impl.Platform.ResolveClassForPlatform<T>(Application.platform);
            if (type == null)
            {
                Debug.LogError("Can't resolve " + typeof(T).Name + " for platform " + Application.platform);
                return null;
            }
            return Activator.CreateInstance(type) as T;
        }
    }
}
