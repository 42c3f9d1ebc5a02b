using RalneVan.Reachability;

namespace RalneVan.Android.Reachability
{
  /// <summary>
  /// Receives the outcome of a backend ping from PingListenerProxy.
  /// </summary>
  internal interface IPingListener
  {
    void OnPingSucceeded (IPingResponse response);

    void OnPingFailed (string errorMessage);
  }
}
