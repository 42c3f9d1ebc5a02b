/*
 * Shows one row of the friend-gifting list. Each frame it polls its FriendGiftInfo and shows the
 * matching button, a spinner while a send is in progress, or a cooldown timer. Changes are found
 * by comparing cached flags and a whole-second cooldown, so the buttons and label are rebuilt only
 * when something differs. They are also rebuilt on the first frame after enable, when tweens jump
 * to their final state instead of animating. Button presses raise static events carrying the
 * friend's player uid.
 */
using System;
using System.Linq;
using static RalneVan.SdkMain;
using WELDAZO.Runner.Model;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class FriendGiftingPlaceView : PlayerRatingViewBase<FriendGiftInfo>
	{
		[SerializeField]
		private GameObject _getGiftButton;

		[SerializeField]
		private GameObject _sendGiftButton;

		[SerializeField]
		private GameObject _getAndSendGiftButton;

		[SerializeField]
		private GameObject _spinner;

		[SerializeField]
		private UILabel _timerLabel;

		[SerializeField]
		private UIPlayTween _showTimerTweener;

		[SerializeField]
		private UISprite _medalSprite;

		private FriendGiftInfo _info;

		private bool _isGetGiftAvailable;

		private bool _isSendGiftAvailable;

		private bool _isCooldownAvailable;

		private bool _isSpinnerAvailable;

		private bool _isTimerVisible;

		private int _cooldown = -1;

		private bool _firstUpdate = true;

		public static event Action<string> GetGiftRequested;

		public static event Action<string> SendGiftRequested;

		public override void SetData(FriendGiftInfo info)
		{
			base.SetData(info);
			_info = info;
			// Uses the first medal name, or "GUI_empty" when there are no medals.
			_medalSprite.spriteName = (info.Medals.FirstOrDefault() ?? "GUI_empty");
			_medalSprite.MakePixelPerfect();
		}

		public void OnGetGift()
		{
			if (_info != null)
			{
				FriendGiftingPlaceView.GetGiftRequested(_info.PlayerUid);
			}
		}

		public void OnSendGift()
		{
			if (_info != null)
			{
				FriendGiftingPlaceView.SendGiftRequested(_info.PlayerUid);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			_firstUpdate = true;
		}

		/// <summary>
		/// The spinner hides every button. Get-and-send needs both flags, get alone needs send to
		/// be unavailable, and send shows only with no gift to collect and no cooldown. With no
		/// gift but a running cooldown, the timer tween plays forward instead.
		/// </summary>
		private void UpdateButtons(bool instantAnimations)
		{
			_spinner.SetActive(_isSpinnerAvailable);
			_getAndSendGiftButton.SetActive(_isGetGiftAvailable && _isSendGiftAvailable && !_isSpinnerAvailable);
			_getGiftButton.SetActive(_isGetGiftAvailable && !_isSendGiftAvailable && !_isSpinnerAvailable);
			_sendGiftButton.SetActive(!_isGetGiftAvailable && !_isCooldownAvailable && !_isSpinnerAvailable);
			if (!_isGetGiftAvailable && _isCooldownAvailable && !_isSpinnerAvailable)
			{
				if (!_isTimerVisible)
				{
					_showTimerTweener.Stop(false);
					_showTimerTweener.PlayForward();
					if (instantAnimations)
					{
						_showTimerTweener.SetCurrentValueToEnd();
						_showTimerTweener.Stop(false);
					}
					_isTimerVisible = true;
				}
			}
			else if (_isTimerVisible)
			{
				_showTimerTweener.Stop(false);
				_showTimerTweener.PlayReverse();
				if (instantAnimations)
				{
					_showTimerTweener.SetCurrentValueToStart();
					_showTimerTweener.Stop(false);
				}
				_isTimerVisible = false;
			}
		}

		private void UpdateTimer()
		{
			// A cooldown of -1 is shown as zero. For 3725 seconds this gives hours 1, minutes 2
			// and seconds 5 in the hour-and-more format; any value under 3600 picks the
			// under-an-hour format.
			int totalSeconds = Mathf.Max(_cooldown, 0);
			int hours = totalSeconds / 3600;
			int minutes = totalSeconds / 60 % 60;
			int seconds = totalSeconds % 60;
			string format = Localization.Get((hours == 0) ? "FG_TIMER_LESS_AN_HOUR" : "FG_TIMER_HOUR_AND_MORE");
			_timerLabel.SetText(string.Format(format, hours, minutes, seconds));
		}

		private static bool UpdateBool(ref bool var, bool value)
		{
			if (var != value)
			{
				var = value;
				return true;
			}
			return false;
		}

		private bool UpdateCooldown(float cooldown)
		{
			// Rounds up to whole seconds, so 59.2 becomes 60; a negative cooldown is stored as -1.
			int seconds = (!(cooldown >= 0f)) ? (-1) : Mathf.CeilToInt(cooldown);
			if (_cooldown != seconds)
			{
				_cooldown = seconds;
				return true;
			}
			return false;
		}

		private void Update()
		{
			// The non-short-circuit | runs every UpdateBool, so each cached flag stays current
			// even when an earlier one has already changed.
			if (UpdateBool(ref _isGetGiftAvailable, _info != null && _info.Gift != null) | UpdateBool(ref _isSendGiftAvailable, _info != null && _info.IsAbleToGifting) | UpdateBool(ref _isCooldownAvailable, _info != null && _info.GiftingCooldown > 0f) | UpdateBool(ref _isSpinnerAvailable, _info != null && _info.SendingInProgress) | _firstUpdate)
			{
				UpdateButtons(_firstUpdate);
			}
			if (UpdateCooldown((_info == null) ? (-1f) : _info.GiftingCooldown) | _firstUpdate)
			{
				UpdateTimer();
			}
			_firstUpdate = false;
		}
	}
}
