/*
 * Declares local notification control: cancelling scheduled notifications, dismissing shown ones,
 * and setting default icons. Notifications can be posted now or after a delay in minutes, with
 * icons, sound and custom info, and custom info can be read back through a callback.
 */
using UnityEngine;
using System;


namespace WELDAZO.LocalNotifications
{
	public interface ILocalNotifications
	{
		void CancelScheduledNotifications();

		void DismissNotifications();
	
		void SetDefaultIcons(string defaultSmallIcon, string defaultLargeIcon);
	
		void SetNotification(string title, string message, string smallIconName, string largeIconName, string soundName, LocalNotificationCustomInfo customInfo);

		void SetScheduledNotification(string title, string message, double minutes, string smallIconName, string largeIconName, string soundName, LocalNotificationCustomInfo customInfo);
		
		void BeginRetreatStartNotificationCustomInfo (Action<LocalNotificationCustomInfo> callback);
	}
}
