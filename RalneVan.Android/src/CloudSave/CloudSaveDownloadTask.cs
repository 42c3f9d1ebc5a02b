/*
 * A download task that reports progress and completes with a read stream over the local cache
 * file.
 */
using System;
using System.IO;
using RalneVan.CloudSave;

namespace RalneVan.Android.CloudSave
{
    internal class CloudSaveDownloadTask : BasicTask<Stream>, IProgressTask<Stream>, ICloudSaveDownloadListener
    {
        private Action<IProgressTask<Stream>> _progressChangedEvent;
        private float Progress { set; get; }

        public void OnDownloadSucceeded(ICloudSave save)
        {
            FinishSuccessfully(save.ReadFromCache());
        }

        public void OnDownloadProgress(ICloudSave save, float progress)
        {
            Progress = progress;
            FireProgressChanged();
        }

        public void OnDownloadFailed(ICloudSave save, string errorMessage)
        {
            // Even on failure the result is whatever the cache holds, which is null when there is
            // no cache file.
            FinishUnsuccessfully(save.ReadFromCache(), errorMessage);
        }

        private void FireProgressChanged()
        {
            // The delegate is copied first, so a change to the field between the null check and
            // the call cannot cause a null call.
            var onProgressChanged = _progressChangedEvent;

            if (onProgressChanged != null)
            {
                onProgressChanged(this);
            }
        }
    }
}
