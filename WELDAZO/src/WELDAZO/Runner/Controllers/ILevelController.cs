using System;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// The run's level: segments and the contest checkpoints along it.
	/// </summary>
	public interface ILevelController : IConfigurable
	{
		/// <summary>
		/// Raised when ToNextContestCheckPointRate changes.
		/// </summary>
		event Action<ILevelController> ToNextContestCheckPointRateChanged;

		/// <summary>
		/// How far the run has come toward the next contest checkpoint, from 0 to 1.
		/// </summary>
		float ToNextContestCheckPointRate { get; }

		/// <summary>
		/// Set for the next level start to begin without its start segment.
		/// </summary>
		bool SkipStartSegmentGeneration { get; set; }

		void Init();

		void RecalculateNextCheckpointOnSuperball(float superballEndDistance, float superballTime);

		float GetLeftSecondsToNextCheckpoint();

		float GetSecondsToNextCheckpoint();
	}
}
