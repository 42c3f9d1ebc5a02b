using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Model.Config;

namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// Push images over the week (DayEvents.PushConfig). A window may run past Saturday midnight
	/// into the next week.
	/// </summary>
	public class DayEventPushPlan
	{
		private static readonly double WeekSeconds = TimeSpan.FromDays(7).TotalSeconds;

		private readonly List<DayEventPushConfigTable.Entry> _entries;

		public DayEventPushPlan(IEnumerable<DayEventPushConfigTable.Entry> config)
		{
			if (config == null)
			{
				throw new ArgumentNullException("config");
			}
			_entries = config.ToList();
		}

		/// <summary>
		/// The images, with their weights, whose windows hold the given time of the week (Sunday
		/// midnight is zero).
		/// </summary>
		public IEnumerable<Tuple<string, float>> this[TimeSpan weekTime]
		{
			get
			{
				return _entries
					.Where(e =>
					{
						var start = TimeSpan.FromDays((int)e.day) + e.startOffset;
						var sinceStart = ((weekTime - start).TotalSeconds % WeekSeconds + WeekSeconds) % WeekSeconds;
						return sinceStart < e.duration.TotalSeconds;
					})
					.Select(e => new Tuple<string, float>(e.image, e.rate))
					.ToList();
			}
		}
	}
}
