namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// The bonus a day event gives (DayEvents.TimeConfig); None is the time between events.
	/// </summary>
	public enum DayEventBonusType
	{
		None,
		MisteryBoxDropRateMultplier,
		DoubleJackpot
	}
}
