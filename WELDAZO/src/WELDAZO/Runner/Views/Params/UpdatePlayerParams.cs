/*
 * Values passed to a player update: time step, speeds, lane-switch time.
 */
namespace WELDAZO.Runner.Views.Params
{
	public struct UpdatePlayerParams
	{
		public float DeltaTime;
		public float RunningSpeedFactor;
		public float AnimationSpeedParameter;
		public float LaneSwitchTime;
	}
}
