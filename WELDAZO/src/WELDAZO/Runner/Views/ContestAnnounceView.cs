/*
 * Contest announcement panel that fills a localized annotation, the prize text and an optional
 * prize image from a ContestInfo. It then counts down to the contest start every frame. Nothing
 * updates before Initialize or after the start time has passed. When the countdown crosses between
 * having whole days left and not, a coroutine re-centres the timer label over two frames.
 */
namespace WELDAZO.Runner.Views
{
    using System;
    using Model.Contests;
    using UnityEngine;
    using Utils;
    using WELDAZO.Utils;

    public class ContestAnnounceView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _annotation;
        [SerializeField]
        private UITexture _mainPrize;
        [SerializeField]
        private UILabel _mainPrizeDescription;
        [SerializeField]
        private UILabel _timer;
        [SerializeField]
        private UIWidget _timerBack;

        private DateTime _contestStartDate;
        private Vector3 _timerInitialPos;
        private bool _isTimeWithDays;
        private bool _initialized;
        private bool _timePositionSet;

        private void Awake()
        {
            // The designed timer position is captured only while the field still holds zero, so
            // FixTimerBackground can restore it later.
            if (_timerInitialPos == Vector3.zero)
            {
                _timerInitialPos = _timer.transform.localPosition;
            }
        }

        private void Update()
        {
            if (!_initialized || _contestStartDate < DateTime.Now)
            {
                return;
            }
            var time = _contestStartDate - DateTime.Now;
            TimeDisplay.AsTimer(_timer, time, Localization.Get("DATE_DAY_SHORT"));

            // Repositioning is requested again when Days crosses zero, for example when 1 day left
            // drops to 23 hours, or the reverse.
            if (_isTimeWithDays && time.Days == 0
                || !_isTimeWithDays && time.Days > 0)
            {
                _timePositionSet = false;
            }

            _isTimeWithDays = time.Days > 0;

            if (_timePositionSet)
            {
                return;
            }

            StartCoroutine(FixTimerBackground());
            _timePositionSet = true;
        }

        /// <summary>
        /// Centres the label pivot and lets the background anchors update every frame. It waits a
        /// frame and restores the label position, waits another, then goes back to a left pivot
        /// with anchors updating only on enable.
        /// </summary>
        private System.Collections.IEnumerator FixTimerBackground()
        {
            _timer.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
            _timerBack.updateAnchors = UIRect.AnchorUpdate.OnUpdate;
            yield return null;
            _timer.transform.localPosition = _timerInitialPos;
            yield return null;
            _timer.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;
            _timerBack.updateAnchors = UIRect.AnchorUpdate.OnEnable;
        }

        internal void Initialize(ContestInfo contestInfo)
        {
            _contestStartDate = contestInfo.StartDate;
            _annotation.SetText(Localization.Get(contestInfo.AnnotationKey));
            _mainPrizeDescription.SetText(Localization.Get(contestInfo.MainPrizeDescriptionKey));
            if (contestInfo.MainPrizeImage != null)
            {
                _mainPrize.mainTexture = contestInfo.MainPrizeImage;
            }
            // Clearing this flag makes the first Update after a new Initialize run the
            // repositioning.
            _timePositionSet = false;

            _initialized = true;
        }
    }
}
