using System;
using WELDAZO.LocalNotifications;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Local notifications planned while the game is away.
	/// </summary>
	public interface ILocalNotificationController
	{
		void BeginRetreateStartNotificationCustomInfo(Action<LocalNotificationCustomInfo> callback);

		void ResetNotifications();
	}
}
