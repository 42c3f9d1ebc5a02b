/*
 * Shows a contest login prompt with a week title and a countdown to an end time in UTC. Init sets
 * the week text and the end date. Update runs every frame and either refreshes the countdown text
 * or, once the end time has passed, raises PeriodFinished a single time and blanks the label. The
 * three public handlers pass button presses on as ContestLoginButton values.
 */
namespace WELDAZO.Runner.Views
{
    using System;
    using WELDAZO.Generic.Extensions;
    using UnityEngine;

    public class ContestLoginView : MonoBehaviour
    {
        public enum ContestLoginButton
        {
            PlatformService,

            Facebook,

            Close,
        }

        public UILabel WeekLabel;

        public UILabel TimeLabel;

        public UIWidgetContainer FacebookButton;

        public UIWidgetContainer GPButton;

        public UIWidgetContainer GCButton;

        private DateTime? _endDate;

        private bool _finished;

        private int _timerUpdatePeriod = 60;

        public event Action<ContestLoginButton> ContestLoginButtonPressed;

        public event Action PeriodFinished;
        
        public void Init(int week, DateTime endDate)
        {
            this._endDate = endDate;

            // An end date that has already passed marks the period finished here, so Update will
            // not raise PeriodFinished for it.
            if (this._endDate != null && this._endDate < DateTime.UtcNow)
            {
                this._finished = true;
            }

            // The localization component is disabled so it does not overwrite the formatted text;
            // its key is used as a format string with the week number in slot zero.
            var localize = this.WeekLabel.GetComponent<UILocalize>();
            localize.enabled = false;
            this.WeekLabel.SetText(string.Format(Localization.Get(localize.key), week));
            this.GPButton.gameObject.SetActive(true);
            this.GCButton.gameObject.SetActive(false);
        }

        public void Update()
        {
            // _finished guards the else branch, so PeriodFinished fires only on the first frame
            // after the end time.
            if (this._endDate != null && this._endDate >= DateTime.UtcNow)
            {
                this.ShowTime();
            }
            else
            {
                if (!this._finished)
                {
                    this._finished = true;
                    this.PeriodFinished.Dispatch();
                    this.TimeLabel.text = string.Empty;
                }
            }
        }

        private void ShowTime()
        {
            
            if (this._endDate == null)
            {
                this.TimeLabel.text = string.Empty;
            }
            else
            {
                var timespan = this._endDate.Value - DateTime.UtcNow;
                var timerText = string.Empty;

                if (_timerUpdatePeriod != 1 && timespan.Days == 0 && timespan.Hours == 0 && timespan.Minutes <= 1)
                {
                    this._timerUpdatePeriod = 1;
                }
                else
                {
                    this._timerUpdatePeriod = 60;
                }

                // With under a minute left, only seconds are shown, e.g. 42 seconds gives 42 plus
                // the short seconds suffix and the time-left text. Otherwise days appear when
                // positive, hours appear when hours or days are positive, and minutes always
                // appear, e.g. 1 day, 0 hours and 5 minutes shows 1, 0 and 5, each with its short
                // suffix.
                if (timespan.Days == 0 && timespan.Hours == 0 && timespan.Minutes == 0)
                {
                    timerText = timespan.Seconds + Localization.Get("DAYEVENT_SECONDS_SHORT") + " " + Localization.Get("RVL_LEAGUE_TIME_LEFT");
                }
                else
                {
                    if (timespan.Days > 0)
                    {
                        timerText += timespan.Days + Localization.Get("DAYEVENT_DAYS_SHORT");
                    }

                    if (timespan.Hours > 0 || timespan.Days > 0)
                    {
                        timerText += " " + timespan.Hours + Localization.Get("DAYEVENT_HOURS_SHORT");
                    }

                    timerText += " " + timespan.Minutes + Localization.Get("DAYEVENT_MINUTES_SHORT") + " " + Localization.Get("RVL_LEAGUE_TIME_LEFT");
                }

                this.TimeLabel.text = timerText;
            }
        }

        public void OnClose()
        {
            this.ContestLoginButtonPressed.Dispatch(ContestLoginButton.Close);
        }

        public void OnFacebookLogin()
        {
            this.ContestLoginButtonPressed.Dispatch(ContestLoginButton.Facebook);
        }

        public void OnPlatformServiceLogin()
        {
            this.ContestLoginButtonPressed.Dispatch(ContestLoginButton.PlatformService);
        }
    }
}
