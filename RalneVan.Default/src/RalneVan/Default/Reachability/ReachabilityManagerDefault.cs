/*
 * Answers every reachability question from Unity's Application.internetReachability alone, so the
 * network check decides each host and Bratetor answer whatever url is given. The callback form of
 * the host check and the ping are posted to MessageQueue, so results arrive on a later queue pass,
 * as they would on a device. The ping fails with a Refusal when no network is reported, and
 * otherwise gives the current UTC time.
 */
using System;
using RalneVan.Default.Server;
using RalneVan.Reachability;
using UnityEngine;

namespace RalneVan.Default.Reachability
{
    /// <summary>
    /// As on Android, every host answers while the machine reports a network; the urls are not
    /// looked at.
    /// </summary>
    internal class ReachabilityManagerDefault : IReachabilityManager
    {
        public bool IsNetworkAvailable()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsBratetorReachable()
        {
            return IsNetworkAvailable();
        }

        public bool IsHostReachable(string url)
        {
            return IsNetworkAvailable();
        }

        public void IsHostReachable(string url, Action<bool> callback)
        {
            // The callback runs on a MessageQueue pass, not inside this call, so callers must not
            // expect a result before this method returns.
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
