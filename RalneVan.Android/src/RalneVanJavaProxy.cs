/*
 * Base for Java listener proxies. Invoke asks the subclass for a callback and posts it to
 * MessageQueue, so it runs later rather than inside the Java call. It logs unknown methods,
 * optionally disposes the Java arguments, and always returns null to Java.
 */
using System;
using UnityEngine;
using RalneVan.Impl;

namespace RalneVan.Android
{
  internal abstract class RalneVanJavaProxy : AndroidJavaProxy
  {
    private readonly bool _disposeArgs;

    protected RalneVanJavaProxy (string javaInterface, bool disposeArgs = true) : base (javaInterface)
    {
      _disposeArgs = disposeArgs;
    }

    protected RalneVanJavaProxy (AndroidJavaClass javaInterface, bool disposeArgs = true) : base (javaInterface)
    {
      _disposeArgs = disposeArgs;
    }

    protected abstract Action GetCallback (string methodName, AndroidJavaObject[] javaArgs);

    public sealed override AndroidJavaObject Invoke (string methodName, AndroidJavaObject[] javaArgs)
    {
      Log.V (GetType ().Name + ".Invoke(" + methodName + ")");
      var cb = GetCallback (methodName, javaArgs);

      if (cb != null)
      {
        MessageQueue.Instance.PostAction (cb);
      }
      else
      {
        Log.E (GetType ().Name + ": Unknown method called:" + methodName);
      }

      // Disposal follows GetCallback immediately, so subclasses must read everything they need
      // from javaArgs before returning, and the returned action must not touch javaArgs.
      if (_disposeArgs)
      {
        DisposeArgs (javaArgs);
      }

      return null;
    }

    protected static void DisposeArgs (AndroidJavaObject[] javaArgs)
    {
      if (javaArgs != null)
      {
        for (var i = 0; i < javaArgs.Length; i++)
        {
          if (javaArgs[i] != null)
          {
            javaArgs[i].Dispose ();
          }
        }
      }
    }
  }
}
