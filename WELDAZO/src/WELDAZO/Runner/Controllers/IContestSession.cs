using System;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// The contest items of a run: those picked up, those banked and the multiplier.
	/// </summary>
	public interface IContestSession
	{
		event Action CurrItemsChanged;

		event Action SavedItemsWillBeChanged;

		event Action MultiplierChanged;

		uint SavedItemCount { get; }

		uint CurrItemCount { get; }

		uint Multiplier { get; }

		void ChangeStartMultiplier(uint startMultiplier);
	}
}
