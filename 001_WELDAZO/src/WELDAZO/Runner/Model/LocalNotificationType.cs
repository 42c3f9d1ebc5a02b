using System;

namespace WELDAZO.Runner.Model
{
	[Flags]
	public enum LocalNotificationType : byte
	{
		None = 0,
		Common = 0,
		Contest = 0,
		DayEvent = 0
	}

}
