/*
 * Formats a remaining duration as its two largest units with localized short suffixes. It also
 * returns an update period value that depends on which unit pair was chosen.
 */
using System;
using UnityEngine.UI;

namespace WELDAZO.Runner.UI.Extensions
{
    public static class ViewUiExtensions
    {
        /// <summary>
        /// Example: 1 day 5 hours gives "1" + days + " 05" + hours with a period of 60. 2 h 3 m
        /// gives "2" + hours + " 03" + minutes with 1. 4 m 7 s gives "4" + minutes + " 07" +
        /// seconds with 0.
        /// </summary>
        public static string AsTwoComponentString(this TimeSpan time, out float updatePeriod, string firstFormat = "0", string secondFormat = "00")
        {
            string days = Localization.Get("DAYEVENT_DAYS_SHORT");
            string hours = Localization.Get("DAYEVENT_HOURS_SHORT");
            string minutes = Localization.Get("DAYEVENT_MINUTES_SHORT");
            string seconds = Localization.Get("DAYEVENT_SECONDS_SHORT");

            string text;
            // Zero or negative spans print as zero minutes and zero seconds with period 100, so a
            // negative time never appears.
            if (time <= TimeSpan.Zero)
            {
                text = $"{0.ToString(firstFormat)}{minutes} {0.ToString(secondFormat)}{seconds}";
                updatePeriod = 100f;
            }
            else if (time.Days > 0)
            {
                text = $"{time.Days.ToString(firstFormat)}{days} {time.Hours.ToString(secondFormat)}{hours}";
                updatePeriod = 60f;
            }
            else if (time.Hours > 0)
            {
                text = $"{time.Hours.ToString(firstFormat)}{hours} {time.Minutes.ToString(secondFormat)}{minutes}";
                updatePeriod = 1f;
            }
            else
            {
                text = $"{time.Minutes.ToString(firstFormat)}{minutes} {time.Seconds.ToString(secondFormat)}{seconds}";
                updatePeriod = 0f;
            }
            return text;
        }
    }
}
