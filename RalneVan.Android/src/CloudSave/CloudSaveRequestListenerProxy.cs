/*
 * Forwards Java cloud save query callbacks to an ICloudSaveRequestListener. A successful result is
 * turned into C# wrappers before the listener sees it.
 */
using System;
using UnityEngine;

namespace RalneVan.Android.CloudSave
{
	internal class CloudSaveRequestListenerProxy : RalneVanJavaProxy
	{
		private readonly ICloudSaveRequestListener _listener;

		private readonly CloudSaveManagerAndroid _cloudSaveManager;

		public CloudSaveRequestListenerProxy(ICloudSaveRequestListener listener, CloudSaveManagerAndroid cloudSaveManager)
			: base("net.ralnevan.androidsdk.storage.CloudSaveRequestListener")
		{
			_listener = listener;

			_cloudSaveManager = cloudSaveManager;
		}

		protected override Action GetCallback(string methodName, AndroidJavaObject[] javaArgs)
		{
			switch (methodName)
			{
				case "onQuerySucceeded":
					Log.D("CloudSaveRequestListener.onQuerySucceeded called. Args count: " + javaArgs.Length);

					// Argument 0 is a Java array of saves. Each element gets a fresh wrapper, not
					// the cached one, and the refresh task later merges these into the cache.
					var items = AndroidHelper.ConvertArray(javaArgs[0],
					                                       o => new CloudSaveAndroid(o, _cloudSaveManager));

					return () => _listener.OnQuerySucceeded(items);

				case "onQueryFailed":
					// On failure argument 0 is the message, read by toString.
					string message = javaArgs[0].Call<string>("toString");
					return () => _listener.OnQueryFailed(message);
				default:
					return null;
			}
		}
	}
}
