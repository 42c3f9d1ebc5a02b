using System;
using RalneVan.Default.Server;
using RalneVan.Reachability;
using UnityEngine;

namespace RalneVan.Default.Reachability
{
    /// <summary>
    /// The maker's host is the local server, which answers while the machine reports a network, and
    /// Facebook's host answers through the Facebook SDK stand-in; no other host is reached from
    /// here, so any other named host does not answer.
    /// </summary>
    internal class ReachabilityManagerDefault : IReachabilityManager
    {
        private static readonly string[] FacebookHosts = { "facebook.com", "www.facebook.com" };

        private readonly Func<string> _serverUrl;

        public ReachabilityManagerDefault(Func<string> serverUrl)
        {
            _serverUrl = serverUrl;
        }

        public bool IsNetworkAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsBratetorReachable()
        {
            return IsNetworkAvailable();
        }

        /// <summary>
        /// Only the maker's host (the url the SDK was started with) and Facebook's answer.
        /// </summary>
        public bool IsHostReachable(string url)
        {
            return IsBratetorReachable() && !string.IsNullOrEmpty(url) && (Host(url) == Host(_serverUrl()) || Array.IndexOf(FacebookHosts, Host(url)) >= 0);
        }

        public void IsHostReachable(string url, Action<bool> callback)
        {
            MessageQueue.Instance.PostAction(() => callback(IsHostReachable(url)));
        }

        public void StartListeningHost(string url)
        {
            Log.D("Listening to host " + url);
        }

        /// <summary>
        /// The server's time is this machine's.
        /// </summary>
        public ITask<IPingResponse> BratetorPing()
        {
            return LocalServer.Answer<IPingResponse>(() =>
            {
                if (!IsBratetorReachable()) { throw new Refusal("No network"); }
                return new PingResponse(DateTime.UtcNow);
            });
        }

        private static string Host(string url)
        {
            if (string.IsNullOrEmpty(url)) { return null; }
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : url.Split('/')[0];
        }

        private class PingResponse : IPingResponse
        {
            public PingResponse(DateTime time)
            {
                Time = time;
            }

            public DateTime Time { get; private set; }
        }
    }
}
