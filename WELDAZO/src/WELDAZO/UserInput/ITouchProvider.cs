/*
 * Contract for reading touches by index, switchable on or off, refreshed by Update.
 */
using UnityEngine;

namespace WELDAZO.UserInput
{
	public interface ITouchProvider
	{
		Touch GetTouch(int idx);
		int TouchesCount { get; }
		int TrackedFingersCount { get; }
		bool ProvideTouches { get; set; }
		void Update();
	}
}
