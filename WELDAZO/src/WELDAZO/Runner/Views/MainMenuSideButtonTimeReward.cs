/*
 * Side menu button for a timed reward. It fades in only when a reward is set whose type is not
 * None and whose amount is not zero. The Reward setter and Start both run that check. OnEnable
 * starts a loop that shows either a collect text or the time left.
 */
using System;
using System.Collections;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.Utility;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class MainMenuSideButtonTimeReward : MainMenuSideButton
	{
		[SerializeField] private GameObject _availableMark;
	    [SerializeField] private UILabel _timeLabel;
		private TimeReward _reward;

		protected override short TweenOrder { get { return 20; } }
		protected override void UpdateStateActions(State state) { }

		public TimeReward Reward
		{
		    get { return _reward; }
		    set
		    {
				// Assigning the same reference again does nothing, so the fade is not restarted.
				if(_reward == value)
					return;
				_reward = value;
                UpdateReward();
		    }
		}

		private void UpdateReward()
		{
			var should = Reward != null && Reward.type != TimeRewardType.None && Reward.amount != 0;
			EnableWithFade(should);
		}

		void Start()
		{
			UpdateReward();
		}

		private void OnEnable()
		{
		    StartCoroutine(UpdateCoroutine());
        }

		private IEnumerator UpdateCoroutine()
		{
            string collectMessage = Localization.Get("TR_COLLECT");
			// The loop ends once the component is disabled; during FadeOut it only waits one frame
			// at a time and does not touch the label.
			while (enabled)
			{
				if (CurrState == State.FadeOut)
				{
					yield return null;
					continue;
				}
				// Reward must be set by this point, or this line throws.
				var leftTime = TimeSpan.FromSeconds(Reward.SecondsToElapse);
				var delay = 0f;
				// The mark shows only when no time is left; in that case the label reads the
				// localised collect text.
				_availableMark.SetActive(leftTime == TimeSpan.Zero);
				if (leftTime == TimeSpan.Zero)
				{
                    _timeLabel.SetText(collectMessage);
				}
				else
				{
					var displayed = leftTime.AsTwoComponentString(out delay);
					_timeLabel.SetText(displayed);
				}
				// A delay of zero waits one frame. Otherwise the loop sleeps for the delay that
				// AsTwoComponentString returned before it updates the label again.
				yield return delay == 0 ? null : new WaitForSeconds(delay);
			}
		}
	}
}
