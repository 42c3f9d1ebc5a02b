/*
 * Daily challenge reward kinds; Undefined is the zero default value.
 */
namespace WELDAZO.Runner.Model.DailyChallenge
{
	public enum DailyChallengeRewardType
	{
        Undefined,
        Coins,
        SuperMysteryBox
    }
}
