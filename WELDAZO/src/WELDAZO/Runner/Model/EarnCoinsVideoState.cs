namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// What the earn-coins video offers, as shown on its buttons: Unknown until the ad state is
	/// first read, No or Unavailable when there is nothing to watch, Whisles or Box for the reward
	/// on offer.
	/// </summary>
	public enum EarnCoinsVideoState
	{
		Unknown,
		No,
		Unavailable,
		Caching,
		Error,
		Whisles,
		Box
	}
}
