/*
 * Wraps one Java cloud save object. It reads its identity once and other state on demand, and
 * moves its content through a local cache file.
 */
using System;
using System.IO;
using UnityEngine;

namespace RalneVan.Android.CloudSave
{
    internal class CloudSaveAndroid : RalneVan.CloudSave.ICloudSave
    {
        private readonly AndroidJavaObject _obj;

        private readonly CloudSaveManagerAndroid _cloudSaveManager;

        public CloudSaveAndroid(AndroidJavaObject obj, CloudSaveManagerAndroid cloudSaveManager)
        {
            // Uid, Identifier and AccountId are read once here. Updated and RemoteHash call into
            // Java on every access.
            _obj              = obj;
            _cloudSaveManager = cloudSaveManager;
            Uid               = PullUid(_obj);
            Identifier        = _obj.Call<string>("getIdentifier");
            AccountId         = AndroidHelper.ConvertUidNotNull(_obj.Call<AndroidJavaObject>("getAccountId"));
        }

        public string Identifier
        {
            private set;
            get;
        }

        public Guid Uid
        {
            private set;
            get;
        }

        private Guid AccountId
        {
            set;
            get;
        }

        public AndroidJavaObject AndroidJavaObject
        {
            get
            {
                return _obj;
            }
        }

        public DateTime Updated
        {
            get
            {
                return AndroidHelper.ConvertDateTime(_obj.Call<AndroidJavaObject>("getModified"));
            }
        }

        public string RemoteHash
        {
            get
            {
                return _obj.Call<string>("getRemoteHash");
            }
        }

        public ITask Upload()
        {
            // The task itself is passed as the Java listener, so Java finishes it directly.
            return new AsyncTask
            {
                Action = t => _obj.Call("upload", new AsyncTaskListenerProxy(t))
            }.Start();
        }

        public IProgressTask<Stream> DownloadAndRead()
        {
            // The download call is posted to the UI thread. The listener proxy finds this save
            // again by Uid through the manager and then finishes the task.
            var task = new CloudSaveDownloadTask();
            task.Action = () => SdkAndroid.RunOnUiThread(() =>
            {
                _obj.Call("download", new CloudSaveDownloadListenerProxy(task, _cloudSaveManager));
            });
            task.Start();
            return task;
        }

        public Stream ReadFromCache()
        {
            string cachePath = _obj.Call<string>("getFilePath");

            // A missing cache file returns null instead of throwing. The caller owns and disposes
            // the stream that is returned.
            if (!File.Exists(cachePath))
            {
                Log.D("No chache for " + Identifier + " at '" + cachePath + "'");
                return null;
            }

            Log.D("Read content of " + Identifier + " to '" + cachePath + "'");

            return new FileStream(cachePath, FileMode.Open, FileAccess.Read);
        }

        public Stream OpenForWrite()
        {
            string cachePath = _obj.Call<string>("getFilePath");
            // FileMode.Create truncates an existing cache file. The directory is created first so
            // the open does not fail on a fresh path.
            Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
            var stream = new FileStream(cachePath, FileMode.Create, FileAccess.Write);

            Log.D("Write content of " + Identifier + " to '" + cachePath + "'");

            // The Java object is told the cache changed as soon as the stream is opened, before
            // any bytes are written.
            _obj.Call("setCacheModified");

            return stream;
        }

        /// <summary>
        /// Lets the manager read a save's Uid without building a wrapper. It asserts the object is
        /// not null.
        /// </summary>
        public static Guid PullUid(AndroidJavaObject obj)
        {
            Assert.Is(obj != null, "android cloud save is null");

            return AndroidHelper.ConvertUidNotNull(obj.Call<AndroidJavaObject>("getUid"));
        }
    }
}
