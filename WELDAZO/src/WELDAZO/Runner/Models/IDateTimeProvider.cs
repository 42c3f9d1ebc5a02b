/*
 * Supplies UTC time and syncs it, reporting success through a callback.
 */
using System;

namespace WELDAZO.Runner.Models
{
	public interface IDateTimeProvider
	{
		bool IsSynced { get; }
		DateTime UtcNow { get; }
		void Sync(Action<bool> onComplete);
	}
}
