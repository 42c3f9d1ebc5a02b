/*
 * Declares power-up runtime control: initialising, toggling an EffectSet with an optional float,
 * deactivating all, and listing sets and timers.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model
{
	public interface IPowerUpsManager
	{
		void Init();
		void ToggleEffects(EffectSet effectSet, bool enable, float param = 0);
		void DeactivateAll();
		IEnumerable<EffectSet> EffectSets { get; }
		IEnumerable<PowerupTimer> PowerupTimers { get; }
	}
}
