// Stands in for the maker's cloud save storage: each account's saves are files under
// Application.persistentDataPath/RalneVan/cloud/<account>, listed with their id, update time and
// content hash in index.json there. What a save writes before uploading is kept apart, in the local
// cache (RalneVan/cache/<account>), as on a device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using RalneVan.Default.Server;

namespace RalneVan.Default.CloudSave
{
    internal static class CloudSavesServer
    {
        internal class Record
        {
            public Guid Uid;
            public string Identifier;
            public DateTime Updated;
            public string Hash;
        }

        public static string StorageFolder(Guid account)
        {
            var folder = Path.Combine(LocalServer.Folder, "cloud", account.ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string CacheFolder(Guid account)
        {
            var folder = Path.Combine(LocalServer.Folder, "cache", account.ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static List<Record> List(Guid account)
        {
            var index = Path.Combine(StorageFolder(account), "index.json");
            return File.Exists(index) ? JsonConvert.DeserializeObject<List<Record>>(File.ReadAllText(index)) : new List<Record>();
        }

        private static void SaveList(Guid account, List<Record> records)
        {
            File.WriteAllText(Path.Combine(StorageFolder(account), "index.json"), JsonConvert.SerializeObject(records, Formatting.Indented));
        }

        /// <summary>
        /// Stores the content under the save's id and gives its record.
        /// </summary>
        public static Record Upload(Guid account, Guid uid, string identifier, byte[] content)
        {
            File.WriteAllBytes(Path.Combine(StorageFolder(account), uid + ".save"), content);
            var records = List(account);
            // One save per identifier: an earlier save under it is replaced.
            foreach (var old in records.Where(r => r.Uid != uid && r.Identifier == identifier))
            {
                File.Delete(Path.Combine(StorageFolder(account), old.Uid + ".save"));
            }
            records.RemoveAll(r => r.Uid == uid || r.Identifier == identifier);
            string hash;
            using (var md5 = MD5.Create()) { hash = BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "").ToLowerInvariant(); }
            var record = new Record { Uid = uid, Identifier = identifier, Updated = DateTime.UtcNow, Hash = hash };
            records.Add(record);
            SaveList(account, records);
            return record;
        }

        public static byte[] Download(Guid account, Guid uid)
        {
            var path = Path.Combine(StorageFolder(account), uid + ".save");
            if (!File.Exists(path)) { throw new Refusal("Cloud save " + uid + " not found"); }
            return File.ReadAllBytes(path);
        }

        public static void Delete(Guid account, Guid uid)
        {
            var records = List(account);
            if (records.RemoveAll(r => r.Uid == uid) == 0) { throw new Refusal("Cloud save " + uid + " not found"); }
            File.Delete(Path.Combine(StorageFolder(account), uid + ".save"));
            SaveList(account, records);
        }
    }
}
