using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Accounts;
using RalneVan.CloudSave;
using RalneVan.Default.Server;

namespace RalneVan.Default.CloudSave
{
    /// <summary>
    /// The cloud saves of the main account (or the account given) on the local server
    /// (CloudSavesServer).
    /// </summary>
    internal class CloudSaveManagerDefault : ICloudSaveManager
    {
        private readonly IAccountManager _accounts;

        public CloudSaveManagerDefault(IAccountManager accounts)
        {
            _accounts = accounts;
        }

        public ITask<IEnumerable<ICloudSave>> RefreshCloudSaveList(Guid? accountId = null)
        {
            var account = accountId ?? _accounts.MainAccount.Id;
            return LocalServer.Answer(() => CloudSavesServer.List(account)
                .Select(r => (ICloudSave)new CloudSaveDefault(account, r.Uid, r.Identifier, r.Updated, r.Hash))
                .ToList().AsEnumerable());
        }

        /// <summary>
        /// The save kept under the identifier, or a new one that exists on the server once uploaded.
        /// </summary>
        public ICloudSave GetOrCreateNew(string identifier, Guid? accountId = null)
        {
            var account = accountId ?? _accounts.MainAccount.Id;
            var record = CloudSavesServer.List(account).FirstOrDefault(r => r.Identifier == identifier);
            return record != null
                ? new CloudSaveDefault(account, record.Uid, record.Identifier, record.Updated, record.Hash)
                : new CloudSaveDefault(account, Guid.NewGuid(), identifier, default(DateTime), null);
        }

        public ITask Delete(ICloudSave save)
        {
            var account = _accounts.MainAccount.Id;
            return LocalServer.Answer(() => CloudSavesServer.Delete(account, save.Uid));
        }
    }
}
