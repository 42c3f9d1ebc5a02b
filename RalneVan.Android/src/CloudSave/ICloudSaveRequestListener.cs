using System.Collections.Generic;

namespace RalneVan.Android.CloudSave
{
    /// <summary>
    /// Receives the refreshed cloud save list from CloudSaveRequestListenerProxy.
    /// </summary>
    internal interface ICloudSaveRequestListener
    {
        void OnQuerySucceeded(IEnumerable<CloudSaveAndroid> saves);

        void OnQueryFailed(string errorMessage);
    }
}
