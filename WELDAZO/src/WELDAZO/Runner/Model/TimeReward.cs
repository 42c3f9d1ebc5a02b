using System;
using System.Collections;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// The time reward being waited for: a TimeRewards entry with its countdown. The countdown
	/// runs while the game is in front and stops while it is paused or out of focus; it never goes
	/// below zero, and TimeElapsed is raised once when it reaches zero.
	/// </summary>
	public class TimeReward : TimeRewardsConfigTable.Entry, ISecondsToElapse
	{
		private float _endTime;
		private float? _pausedAt;

		/// <param name="pauseSignal">May be null: the countdown then never stops.</param>
		/// <param name="dispose">Stops the countdown; TimeElapsed is then never raised.</param>
		public TimeReward(TimeRewardType type, uint amount, TimeSpan timeToClaim, AppPauseOrFocusChangedSignal pauseSignal, out Action dispose)
		{
			this.type = type;
			this.amount = amount;
			this.timeToClaim = timeToClaim;
			_endTime = Time.realtimeSinceStartup + (float)timeToClaim.TotalSeconds;

			var countdown = RunnerContext.MonoInstance.StartCoroutine(Countdown());
			Action<bool> onPause = OnPause;
			if (pauseSignal != null)
			{
				pauseSignal.AddListener(onPause);
			}
			dispose = () =>
			{
				RunnerContext.MonoInstance.StopCoroutine(countdown);
				if (pauseSignal != null)
				{
					pauseSignal.RemoveListener(onPause);
				}
			};
		}

		public event Action<TimeReward> TimeElapsed;

		public float SecondsToElapse
		{
			get { return Mathf.Max(0, _endTime - (_pausedAt ?? Time.realtimeSinceStartup)); }
		}

		private void OnPause(bool paused)
		{
			if (paused && !_pausedAt.HasValue)
			{
				_pausedAt = Time.realtimeSinceStartup;
			}
			else if (!paused && _pausedAt.HasValue)
			{
				// The time spent paused is added to the end, so the wait left is what it was.
				_endTime += Time.realtimeSinceStartup - _pausedAt.Value;
				_pausedAt = null;
			}
		}

		private IEnumerator Countdown()
		{
			while (SecondsToElapse > 0)
			{
				yield return null;
			}
			TimeElapsed.Dispatch(this);
		}
	}
}
