namespace RalneVan.Android.RemoteContent
{
  using RalneVan.RemoteContent;

  /// <summary>
  /// Receives the refreshed content list from ListDownloadListenerProxy.
  /// </summary>
  internal interface IContentListDownloadListener
  {
    void OnDownloadSucceeded (IContent[] contents);

    void OnDownloadFailed (string message);
  }
}
