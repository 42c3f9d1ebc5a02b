/*
 * Why a run ended: the player died or paused.
 */
namespace WELDAZO.Runner.Stats
{
	public enum FinishRunReason
	{
		Death,
		Pause
	}
}
