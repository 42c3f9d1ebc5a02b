/*
 * Forwards Java cloud save download callbacks to an ICloudSaveDownloadListener, passing the cached
 * C# wrapper of the save instead of the Java object.
 */
using System;
using RalneVan.CloudSave;
using UnityEngine;

namespace RalneVan.Android.CloudSave
{
    internal class CloudSaveDownloadListenerProxy : RalneVanJavaProxy
    {
        private readonly ICloudSaveDownloadListener _listener;

        private readonly CloudSaveManagerAndroid _cloudSaveManager;

        public CloudSaveDownloadListenerProxy(ICloudSaveDownloadListener    listener,
                                              CloudSaveManagerAndroid cloudSaveManager)
            : base("net.ralnevan.androidsdk.storage.CloudSaveDownloadListener")
        {
            _listener         = listener;
            _cloudSaveManager = cloudSaveManager;
        }

        protected override Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
        {
            // Argument 0 of every callback is the Java save. Its Uid selects the wrapper that the
            // manager already holds.
            var uidNative = javaArgs[0].Call<AndroidJavaObject>("getUid");

            var uid = AndroidHelper.ConvertUid(uidNative);

            CloudSaveAndroid cloudSave = _cloudSaveManager.GetCloudSaveByUid(uid.Value);

            // An unknown Uid logs an error and returns null for every method name, so no listener
            // method runs.
            if (cloudSave == null)
            {
                Log.E("CloudSave \"" + uid + "\" not found in mono cache!");
                return null;
            }

            switch (methodName)
            {
                case "onDownloadSucceeded":
                    return () => _listener.OnDownloadSucceeded(cloudSave);
                case "onDownloadProgress":
                    // Argument 1 is a boxed Float for progress and a message object for failure.
                    // Each is read here, before the action is returned.
                    float progress = javaArgs[1].Call<float>("floatValue");
                    return () => _listener.OnDownloadProgress(cloudSave, progress);
                case "onDownloadFailed":
                    string message = javaArgs[1].Call<string>("toString");
                    return () => _listener.OnDownloadFailed(cloudSave, message);
                default:
                    return null;
            }
        }
    }
}
