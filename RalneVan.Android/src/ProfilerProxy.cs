/*
 * Lets Java code mark Unity profiler regions: beginSample opens a sample labelled "android" and
 * endSample closes the latest one, so Java calls must pair up. Any other method throws.
 */
using System;
using UnityEngine;

namespace RalneVan.Android
{
  internal sealed class ProfilerProxy : AndroidJavaProxy
  {
    public ProfilerProxy () : base ("net.ralnevan.androidsdk.common.Profiler")
    {
    }

    public override AndroidJavaObject Invoke (string methodName, AndroidJavaObject[] javaArgs)
    {
      switch (methodName)
      {
        case "beginSample":
          Profiler.BeginSample ("android");
          break;
        case "endSample":
          Profiler.EndSample ();
          break;
        default:
          throw new Exception ("Unknown profiler method '" + methodName + "'");
      }

      return null;
    }
  }
}
