/*
 * An effect that plays, stops, optionally clears, and reports playing.
 */
namespace WELDAZO.Unity
{
	public interface IControlableFX
	{
		bool IsPlaying { get; }
		void Play();
		void Stop(bool clear = false);
	}
}
