/*
 * Contract for run speed: a set of speed settings with one current, from which running and
 * animation speeds are read, advanced by Update with elapsed time and restored by Reset.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;

namespace WELDAZO.Runner.Model
{
	public interface ISpeedController : IConfigurable
	{
		IEnumerable<SpeedSettings> SpeedSettings { get; }
		SpeedSettings CurrentSpeedSettings { get; set; }
		float MinAnimSpeed { get; }
		float MaxAnimSpeed { get; }
		float CurrentRunningSpeed { get; }
		float CurrentAnimationSpeed { get; }
		float CurrentSpeedFactor { get; }
		void Update(float deltaTime);
		/// <summary>
		/// A separate speed can be set and switched in place of the normal one.
		/// </summary>
		void SetElletraLogoSpeed(float speed);
		void SwitchToElletraLogoSpeed(bool enable);
		void DoStumble();
		void Reset();
	}
}
