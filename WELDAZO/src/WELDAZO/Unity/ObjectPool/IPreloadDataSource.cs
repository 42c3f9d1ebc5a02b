/*
 * Supplies the preload data describing which pool stacks to fill.
 */
using System.Collections.Generic;

namespace WELDAZO.Unity.ObjectPool
{
	public interface IPreloadDataSource
	{
		IEnumerable<PoolPreloadData> PoolPreloadData { get; }
	}
}
