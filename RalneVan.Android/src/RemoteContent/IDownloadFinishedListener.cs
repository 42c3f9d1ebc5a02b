namespace RalneVan.Android.RemoteContent
{
  /// <summary>
  /// Receives the progress and outcome of a content file download from
  /// DownloadFinishedListenerProxy; success gives the path of the downloaded file.
  /// </summary>
  internal interface IDownloadFinishedListener
  {
    void OnDownloadSucceeded (string path);

    void OnDownloadProgress (float progress);

    void OnDownloadFailed (string errorMessage);
  }
}
