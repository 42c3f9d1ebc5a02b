/*
 * Enumerates bonus kinds; Undefined comes first, so it is the zero default.
 */
namespace WELDAZO.Runner.Models.Bonuses
{
	public enum BonusType
	{
        Undefined,
        Nothing,
        PowerUp,
        Bag,
        DailyChallenge,
        CollectionItem,
        ContestItem
    }
}
