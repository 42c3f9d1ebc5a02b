/*
 * Runs a side button that fades in while a DayEventBonus whose type is not None is set, and fades
 * out otherwise; with order 0 it goes ahead of the other side buttons. While enabled, a coroutine
 * writes the bonus's time left as a two-part string. It then waits the delay that
 * AsTwoComponentString returns, or one frame when that delay is zero, and pauses while fading out.
 */
using System;
using System.Collections;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.UI.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MainMenuSideButtonDayEvent : MainMenuSideButton
    {
        [SerializeField] private UILabel _timeLabel;      

        private DayEventBonus _bonus;                        

        protected override short TweenOrder
        {
            get { return 00; }
        }

        protected override void UpdateStateActions(State state)
        {
        }

        public DayEventBonus Bonus
        {
            get { return _bonus; }
            set
            {
                // Compared by reference, so setting the same object again queues nothing.
                if (_bonus == value)
                    return;
                _bonus = value;
                UpdateBonus();
            }
        }

        private void UpdateBonus()
        {
            var enable = ((Bonus != null) && (Bonus.type != DayEventBonusType.None));
            EnableWithFade(enable);
        }

        private void OnEnable()
        {
            StartCoroutine(UpdateCoroutine());
        }

        /// <summary>
        /// Applies the starting bonus; with no bonus this queues a fade out.
        /// </summary>
        private void Start()
        {
            UpdateBonus();
        }

        private IEnumerator UpdateCoroutine()
        {
            while (enabled)
            {
                // Skips label updates while the button fades out.
                if (CurrState == State.FadeOut)
                {
                    yield return null;
                    continue;
                }

                // Bonus is read on every pass that is not a fade out.
                var leftTime = TimeSpan.FromSeconds(Bonus.SecondsToElapse);
                float waitDelay;
                var displayTime = leftTime.AsTwoComponentString(out waitDelay);
                _timeLabel.SetText(displayTime);
                yield return ((waitDelay == 0.0f) ? null : new WaitForSeconds(waitDelay));
            }
        }
    }
}
