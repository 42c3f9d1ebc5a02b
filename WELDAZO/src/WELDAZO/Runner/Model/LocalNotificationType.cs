/*
 * Bit flags for kinds of local notification, combinable with bitwise OR.
 */
using System;

namespace WELDAZO.Runner.Model
{
	[Flags]
	public enum LocalNotificationType : byte
	{
		None = 0,
		Common = 1,
		Contest = 2,
		/// <summary>
		/// Powers of two keep flags distinct: Contest | DayEvent equals 6.
		/// </summary>
		DayEvent = 4
	}

}
