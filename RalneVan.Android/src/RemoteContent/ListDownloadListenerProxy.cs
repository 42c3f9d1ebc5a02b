/*
 * Handles the Java list-refresh callback. On success it first merges the new Java list into the
 * content manager's cache, then snapshots that cache into an array for the listener. Failure
 * passes the first argument's text.
 */
using System;
using System.Linq;
using RalneVan.Android;
using RalneVan.RemoteContent;

namespace RalneVan.Android.RemoteContent
{
  internal class ListDownloadListenerProxy : RalneVanJavaProxy
  {
    private readonly IContentListDownloadListener _listener;
    private readonly ContentManagerAndroid _contentManager;

    public ListDownloadListenerProxy (IContentListDownloadListener listener, ContentManagerAndroid contentManager) : base ("net.ralnevan.androidsdk.rcontent.ListDownloadFinishedListener", true)
    {
      _listener = listener;
      _contentManager = contentManager;
    }

    protected override Action GetCallback (string methodName, UnityEngine.AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "onDownloadSucceeded":
          _contentManager.OnContentListUpdated ();
          // Snapshotting to an array fixes the contents now, so later refreshes do not change what
          // the listener receives.
          IContent[] contents = _contentManager.GetContentList ().ToArray ();
          return () => _listener.OnDownloadSucceeded (contents);
        case "onDownloadFailed":
          var message = javaArgs[0].Call<string> ("toString");
          return () => _listener.OnDownloadFailed (message);
        default:
          return null;
      }
    }
  }
}
