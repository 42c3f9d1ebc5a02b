using System;

namespace RalneVan.IAP {

    /// <summary>
    /// Describes flow during purchasing and consuming the item
    /// </summary>
    [Serializable]
    public enum InAppFlowScheme {

        /// <summary>
        /// Described client-server-client flow with local consumption.
        /// </summary>
        LocalConsumption,

        /// <summary>
        /// Described client-server flow with remote (on server) consumption.
        /// </summary>
        RemoteConsumption,

        // The name the Android part uses for the first scheme.
        SCHEME_1 = LocalConsumption
    }
}
