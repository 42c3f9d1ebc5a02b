using System;
using JetBrains.Annotations;
using RalneVan.src;
using UnityEngine;

namespace RalneVan
{
    /// <summary>
    /// Data provider.
    /// </summary>
    public class DataProvider<T> : IDataProvider<T>
    {
        #region Constructors: Public

        /// <summary>
        /// Initializes a new instance of the <see cref="DataProvider{T}"/> class.
        /// Data provider constructor.
        /// </summary>
        /// <param name="provider">Data provider.</param>
        public DataProvider([NotNull] Action<Action<T>> provider)
        {
            // Assert is the only guard here; if it does not throw, a null provider is still stored
            // and Request then does nothing.
            Assert.Is(provider != null, "provider is null");

            _provider = provider;
        }

        #endregion

        #region Events: Public

        /// <summary>
        /// Data received event.
        /// </summary>
        public event Action<T> DataReceived;

        #endregion

        #region Methods: Public

        /// <summary>
        /// Requests data.
        /// </summary>
        public void Request()
        {
            // Each call hands OnReceiveData to the provider, so one Request may raise DataReceived
            // zero, one or several times, as the provider decides.
            if (_provider != null)
                _provider(OnReceiveData);
        }

        #endregion

        #region Methods: Private

        private void OnReceiveData(T data)
        {
            // With no subscribers, received data is dropped.
            if (DataReceived != null)
                DataReceived(data);
        }

        #endregion

        #region Fields: Private

        private readonly Action<Action<T>> _provider;

        #endregion
    }
}
