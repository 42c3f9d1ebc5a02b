using System;
using System.Collections;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// The day event bonus in force: its type and rate, and the seconds left until the week plan
	/// moves on (by the clock, as the plan is). Elapsed is raised once when they run out.
	/// </summary>
	public class DayEventBonus : ISecondsToElapse
	{
		public readonly DayEventBonusType type;

		public readonly float rate;

		private readonly DateTime _endTime;

		/// <param name="coroutineHost">Runs the countdown.</param>
		/// <param name="dispose">Stops the countdown; Elapsed is then never raised.</param>
		public DayEventBonus(DayEventBonusType type, float rate, float secondsToElapse, MonoBehaviour coroutineHost, out Action dispose)
		{
			this.type = type;
			this.rate = rate;
			_endTime = DateTime.Now.AddSeconds(secondsToElapse);

			var countdown = coroutineHost.StartCoroutine(Countdown());
			dispose = () => coroutineHost.StopCoroutine(countdown);
		}

		public event Action<DayEventBonus> Elapsed;

		public float SecondsToElapse
		{
			get { return Mathf.Max(0, (float)(_endTime - DateTime.Now).TotalSeconds); }
		}

		private IEnumerator Countdown()
		{
			var waitSecond = new WaitForSeconds(1);
			while (SecondsToElapse > 0)
			{
				yield return waitSecond;
			}
			Elapsed.Dispatch(this);
		}
	}
}
