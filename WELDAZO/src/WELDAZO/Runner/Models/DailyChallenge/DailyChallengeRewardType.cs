/*
 * Lists the kinds of daily challenge reward; Undefined is the zero default.
 */
namespace WELDAZO.Runner.Models.DailyChallenge
{
    public enum DailyChallengeRewardType
	{
        Undefined,
        Coins,
        SuperMysteryBox
    }
}
