using System;
using System.IO;
using RalneVan.CloudSave;
using RalneVan.Default.Server;

namespace RalneVan.Default.CloudSave
{
    /// <summary>
    /// A cloud save of one account: written to its local cache file, then uploaded to the local
    /// server (CloudSavesServer); a download refreshes the cache from the server.
    /// </summary>
    internal class CloudSaveDefault : ICloudSave
    {
        private readonly Guid _account;

        public CloudSaveDefault(Guid account, Guid uid, string identifier, DateTime updated, string remoteHash)
        {
            _account = account;
            Uid = uid;
            Identifier = identifier;
            Updated = updated;
            RemoteHash = remoteHash;
        }

        public Guid Uid { get; private set; }
        public string Identifier { get; private set; }
        public DateTime Updated { get; private set; }
        public string RemoteHash { get; private set; }

        private string CachePath
        {
            get { return Path.Combine(CloudSavesServer.CacheFolder(_account), Uid + ".save"); }
        }

        /// <summary>
        /// Sends what the cache holds (nothing written yet is refused).
        /// </summary>
        public ITask Upload()
        {
            return LocalServer.Answer(() =>
            {
                if (!File.Exists(CachePath)) { throw new Refusal("Nothing written to cloud save " + Identifier); }
                var record = CloudSavesServer.Upload(_account, Uid, Identifier, File.ReadAllBytes(CachePath));
                Updated = record.Updated;
                RemoteHash = record.Hash;
            });
        }

        public IProgressTask<Stream> DownloadAndRead()
        {
            var task = new DownloadTask();
            task.Action = () => MessageQueue.Instance.PostAction(() =>
            {
                byte[] content;
                try { content = CloudSavesServer.Download(_account, Uid); }
                catch (Refusal refusal)
                {
                    task.FinishUnsuccessfully(null, refusal.Message);
                    return;
                }
                File.WriteAllBytes(CachePath, content);
                task.FinishSuccessfully(new MemoryStream(content));
            });
            task.Start();
            return task;
        }

        public Stream ReadFromCache()
        {
            return File.Exists(CachePath) ? File.OpenRead(CachePath) : null;
        }

        /// <summary>
        /// The cache stays readable while written: the game posts the upload once it has flushed,
        /// before it closes the stream.
        /// </summary>
        public Stream OpenForWrite()
        {
            return new FileStream(CachePath, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        private class DownloadTask : BasicTask<Stream>, IProgressTask<Stream>
        {
        }
    }
}
