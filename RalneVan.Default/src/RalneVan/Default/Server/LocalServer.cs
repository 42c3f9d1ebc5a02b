// Stands in for the maker's server (BRATETOR), which is not reachable here: what the server keeps for
// this device (its accounts, reported scores, competitions, cloud saves) is kept in JSON files under
// Application.persistentDataPath/RalneVan, and requests are answered from them on the SDK's
// MessageQueue, as the server's answers arrive there on a device.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Default.Server
{
    internal static class LocalServer
    {
        /// <summary>
        /// The folder of the server's files, created when read.
        /// </summary>
        public static string Folder
        {
            get
            {
                var folder = Path.Combine(Application.persistentDataPath, "RalneVan");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// The state kept under the name, or a new one when there is none yet (or it can't be read).
        /// </summary>
        public static T Load<T>(string name) where T : class, new()
        {
            var path = Path.Combine(Folder, name + ".json");
            if (!File.Exists(path)) { return new T(); }
            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
            }
            catch (System.Exception e)
            {
                Log.E("Can't read server state " + path + ": " + e.Message);
                return new T();
            }
        }

        /// <summary>
        /// What the server runs for the game (setup.json), read into the caller's part of it.
        /// </summary>
        public static T Setup<T>()
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(EmbededResources.LoadResource(typeof(LocalServer).Assembly, "setup.json")));
        }

        public static void Save(string name, object state)
        {
            File.WriteAllText(Path.Combine(Folder, name + ".json"), JsonConvert.SerializeObject(state, Formatting.Indented));
        }

        /// <summary>
        /// Sends the request: it is answered on the next MessageQueue pass, and the task fails with
        /// the message of a Refusal the request throws.
        /// </summary>
        public static ITask<T> Answer<T>(Func<T> request)
        {
            var task = new BasicTask<T>();
            task.Action = () => MessageQueue.Instance.PostAction(() =>
            {
                T result;
                try { result = request(); }
                catch (Refusal refusal)
                {
                    task.FinishUnsuccessfully(default(T), refusal.Message);
                    return;
                }
                task.FinishSuccessfully(result);
            });
            return task.Start();
        }

        public static ITask Answer(Action request)
        {
            var task = new BasicTask();
            task.Action = () => MessageQueue.Instance.PostAction(() =>
            {
                try { request(); }
                catch (Refusal refusal)
                {
                    task.Finish(false, refusal.Message);
                    return;
                }
                task.FinishSuccessfully();
            });
            return task.Start();
        }
    }

    /// <summary>
    /// The server's refusal of a request, with its reason.
    /// </summary>
    internal class Refusal : System.Exception
    {
        public Refusal(string reason) : base(reason)
        {
        }
    }
}
