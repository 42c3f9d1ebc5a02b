/*
 * Converts Java ping callbacks into IPingListener calls. Success wraps the first argument in a
 * PingResponse and failure uses its text; both are read before the base proxy disposes the
 * arguments.
 */
using System;
using UnityEngine;

namespace RalneVan.Android.Reachability
{
  internal class PingListenerProxy : RalneVanJavaProxy
  {
    private readonly IPingListener _listener;

    public PingListenerProxy (IPingListener listener) : base ("net.ralnevan.androidsdk.reachability.PingListener", true)
    {
      _listener = listener;
    }

    protected override Action GetCallback (string methodName, AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "onPingSucceeded":
          // This yields null if Java passed no response object.
          var resp = PingResponse.FromAndroidJavaObject (javaArgs[0]);
          return () => _listener.OnPingSucceeded (resp);
        case "onPingFailed":
          var errorMessage = javaArgs[0].Call<string> ("toString");
          return () => _listener.OnPingFailed (errorMessage);
        default:
          return null;
      }
    }
  }
}
