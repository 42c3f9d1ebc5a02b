namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// What a common award (Achievements.Common) counts.
	/// </summary>
	public enum AwardCondition
	{
		FixedRunCoins,
		DailyInARow,
		CharactersOwned,
		BootsTime,
		Missions,
		OneRunMissions,
		Shields,
		Powerups,
		UseWhistles
	}
}
