/*
 * Tutorial slowdown in a strange View. A coroutine ramps Time.timeScale linearly from 1 toward 0
 * over a given number of real seconds, and SlowdownActive reports when the slowdown starts and
 * stops. The remaining time is stored so that ResumeSlowdown can restart a cancelled ramp. Speedup
 * cancels and restores normal time.
 */
using System;
using System.Collections;
using WELDAZO.Generic.Extensions;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace WELDAZO.Runner.Views
{

	public class TutorialView : View
	{
		private const float SlowdownThreshold = 0.1f;
		private float _slowDownTimeLeft;

		public Action<bool> SlowdownActive;

		public void StartSlowdown(float seconds)
		{
			SlowdownActive.Dispatch(true);
			// Stops any running ramp first, so only one coroutine ever writes timeScale.
			StopAllCoroutines();
			StartCoroutine(Slowdown(seconds));
		}

		public void Speedup()
		{
			CancelSlowdown();
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Leaves timeScale and the remaining time unchanged. The current speed stays frozen, and a
		/// later resume can pick up from there.
		/// </summary>
		public void CancelSlowdown()
		{
			SlowdownActive.Dispatch(false);
			StopAllCoroutines();
		}

		public void ResumeSlowdown()
		{
			if (_slowDownTimeLeft > 0f)
			{
				// The restarted ramp covers only the remaining seconds, but it begins again at a
				// timeScale of 1.
				StartSlowdown(_slowDownTimeLeft);
			}
		}
		
		private IEnumerator Slowdown(float seconds)
		{
			float startTime = Time.realtimeSinceStartup;
			float endTime = startTime + seconds;
			_slowDownTimeLeft = endTime - Time.realtimeSinceStartup;

			while (_slowDownTimeLeft > 0f)
			{
				// Real time is used because timeScale does not affect it. Example: for 2 seconds,
				// 1.5 s in gives 0.25, and at 1.85 s the value 0.075 is below 0.1, so it snaps to
				// 0.
				float targetTimescale = Mathf.InverseLerp(endTime, startTime, Time.realtimeSinceStartup);
				targetTimescale = targetTimescale < SlowdownThreshold ? 0f : targetTimescale;

				_slowDownTimeLeft = endTime - Time.realtimeSinceStartup;
				Time.timeScale = targetTimescale;
				yield return null;
			}
			_slowDownTimeLeft = 0f;
		}
	}
}
