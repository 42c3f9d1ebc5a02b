using System.Collections.Generic;

namespace RalneVan.Push {

    /// <summary>
    /// Listener for push notifications from remote server.
    /// </summary>
    public interface IPushNotificationListener {

        /// <summary>
        /// Invokes when broadcast receiver receives notification.
        /// </summary>
        void OnNotificationReceived(IDictionary<string, string> message);
    }
}
