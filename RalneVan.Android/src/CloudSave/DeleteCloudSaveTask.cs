/*
 * A delete task that is finished by the Java listener and removes the save from the manager's
 * cache on success.
 */
using System;

namespace RalneVan.Android.CloudSave
{
    internal class DeleteCloudSaveTask : BasicTask, IAsyncTaskListener
    {
        private readonly Guid _cloudSaveUid;
        private readonly CloudSaveManagerAndroid _cloudSaveManager;

        public DeleteCloudSaveTask(Guid cloudSaveUid, CloudSaveManagerAndroid cloudSaveManager)
        {
            _cloudSaveUid = cloudSaveUid;
            _cloudSaveManager = cloudSaveManager;
        }

        public void OnTaskSucceeded()
        {
            // The cache entry is removed before the task is finished successfully. A failure
            // leaves the cache unchanged.
            _cloudSaveManager.OnCloudSaveDeleted(_cloudSaveUid);
            FinishSuccessfully();
        }

        public void OnTaskFailed(string errorMessage)
        {
            Finish(false, errorMessage);
        }
    }
}
