/*
 * Reports the local UTC clock as always synced, and Sync completes at once with true.
 */
using System;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Models
{
	public class LocalDateTimeProvider : IDateTimeProvider
	{
		public bool IsSynced { get { return true; } }

		public DateTime UtcNow { get { return DateTime.UtcNow; } }

		public void Sync(Action<bool> onComplete)
		{
			onComplete.Dispatch(true);
		}
	}
}
