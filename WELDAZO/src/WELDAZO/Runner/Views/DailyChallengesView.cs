/*
 * Shows one daily challenge from an IDailyChallengeInfo and keeps a countdown to the next
 * challenge running. SetValues fills the labels, picks the reward whose ID matches RewardID, and
 * turns the seconds to the next challenge into a real-time deadline in _nextChallengeTime.
 * OnEnable starts a loop that redraws the time left and then waits as long as UpdateTimeLeft says
 * the text stays right, so the label is redrawn only when it can change. The close button only
 * raises CloseButtonClicked; the view does not hide itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The daily challenge screen: today's word with its collected letters, the days in a row,
    /// the reward for completing it and the time until the next challenge.
    /// </summary>
    public class DailyChallengesView : FocusableUiView
    {
        [SerializeField]
        private UILabel _wordLabel;

        [SerializeField]
        private UILabel _highlightedWordLabel;

        [SerializeField]
        private GameObject _completedMark;

        [SerializeField]
        private UILabel _consecutiveDaysLabel;

        [SerializeField]
        private GameObject _mysteryBoxRoot;

        [SerializeField]
        private GameObject _coinsRoot;

        [SerializeField]
        private UILabel _coinsCountLabel;

        [SerializeField]
        private UILabel _timeLeftLabel;

        /// <summary>
        /// Real time at which the next challenge comes.
        /// </summary>
        private float _nextChallengeTime;

        public event Action CloseButtonClicked;

        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void SetValues(IDailyChallengeInfo info)
        {
            var word = info.Word ?? string.Empty;
            _wordLabel.SetText(word);
            // Progress is clamped to 0..word length so Substring stays in range: with the word
            // "GOAL", a progress of 6 shows "GOAL" and a progress of -1 shows "".
            _highlightedWordLabel.SetText(word.Substring(0, Mathf.Clamp(info.Progress, 0, word.Length)));
            _completedMark.SetActive(info.IsCompleted);
            _consecutiveDaysLabel.SetText(info.ConsecutiveDaysCount);

            // A null Rewards list, or no entry with ID equal to RewardID, gives null here, which
            // becomes Undefined below and hides both reward roots.
            var reward = info.Rewards == null ? null : info.Rewards.FirstOrDefault(r => r.ID == info.RewardID);
            var rewardType = reward == null ? DailyChallengeRewardType.Undefined : reward.Type;
            _mysteryBoxRoot.SetActive(rewardType == DailyChallengeRewardType.SuperMysteryBox);
            _coinsRoot.SetActive(rewardType == DailyChallengeRewardType.Coins);
            if (rewardType == DailyChallengeRewardType.Coins)
            {
                // Reward is not null here, because the Coins type can only come from a found
                // entry.
                _coinsCountLabel.SetText(reward.CoinsQuantity);
            }

            // The deadline is kept on realtimeSinceStartup, which Time.timeScale does not slow, so
            // the countdown keeps going while the game is paused. For example, 3600 seconds left
            // at real time 100 gives a deadline of 3700.
            _nextChallengeTime = Time.realtimeSinceStartup + info.SecondsToNextChallenge;
            // Draws the time at once instead of waiting for the loop's next pass.
            UpdateTimeLeft();
        }

        public void OnClose()
        {
            CloseButtonClicked.Dispatch();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The time loop is started on every enable, so the label counts down whenever the view
            // is shown.
            StartCoroutine(TimeLeftCoroutine());
        }

        private IEnumerator TimeLeftCoroutine()
        {
            while (true)
            {
                var delay = UpdateTimeLeft();
                // A delay of zero or less yields null, so the loop redraws on the next frame
                // instead of waiting.
                yield return delay > 0f ? new WaitForSeconds(delay) : null;
            }
        }

        /// <summary>
        /// Returns how long the shown time stays right.
        /// </summary>
        private float UpdateTimeLeft()
        {
            float delay;
            // Clamped at zero, so a deadline that has passed shows zero time instead of a negative
            // span.
            var left = TimeSpan.FromSeconds(Mathf.Max(0f, _nextChallengeTime - Time.realtimeSinceStartup));
            _timeLeftLabel.SetText(left.AsTwoComponentString(out delay));
            return delay;
        }
    }
}
