/*
 * Result of BratetorPing tasks, holding a single time value.
 */
using System;

namespace RalneVan.Reachability {
	public interface IPingResponse {
		DateTime Time { get; }
	}
}
