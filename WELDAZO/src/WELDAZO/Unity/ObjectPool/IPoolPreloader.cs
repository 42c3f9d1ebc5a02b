/*
 * Preloads pool objects in one synchronous call.
 */
namespace WELDAZO.Unity.ObjectPool
{
	public interface IPoolPreloader
	{
		void Preload();
	}
}
