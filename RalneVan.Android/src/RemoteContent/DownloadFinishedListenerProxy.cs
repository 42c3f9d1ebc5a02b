/*
 * Converts Java file-download callbacks into IDownloadFinishedListener calls. In each case, the
 * file path, progress or error is read from the second Java argument before the base proxy
 * disposes it.
 */
using System;
using RalneVan.Android;
using UnityEngine;

namespace RalneVan.Android.RemoteContent
{
  internal class DownloadFinishedListenerProxy : RalneVanJavaProxy
  {
    private readonly IDownloadFinishedListener _listener;

    public DownloadFinishedListenerProxy (IDownloadFinishedListener listener) : base ("net.ralnevan.androidsdk.rcontent.FileDownloadFinishedListener", true)
    {
      _listener = listener;
    }

    protected override Action GetCallback (string methodName, AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "onDownloadSucceeded":
          var path = javaArgs[1].Call<string> ("getAbsolutePath");
          return () => _listener.OnDownloadSucceeded (path);
        case "onDownloadProgress":
          // Progress arrives as a boxed Java number and is unboxed with floatValue.
          var progress = javaArgs[1].Call<float> ("floatValue");
          return () => _listener.OnDownloadProgress (progress);
        case "onDownloadFailed":
          var errorMessage = javaArgs[1].Call<string> ("toString");
          return () => _listener.OnDownloadFailed (errorMessage);
        default:
          return null;
      }
    }
  }
}
