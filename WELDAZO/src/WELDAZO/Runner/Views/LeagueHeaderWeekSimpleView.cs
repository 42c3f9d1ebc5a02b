/*
 * Shows a league week header as a single localized line holding the week number and remaining
 * time. SetData only stores the week and ending date and turns on _showTime, which makes the base
 * class's Update start its one-second loop. That loop calls this ShowTime override instead of the
 * base one.
 */
using System;
using System.Text;
using WELDAZO.Runner.Model.Contests;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class LeagueHeaderWeekSimpleView : LeagueHeaderWeekView
    {
        private const string _space = " ";

        private int _week;

        /// <summary>
        /// Unlike the base class, this never switches state objects and always enables the timer,
        /// including for weeks that still need a prize claim.
        /// </summary>
        public override void SetData(ContestWeekInfo weekInfo)
        {
            _week        = weekInfo.Number;
            _endingDate  = weekInfo.EndingDate;
            _showTime    = true;
        }

        protected override void ShowTime()
        {
            // Without an ending date the label keeps its previous text, whereas the base class
            // clears it.
            if (!_endingDate.HasValue)
                return;

            TimeSpan remainingTime = _endingDate.Value - DateTime.UtcNow;

            var timeString = new StringBuilder();
            
            if (remainingTime.TotalSeconds < 0)
            {
                timeString.Append(string.Format(Localization.Format("RVL_WEEK", _week)));
                timeString.Append(_space);
                timeString.Append(Localization.Get("RVL_FINALIZING"));
            }
            else
            {
                // All five values go to one localized pattern, so the pattern decides which units
                // appear.
                timeString.Append(Localization.Format("RVL_WEEK_N_TIME", _week, remainingTime.Days,
                    remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds));
            }

            TimerLabel = timeString.ToString();
        }
    }
}
