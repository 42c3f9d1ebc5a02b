namespace WELDAZO.Runner.Controllers.DailyChallenge
{
	using System;

	/// <summary>
	/// Runs the daily word challenge: a new word each day, letters picked up on the track, the
	/// streak of days and its rewards.
	/// </summary>
	public interface IDailyChallengeController
	{
		/// <summary>
		/// The clock is read on every call, so the day is the day of that moment.
		/// </summary>
		void Init(Func<DateTime> now);

		/// <summary>
		/// Starts the day's word when the day has changed since the current one was given.
		/// </summary>
		void TryToRotateDailies();

		IDailyChallengeInfo GetDailyChallengeInfo();

		void ProcessPickup(char letter);
	}
}
