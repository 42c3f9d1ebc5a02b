/*
 * A task that, when run, calls the Java ping on the UI thread with itself as listener. It finishes
 * with the response or the error message.
 */
using System;
using RalneVan.Impl;
using RalneVan.Reachability;
using UnityEngine;

namespace RalneVan.Android.Reachability
{
  internal class PingTask : BasicTask<IPingResponse>, IPingListener
  {
    public PingTask (AndroidJavaObject manager)
    {
      Action = () => SdkAndroid.RunOnUiThread (() => manager.Call ("bratetorPing", new PingListenerProxy (this)));
    }

    public void OnPingSucceeded (IPingResponse response)
    {
      FinishSuccessfully (response);
    }

    public void OnPingFailed (string errorMessage)
    {
      Finish (false, errorMessage);
    }
  }
}
