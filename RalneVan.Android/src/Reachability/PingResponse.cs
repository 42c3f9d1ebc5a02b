/*
 * Copies a Java ping result into a C# object, reading the ok flag and converting the Java time
 * once at creation. A null Java object gives a null response.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Reachability;
using UnityEngine;

namespace RalneVan.Android.Reachability
{
  internal class PingResponse : IPingResponse
  {
    private bool Ok { set; get; }

    public DateTime Time { get; private set; }

    [CanBeNull]
    public static IPingResponse FromAndroidJavaObject (AndroidJavaObject obj)
    {
      return obj == null ? null : new PingResponse
      {
        Ok = obj.Call<bool> ("isOk"),
        Time = obj.Call<AndroidJavaObject> ("getTime").ConvertDateTime ()
      };
    }
  }
}
