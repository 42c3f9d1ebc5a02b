/*
 * Drives push notifications through a Java manager object. Init stores the listener and starts a
 * task that calls the Java init. When that task succeeds, OnInitCompleted checks whether the app
 * was launched by a push; if so, it parses the stored message as JSON and hands it to the listener
 * as a string dictionary. Subscribe runs a separate task per call, and the other methods query the
 * Java manager directly.
 */
using System.Collections.Generic;
using RalneVan.Android;
using RalneVan.Android.Push;
using RalneVan.Impl;
using RalneVan.Push;
using UnityEngine;

namespace RalneVan.Android
{
  internal class PushManager : IPushManager
  {
    private readonly AndroidJavaObject _manager;
    private IPushNotificationListener _listener;

    public PushManager (AndroidJavaObject manager)
    {
      // A null manager is only logged here; Init is where it is asserted.
      if (manager == null)
      {
        Log.E ("PushManager: manager=null");
      }

      _manager = manager;
    }

    public ITask Init (string senderId, string smallIcon, string largeIcon, string title, string sound, IPushNotificationListener listener)
    {
      Assert.Is (_manager != null);
      _listener = listener;

      var task = new AsyncTask { Action = t => _manager.Call ("init", senderId, smallIcon, largeIcon, title, sound, new AsyncTaskListenerProxy (t)) };
      task.NotifyWhenFinished (OnInitCompleted);
      return task.Start ();
    }

    public ITask Subscribe (params string[] channels)
    {
      return new AsyncTask { Action = t => _manager.Call ("subscribe", channels, new SubscribeUnsubscribeListenerProxy (t)) }.Start ();
    }

    public string GetPushNotificationMessage ()
    {
      return _manager.Call<string> ("getPushNotificationMessage");
    }

    public bool WasStartedByPush ()
    {
      return _manager.Call<bool> ("wasStartedByPush");
    }

    public void OnInitCompleted (ITask task)
    {
      if (task.IsFailed ())
      {
        return;
      }

      if (_listener != null && WasStartedByPush ())
      {
        var json = (IDictionary<string, object>) RalneVan.fastJSON.JSON.Instance.Parse (GetPushNotificationMessage ());
        _listener.OnNotificationReceived (ConvertNotification (json));
      }
    }

    private IDictionary<string, string> ConvertNotification (IDictionary<string, object> json)
    {
      var dict = new Dictionary<string, string> ();

      // Every value is flattened with ToString, so a JSON number 3 becomes "3".
      foreach (var kv in json)
      {
        dict.Add (kv.Key, kv.Value.ToString ());
      }

      return dict;
    }
  }
}
