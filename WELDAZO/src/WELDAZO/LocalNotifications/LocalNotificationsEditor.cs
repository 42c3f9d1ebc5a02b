/*
 * ILocalNotifications implementation for running in the editor: every method returns at once
 * without scheduling or showing anything, and the start notification is the fixed "EDITOR_TEST"
 * value.
 */
using System;

namespace WELDAZO.LocalNotifications
{
	public class LocalNotificationsEditor: ILocalNotifications
	{
		public string ApplicationStartNotification
		{
			get
			{
				return "EDITOR_TEST";
			}
		}

		public void CancelScheduledNotifications()
		{
				}

		public void DismissNotifications()
		{
				}

		public void SetDefaultIcons(string defaultSmallIcon, string defaultLargeIcon)
		{
				}

		public void SetNotification(string title, string message, string smallIconName, string largeIconName, string soundName, LocalNotificationCustomInfo customInfo)
		{
				}

		public void SetScheduledNotification(string title, string message, double minutes, string smallIconName, string largeIconName, string soundName, LocalNotificationCustomInfo customInfo)
		{
				}

		#region ILocalNotifications implementation
		/// <summary>
		/// The callback is never invoked, so code waiting for custom info from here gets no reply.
		/// </summary>
		public void BeginRetreatStartNotificationCustomInfo (Action<LocalNotificationCustomInfo> callback)
		{
		}
		#endregion
	}
}
