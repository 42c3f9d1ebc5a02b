using RalneVan.CloudSave;

namespace RalneVan.Android.CloudSave
{
    /// <summary>
    /// Receives the progress and outcome of one cloud save download from
    /// CloudSaveDownloadListenerProxy.
    /// </summary>
    internal interface ICloudSaveDownloadListener
    {
        void OnDownloadSucceeded(ICloudSave save);

        void OnDownloadProgress(ICloudSave save, float progress);

        void OnDownloadFailed(ICloudSave save, string errorMessage);
    }
}
