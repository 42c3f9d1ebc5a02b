/*
 * Forwards log calls and the log threshold to static methods of a Java Log class. The class handle
 * is static and is created by the first Logger constructed, so all instances share it and no
 * method works before one exists.
 */
namespace RalneVan.Android
{
  internal class Logger : ILogger
  {
    private static UnityEngine.AndroidJavaClass _log;

    public Logger ()
    {
      _log = _log ?? new UnityEngine.AndroidJavaClass ("net.ralnevan.androidsdk.common.Log");
    }

    public LogLevel GetThreshold ()
    {
      return _log.CallStatic<UnityEngine.AndroidJavaObject> ("getLogLevel").FromAndroidEnum<LogLevel> ();
    }

    public void SetThreshold (LogLevel level)
    {
      // Converts the C# level into the Java LogLevel enum before passing it on.
      _log.CallStatic ("setLogLevel", AndroidHelper.ToAndroidEnum ("net.ralnevan.androidsdk.common.LogLevel", level));
    }

    public void Verbose (string message)
    {
      _log.CallStatic ("v", message);
    }

    public void Debug (string message)
    {
      _log.CallStatic ("d", message);
    }

    public void Info (string message)
    {
      _log.CallStatic ("i", message);
    }

    public void Warning (string message)
    {
      _log.CallStatic ("w", message);
    }

    public void Error (string message)
    {
      _log.CallStatic ("e", message);
    }
  }
}
