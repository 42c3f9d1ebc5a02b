/*
 * Keeps a cache of C# wrappers keyed by Uid over the Java cloud save manager, so each save is
 * represented by one wrapper that proxies and tasks can find again. The constructor seeds the
 * cache from the full Java list. Refresh, delete and lookup calls then keep it in step: refresh
 * merges new wrappers, delete removes by Uid, and UpdateSave adds any save not yet known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.CloudSave;
using UnityEngine;

namespace RalneVan.Android.CloudSave
{
    internal class CloudSaveManagerAndroid : ICloudSaveManager
    {
        private readonly AndroidJavaObject _manager;

        private List<CloudSaveAndroid> _cloudSaves;

        public CloudSaveManagerAndroid(AndroidJavaObject obj)
        {
            _manager = obj;

            _cloudSaves = AndroidHelper.ConvertList(_manager.Call<AndroidJavaObject>("getAllSaveGameList"),
                        x => new CloudSaveAndroid(x, this))
                    .ToList();
        }

        public ITask<IEnumerable<RalneVan.CloudSave.ICloudSave>> RefreshCloudSaveList(Guid? accountId)
        {
            var task = new RefreshCloudSaveListTask(this, accountId);
            // The Java refresh runs on the UI thread. When it succeeds, the task calls
            // OnCloudSaveListRefreshed to merge the results into the cache.
            task.Action = () => SdkAndroid.RunOnUiThread(() => {_manager.Call("refreshSaveGameList",
                        AndroidHelper.ConvertUid(accountId),
                        new CloudSaveRequestListenerProxy(task, this));
            });
            task.Start();

            return task;
        }

        public IEnumerable<CloudSaveAndroid> GetCloudSaveList(Guid? accountId)
        {
            var objects = AndroidHelper.ConvertList(
                _manager.Call<AndroidJavaObject>("getSaveGameList", AndroidHelper.ConvertUid(accountId)), x => x).ToList();

            // Select is lazy. Each enumeration of the result calls UpdateSave again, which reuses
            // cached wrappers by Uid and adds unknown saves to the cache.
            var cloudSaveList = objects.Select(x => UpdateSave(x));

            return cloudSaveList;
        }

        public CloudSaveAndroid GetCloudSaveByUid(Guid uid)
        {
            return _cloudSaves.FirstOrDefault(x => x.Uid == uid);
        }

        public RalneVan.CloudSave.ICloudSave GetOrCreateNew(string identifier, Guid? accountId)
        {
            // Java validates the identifier first. A rejected identifier throws BratetorException
            // before any save is created.
            if (!_manager.Call<bool>("checkIdentifierValid", identifier))
            {
                throw new BratetorException("Save identifier '" + identifier + "' is not valid");
            }

            var iosi = _manager.Call<AndroidJavaObject>("getOrCreateNew", identifier, AndroidHelper.ConvertUid(accountId));

            return UpdateSave(iosi);
        }

        public ITask Delete(RalneVan.CloudSave.ICloudSave save)
        {
            var task = new DeleteCloudSaveTask(save.Uid, this);
            // Only cached wrappers can be deleted. An unknown Uid fails the task with "Unknown
            // save" and never calls Java.
            var saveImpl = _cloudSaves.FirstOrDefault(x => x.Uid == save.Uid);
            if (saveImpl != null)
            {
                task.Action = () => SdkAndroid.RunOnUiThread(() =>
                {
                    _manager.Call("delete", saveImpl.AndroidJavaObject,
                                  new AsyncTaskListenerProxy(task));
                });
            }
            else
            {
                task.Action = () => task.Finish(false, "Unknown save");
            }

            return task.Start();
        }

        public void OnCloudSaveDeleted(Guid uid)
        {
            _cloudSaves.RemoveAll(s => s.Uid == uid);
        }

        public void OnCloudSaveListRefreshed(IEnumerable<CloudSaveAndroid> saves)
        {
            // The refreshed wrappers replace those with the same Uid; wrappers of other accounts
            // are kept.
            var refreshed = saves.ToList();
            // Example: a cache of A and B, refreshed with B' and C, becomes A, B' and C.
            _cloudSaves = _cloudSaves.Where(x => refreshed.All(s => s.Uid != x.Uid)).Concat(refreshed).ToList();
        }

        /// <summary>
        /// A null object gives null. An existing wrapper with the same Uid is returned as is and
        /// keeps the Java object it was built with. Otherwise a new wrapper is added to the cache.
        /// </summary>
        private CloudSaveAndroid UpdateSave(AndroidJavaObject obj)
        {
            CloudSaveAndroid save = null;

            if (obj != null)
            {
                Guid uid = CloudSaveAndroid.PullUid(obj);
                save = _cloudSaves.FirstOrDefault(x => x.Uid == uid);
                if (save == null)
                {
                    _cloudSaves.Add(save = new CloudSaveAndroid(obj, this));
                }
            }

            return save;
        }
    }
}
