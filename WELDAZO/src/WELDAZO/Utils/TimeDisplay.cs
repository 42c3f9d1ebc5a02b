/*
 * Writes a TimeSpan to a label as a countdown: hours, minutes and seconds in two digits, prefixed
 * by days and dayShortcut when there are days, as in 1d 02:05:09.
 */
using System;

namespace WELDAZO.Utils
{
	public static class TimeDisplay
	{

		public static void AsTimer(this UILabel label, TimeSpan time, string dayShortcut)
		{
			if(time.Days > 0)
			{
				label.SetText(string.Format("{0}{1} {2}:{3}:{4}", time.Days, dayShortcut, time.Hours.ToString("00"), time.Minutes.ToString("00"), time.Seconds.ToString("00")));
			}
			else
			{
				label.SetText(string.Format("{0}:{1}:{2}", time.Hours.ToString("00"), time.Minutes.ToString("00"), time.Seconds.ToString("00")));
			}
		}
	}
}
