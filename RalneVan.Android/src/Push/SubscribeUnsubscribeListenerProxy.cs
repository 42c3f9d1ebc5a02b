/*
 * Turns Java subscribe/unsubscribe callbacks into IAsyncTaskListener calls and returns them for
 * the base proxy to queue. PushManager.Subscribe passes its task as the listener.
 */
using System;
using UnityEngine;

namespace RalneVan.Android.Push
{
  internal class SubscribeUnsubscribeListenerProxy : RalneVanJavaProxy
  {
    private readonly IAsyncTaskListener _listener;

    public SubscribeUnsubscribeListenerProxy (IAsyncTaskListener listener) : base ("net.ralnevan.androidsdk.push.SubscribeUnsubscribeListener", true)
    {
      _listener = listener;
    }

    protected override Action GetCallback (string methodName, AndroidJavaObject[] javaArgs)
    {
      Log.D ("Invoke: " + methodName);

      switch (methodName)
      {
        case "onOperationSucceeded":
          return () => _listener.OnTaskSucceeded ();
        case "onOperationFailed":
          // On failure the error comes from the second Java argument, not the first.
          var errorMessage = javaArgs[1].Call<string> ("toString");
          return () => _listener.OnTaskFailed (errorMessage);
        default:
          return null;
      }
    }
  }
}
