using System;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Opens the bag gifts waiting in the game state.
	/// </summary>
	public interface IBagGiftOpeningController
	{
		bool IsOnProcces { get; }

		void StartOpening(Action actionOnFinish, bool popup);
	}
}
