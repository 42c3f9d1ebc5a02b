/*
 * Shows the day event bonus that is running now. Setting CurrBonus fills the localized bonus name
 * and the rate and draws the time left; a loop started on enable keeps redrawing the time. The
 * time left is read from the bonus itself on each pass, not from a stored deadline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Popup about the day event running now: which bonus it gives, at what rate, and how long it
    /// still lasts. Closing it is a cancel.
    /// </summary>
    public class DayEventInfoView : FocusableUiView
    {
        private const string BonusLocKeyPrefix = "DAYEVENT_";

        [SerializeField]
        private UILabel _bonusLabel;

        [SerializeField]
        private UILabel _rateLabel;

        [SerializeField]
        private UILabel _timeLabel;

        private DayEventBonus _currBonus;

        public DayEventBonus CurrBonus
        {
            get { return _currBonus; }
            set
            {
                _currBonus = value;
                // The localization key is the prefix joined with the text of the bonus type.
                _bonusLabel.SetText(Localization.Get(BonusLocKeyPrefix + value.type));
                // A rate of 2, for example, shows as "x2".
                _rateLabel.SetText("x" + value.rate);
                UpdateTime();
            }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(TimeCoroutine());
        }

        private IEnumerator TimeCoroutine()
        {
            while (true)
            {
                var delay = UpdateTime();
                yield return delay > 0f ? new WaitForSeconds(delay) : null;
            }
        }

        /// <summary>
        /// Returns how long the shown time stays right.
        /// </summary>
        private float UpdateTime()
        {
            // Until a bonus is set there is nothing to draw; returning zero makes the loop check
            // again on the next frame.
            if (_currBonus == null)
            {
                return 0f;
            }

            float delay;
            // SecondsToElapse is read again on each call, and the delay returned is how long the
            // loop waits before the next redraw.
            _timeLabel.SetText(TimeSpan.FromSeconds(_currBonus.SecondsToElapse).AsTwoComponentString(out delay));
            return delay;
        }
    }
}
