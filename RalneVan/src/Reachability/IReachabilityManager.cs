using System;

namespace RalneVan.Reachability {

    /// <summary>
    /// APIs for network availability and RalneVan reachability notifications.
    /// </summary>
    public interface IReachabilityManager {

        /// <summary>
        /// Check whether network available or not.
        /// If network wasn't reachabled it means that no connection through any interface available (Wi-Fi, Cellular).
        /// </summary>
        /// <returns>true if network available, false otherwise.</returns>
        bool IsNetworkAvailable();

        /// <summary>
        /// Performs simple network backend ping operation.
        /// </summary>
        /// <returns>true if host is reachable, false otherwise.</returns>
        bool IsBratetorReachable();

        /// <summary>
        /// Performs simple network operation to ping host on given url. Synchronuous operation to check using a pinger.
        /// </summary>
        /// <returns>true if host is reachable, false otherwise.</returns>
        bool IsHostReachable(string url);

        /// <summary>
        /// Asynchronous operation of pinging host and invoking a callback on ping result.
        /// </summary>
        void IsHostReachable(string url, Action<bool> callback);

        /// <summary>
        /// Keeps watching the host at the given url.
        /// </summary>
        void StartListeningHost(string url);

	    /// <summary>
	    /// The result carries a Time value from the backend ping.
	    /// </summary>
	    ITask<IPingResponse> BratetorPing();
    }
}
