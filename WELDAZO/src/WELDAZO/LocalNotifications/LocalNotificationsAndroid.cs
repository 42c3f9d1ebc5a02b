using System;
using System.Collections.Generic;
using fastJSON;
using UnityEngine;

namespace WELDAZO.LocalNotifications
{
	/// <summary>
	/// Local notifications on an Android phone, through the Unity Android bridge to the Java side
	/// of the plugin (its static class PluginClass, shipped in the Android build). A notification's
	/// custom info travels as a JSON object of strings; the app started from a notification finds
	/// it in its launch intent under CustomInfoExtra.
	/// </summary>
	public class LocalNotificationsAndroid : ILocalNotifications
	{
		private const string PluginClass = "com.weldazo.localnotifications.LocalNotifications";
		private const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
		private const string CustomInfoExtra = "localNotificationCustomInfo";

		private string _defaultSmallIcon;
		private string _defaultLargeIcon;

		public void CancelScheduledNotifications()
		{
			Plugin().CallStatic("cancelScheduledNotifications", CurrentActivity());
		}

		public void DismissNotifications()
		{
			Plugin().CallStatic("dismissNotifications", CurrentActivity());
		}

		public void SetDefaultIcons(string defaultSmallIcon, string defaultLargeIcon)
		{
			_defaultSmallIcon = defaultSmallIcon;
			_defaultLargeIcon = defaultLargeIcon;
		}

		public void SetNotification(string title, string message, string smallIconName, string largeIconName, string soundName, LocalNotificationCustomInfo customInfo)
		{
			SetScheduledNotification(title, message, 0, smallIconName, largeIconName, soundName, customInfo);
		}

		/// <summary>
		/// The plugin takes the delay in milliseconds.
		/// </summary>
		public void SetScheduledNotification(string title, string message, double minutes, string smallIconName, string largeIconName, string soundName, LocalNotificationCustomInfo customInfo)
		{
			Plugin().CallStatic("setNotification", CurrentActivity(), title, message,
				(long)TimeSpan.FromMinutes(Math.Max(minutes, 0)).TotalMilliseconds,
				string.IsNullOrEmpty(smallIconName) ? _defaultSmallIcon : smallIconName,
				string.IsNullOrEmpty(largeIconName) ? _defaultLargeIcon : largeIconName,
				soundName ?? string.Empty,
				customInfo == null ? string.Empty : JSON.Instance.ToJSON(new Dictionary<string, string>(customInfo)));
		}

		/// <summary>
		/// Calls back at once with the custom info of the notification the app was started from,
		/// or with an empty one (no Key) when it was not started from one.
		/// </summary>
		public void BeginRetreatStartNotificationCustomInfo(Action<LocalNotificationCustomInfo> callback)
		{
			var intent = CurrentActivity().Call<AndroidJavaObject>("getIntent");
			var json = intent == null ? null : intent.Call<string>("getStringExtra", CustomInfoExtra);
			var values = string.IsNullOrEmpty(json) ? null : JSON.Instance.ToObject<Dictionary<string, string>>(json);
			var customInfo = new LocalNotificationCustomInfo();
			if (values == null)
			{
				callback(customInfo);
				return;
			}
			foreach (var pair in values)
			{
				customInfo[pair.Key] = pair.Value;
			}
			callback(customInfo);
		}

		private static AndroidJavaClass Plugin()
		{
			return new AndroidJavaClass(PluginClass);
		}

		private static AndroidJavaObject CurrentActivity()
		{
			return new AndroidJavaClass(UnityPlayerClass).GetStatic<AndroidJavaObject>("currentActivity");
		}
	}
}
