/*
 * Preloads pool objects incrementally through a returned IEnumerator.
 */
using System.Collections;

namespace WELDAZO.Unity.ObjectPool
{
	public interface IAsyncPoolPreloader
	{
		IEnumerator Preload();
	}
}
