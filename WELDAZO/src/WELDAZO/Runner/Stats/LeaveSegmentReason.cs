/*
 * Why a segment was left; Ok is the only reason.
 */
namespace WELDAZO.Runner.Stats
{
	public enum LeaveSegmentReason
	{
		Ok
	}
}
