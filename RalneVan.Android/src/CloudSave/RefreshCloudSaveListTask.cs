/*
 * A refresh task that merges a successful query into the manager's cache. On failure it falls back
 * to the saves Java already holds for the account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.CloudSave;

namespace RalneVan.Android.CloudSave
{
    internal class RefreshCloudSaveListTask : BasicTask<IEnumerable<RalneVan.CloudSave.ICloudSave>>,
                                              ICloudSaveRequestListener
    {
        private readonly CloudSaveManagerAndroid _cloudManager;
        private readonly Guid? _accountId;

        public RefreshCloudSaveListTask(CloudSaveManagerAndroid cloudManager, Guid? accountId)
        {
            _cloudManager = cloudManager;

            _accountId = accountId;
        }

        public void OnQuerySucceeded(IEnumerable<CloudSaveAndroid> saves)
        {
            _cloudManager.OnCloudSaveListRefreshed(saves);
            // The same wrappers that were merged into the cache are the task's result.
            FinishSuccessfully(saves.Cast<RalneVan.CloudSave.ICloudSave>());
        }

        public void OnQueryFailed(string errorMessage)
        {
            // Failure still yields a result, which is the current Java list for the account mapped
            // through the cache, together with the error message.
            FinishUnsuccessfully(_cloudManager.GetCloudSaveList(_accountId).Cast<RalneVan.CloudSave.ICloudSave>(),
                                 errorMessage);
        }
    }
}
