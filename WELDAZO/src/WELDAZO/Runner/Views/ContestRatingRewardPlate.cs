/*
 * Shows a contest rating reward: it picks the visible panel from the login state and whether a
 * prize exists, shows the prize icon and amount, and counts down to the claim deadline. Set
 * chooses the panel and calls SetClaim, which swaps the claim button and the claimed label and
 * arms the countdown through _unclaimed. While a reward is unclaimed, Update refreshes the timer
 * every frame. It starts FixTimerBackground whenever the day part of the time appears or
 * disappears. Once the deadline passes, Update disables the button and stops counting. Button
 * clicks are passed on through ClaimButtonClicked.
 */
using System;
using System.Collections;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Unity;
using WELDAZO.Utils;
using UnityEngine;
using UnityEngine.Extensions;

namespace WELDAZO.Runner.Views
{
	public class ContestRatingRewardPlate : MonoBehaviour
	{
		[SerializeField] private GameObject _claimButton;
		[SerializeField] private UILabel _claimTimer;
		[SerializeField] private GameObject _claimedLabel;
		[SerializeField] private GameObject _ifLoggedIn;
		[SerializeField] private GameObject _unloggedLabel;
		[SerializeField] private GameObject _participateLabel;
		[SerializeField] private UILabel _rewardCount;
		[SerializeField] private UISprite _rewardIcon;

		private DateTime _claimUntil;
		private bool _unclaimed;

		private Vector3 _timerInitialPos;
		private bool _isTimeWithDays;
		private bool _timePositionSet;

		public event Action ClaimButtonClicked;

		private void Awake()
		{
			// Keeps the timer's first local position so FixTimerBackground can move the timer back
			// to it later.
			if (_timerInitialPos == Vector3.zero)
			{
				_timerInitialPos = _claimTimer.transform.localPosition;
			}
		}

		public void Set(bool isLoggedIn, ShopLot prize, DateTime takeRewardBeforeDate, bool claimed)
		{
			// Makes the next Update with an unclaimed reward reposition the timer for the new
			// data.
			_timePositionSet = false;
			if (isLoggedIn)
			{
				// The player is logged in but has no prize, so the participation label replaces
				// the reward details.
				if (prize == null)
				{
					_unloggedLabel.SetActive(false);
					_participateLabel.SetActive(true);
					_ifLoggedIn.SetActive(false);
					return;
				}

				_rewardIcon.spriteName = prize.IconName;
				// A zero or negative amount shows the icon with an empty count.
				if (prize.Amount > 0)
				{
					_rewardCount.SetText(prize.Amount);
				}
				else
				{
					_rewardCount.SetText(string.Empty);
				}

				_claimUntil = takeRewardBeforeDate;
				SetClaim(claimed);

				_ifLoggedIn.SetActive(true);
				_unloggedLabel.SetActive(false);
				_participateLabel.SetActive(false);
				return;
			}

			_ifLoggedIn.SetActive(false);
			_unloggedLabel.SetActive(true);
			_participateLabel.SetActive(false);
		}

		public void SetClaim(bool claimed)
		{
			// _unclaimed drives the countdown in Update, so a claimed reward stops it.
			_unclaimed = !claimed;
			_claimButton.SetActive(!claimed);
			_claimedLabel.SetActive(claimed);
			if (!claimed)
			{
				// Turns the button back on and resets its look, because Update may have disabled
				// it after an earlier deadline passed.
				UIButton button = _claimButton.GetComponent<UIButton>();
				button.enabled = true;
				button.SetState(UIButtonColor.State.Normal, true);
			}
		}

		private void Update()
		{
			if (_unclaimed)
			{
				// DateTime.Now is local time, so takeRewardBeforeDate is compared as local time.
				TimeSpan timer = _claimUntil - DateTime.Now;
				if (timer.TotalMilliseconds > 0)
				{
					_claimTimer.AsTimer(timer, Localization.Get("DATE_DAY_SHORT"));

					// The day count crossed between zero and positive, for example from 1 day
					// 0:00:01 to 23:59:59, so the timer must be repositioned again.
					if ((_isTimeWithDays && timer.Days == 0) || (!_isTimeWithDays && timer.Days > 0))
					{
						_timePositionSet = false;
					}

					_isTimeWithDays = timer.Days > 0;

					if (_timePositionSet)
					{
						return;
					}

					// Repositioning runs once per change in the day part, not every frame.
					StartCoroutine(FixTimerBackground());
					_timePositionSet = true;
					return;
				}

				// Deadline passed: the button is disabled until an unclaimed reward is set again and
				// _unclaimed is cleared, so this branch runs once.
				_claimButton.GetComponent<UIButton>().enabled = false;
				_claimTimer.SetText("00:00:00");
				_claimButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
				_unclaimed = false;
			}
		}

		private IEnumerator FixTimerBackground()
		{
			// The pivot is switched to center, the position is restored, and the pivot goes back
			// to left, with each step one frame apart through yield return null.
			_claimTimer.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;

			yield return null;
			_claimTimer.transform.localPosition = _timerInitialPos;

			yield return null;
			_claimTimer.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;
		}

		#region components methods

		public void OnClaimButtonClick()
		{
			ClaimButtonClicked.Dispatch();
		}

		#endregion
	}
}
