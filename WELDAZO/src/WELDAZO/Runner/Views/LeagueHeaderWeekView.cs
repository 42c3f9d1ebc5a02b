/*
 * Shows a league week header in one of two states. A week whose prize still needs claiming shows
 * _state01 with its number and no timer. Any other week shows _state02 with its number and a
 * countdown to EndingDate. Once SetData enables _showTime, Update starts TimerUpdate, which calls
 * the virtual ShowTime once a second; a subclass can replace that formatting. The static actions
 * let one listener handle presses on any header. Clear runs when the pool initialises or
 * deactivates the header.
 */
using System;
using System.Collections;
using System.Text;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class LeagueHeaderWeekView : PoolBehaviour
    {
        private const string _space = " ";

        [SerializeField]
        private GameObject _state01;

        [SerializeField]
        private UILabel _weekNumber01;

        [SerializeField]
        private GameObject _state02;

        [SerializeField]
        private UILabel _weekNumber02;

        [SerializeField]
        private UILabel _timerLabel;

        /// <summary>
        /// These are protected so a subclass can set the ending date and turn on the timer without
        /// using SetData.
        /// </summary>
        protected Coroutine _timerUpdateCoroutine;
        protected DateTime? _endingDate;
        protected bool _showTime;
        protected int _timerUpdatePeriod = 1;

        /// <summary>
        /// Static, so the listener is shared by every header instance.
        /// </summary>
        public static Action ClaimLastWeekPrizePressed;
        public static Action RulesAndPrizesPressed;

        protected string WeekNumber02
        {
            set { _weekNumber02.text = value; }
        }
        
        protected string TimerLabel
        {
            set { _timerLabel.text = value; }
        }

        /// <summary>
        /// In the claim state _showTime is not set, so no countdown starts for that week.
        /// </summary>
        public virtual void SetData(ContestWeekInfo weekInfo)
        {
            if (weekInfo.ClaimPrizeNeed)
            {
                _state02.SetActive(false);
                _state01.SetActive(true);

                _weekNumber01.text = Localization.Format("RVL_WEEK", weekInfo.Number);
            }
            else
            {
                _state02.SetActive(true);
                _state01.SetActive(false);

                WeekNumber02 = Localization.Format("RVL_WEEK", weekInfo.Number);
                _endingDate = weekInfo.EndingDate;
                _showTime = true;
            }
        }

        /// <summary>
        /// _showTime is kept, so Update restarts the coroutine when the header is enabled again.
        /// </summary>
        protected void OnDisable()
        {
            if (_timerUpdateCoroutine != null)
            {
                StopCoroutine(_timerUpdateCoroutine);
                _timerUpdateCoroutine = null;
            }
        }

        /// <summary>
        /// Clearing _endingDate as well as _showTime makes a pooled header start blank until
        /// SetData is called again.
        /// </summary>
        protected void Clear()
        {
            _endingDate = null;
            _showTime = false;

            if (_timerUpdateCoroutine != null)
            {
                StopCoroutine(_timerUpdateCoroutine);
                _timerUpdateCoroutine = null;
            }
        }

        protected void Update()
        {
            if (_showTime && _timerUpdateCoroutine == null)
            {
                _timerUpdateCoroutine = StartCoroutine(TimerUpdate());
            }
        }

        /// <summary>
        /// Seconds appear only when both days and hours are zero. For example, 0 h 0 min 9 s gives
        /// " 9&lt;seconds&gt; &lt;time left&gt;" with minutes skipped, and 2 days 0 h 5 min 3 s
        /// gives "2&lt;days&gt; 0&lt;hours&gt; 5&lt;minutes&gt; &lt;time left&gt;".
        /// </summary>
        protected virtual void ShowTime()
        {
            if (!_endingDate.HasValue)
            {
                TimerLabel = string.Empty;
            }
            else
            {
                TimeSpan remainingTime = _endingDate.Value - DateTime.UtcNow;

                var timeString = new StringBuilder();

                if (remainingTime.TotalSeconds < 0)
                {
                    timeString.Append(Localization.Get("RVL_FINALIZING"));
                }
                else
                {
                    if (remainingTime.Days > 0)
                    {
                        timeString.Append(remainingTime.Days + Localization.Get("DAYEVENT_DAYS_SHORT"));
                    }

                    if (remainingTime.Hours > 0 || remainingTime.Days > 0)
                    {
                        timeString.Append(_space);
                        timeString.Append(remainingTime.Hours + Localization.Get("DAYEVENT_HOURS_SHORT"));
                    }

                    if (remainingTime.Hours > 0 || remainingTime.Days > 0 || remainingTime.Minutes > 0)
                    {
                        timeString.Append(_space);
                        timeString.Append(remainingTime.Minutes);
                        timeString.Append(Localization.Get("DAYEVENT_MINUTES_SHORT"));
                    }

                    if (remainingTime.Days == 0 && remainingTime.Hours == 0)
                    {
                        timeString.Append(_space);
                        timeString.Append(remainingTime.Seconds);
                        timeString.Append(Localization.Get("DAYEVENT_SECONDS_SHORT"));
                    }

                    timeString.Append(_space);
                    timeString.Append(Localization.Get("RVL_LEAGUE_TIME_LEFT"));
                }
                TimerLabel = timeString.ToString();
            }
        }

        /// <summary>
        /// Runs until it is stopped, redrawing every _timerUpdatePeriod seconds of wall-clock time
        /// rather than scaled game time.
        /// </summary>
        protected IEnumerator TimerUpdate()
        {
            while (true)
            {
                ShowTime();

                DateTime now = DateTime.Now;
                while ((DateTime.Now - now).TotalSeconds < _timerUpdatePeriod)
                {
                    yield return null;
                }
            }
        }

        protected override void OnInitialize()
        {
            Clear();
        }

        protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
            Clear();
        }

        /// <summary>
        /// The header returns itself to the pool before the listener runs, so the listener sees it
        /// already removed.
        /// </summary>
        public void OnClaimLastWeekPrizePressed()
        {
            PoolManagerSingleton.Push(gameObject);

            ClaimLastWeekPrizePressed.Dispatch();
        }

        public void OnRulesAndPrizesPressed()
        {
            RulesAndPrizesPressed.Dispatch();
        }
    }
}
