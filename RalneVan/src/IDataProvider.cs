using System;

namespace RalneVan.src
{
    /// <summary>
    /// Pull-style source: Request asks for data, and the value arrives through DataReceived rather
    /// than as a return value.
    /// </summary>
    public interface IDataProvider<T>
    {
        #region Events: Public

        /// <summary>
        /// Data received event.
        /// </summary>
        event Action<T> DataReceived;

        #endregion

        #region Methods: Public

        /// <summary>
        /// Requests data.
        /// </summary>
        void Request();

        #endregion
    }
}
