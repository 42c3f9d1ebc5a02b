using System;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Opens the bag gifts waiting in the game state.
	/// </summary>
	public interface IBagGiftOpeningController
	{
		bool IsOnProcces { get; }

		/// <param name="popup">Shows the bags over the current view rather than switching to them.</param>
		void StartOpening(Action actionOnFinish, bool popup = false);
	}
}
