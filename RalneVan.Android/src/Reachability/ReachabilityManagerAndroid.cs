/*
 * Answers reachability queries through Java helpers. The SdkUtils and CurrentContextStorage class
 * handles are created on first use and then cached. Every host or server check reduces to the
 * network-availability check against the app context, and the url is ignored. Pinging the server
 * starts a PingTask on the Java manager.
 */
using RalneVan.Impl;
using RalneVan.Reachability;
using System;
using UnityEngine;

namespace RalneVan.Android.Reachability
{
  public class ReachabilityManagerAndroid : IReachabilityManager
  {
    private readonly AndroidJavaObject _manager;
    private AndroidJavaClass _sdkUtils;
    private AndroidJavaClass _contextStorage;

    public ReachabilityManagerAndroid (AndroidJavaObject manager)
    {
      _manager = manager;
    }

    private AndroidJavaClass SdkUtils
    {
      get { return _sdkUtils = _sdkUtils ?? new AndroidJavaClass ("net.ralnevan.androidsdk.common.SdkUtils"); }
    }

    private AndroidJavaClass ContextStorage
    {
      get { return _contextStorage = _contextStorage ?? new AndroidJavaClass ("net.ralnevan.androidsdk.common.CurrentContextStorage"); }
    }

    public bool IsNetworkAvailable ()
    {
      return SdkUtils.CallStatic<bool> ("isNetworkAvailable", ContextStorage.CallStatic<AndroidJavaObject> ("getAppContext"));
    }

    public bool IsBratetorReachable ()
    {
      return IsNetworkAvailable ();
    }

    public bool IsHostReachable (string url)
    {
      return IsNetworkAvailable ();
    }

    public void IsHostReachable (string url, Action<bool> callback)
    {
      // The callback runs synchronously, before this method returns.
      callback (IsNetworkAvailable ());
    }

    public void StartListeningHost (string url)
    {
    }

    public ITask<IPingResponse> BratetorPing ()
    {
      // The task is started before it is returned.
      var task = new PingTask (_manager);
      task.Start ();
      return task;
    }
  }
}
