/*
 * Declares a gameplay tuning controller configured from config tables through IConfigurable, with
 * difficulty names and speed settings looked up by difficulty name.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model
{
	public interface IGameplayController : IConfigurable
	{
		IEnumerable<string> Difficulties { get; }

		string LogText { get; }

		bool CanChangeSettingAndDiff { get; set; }

		float TimeCard { get; }

		string SuperkickBonus { get; }

		void Reset();

		void Update();

		SpeedSettings GetSpeedSettings (string difficultyName);
		
		void ResetSettingChangeProbability ();
	}
}
