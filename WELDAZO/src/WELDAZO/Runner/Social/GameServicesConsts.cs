/*
 * Holds the leaderboard identifier used for the maximum score.
 */
namespace WELDAZO.Runner.Social
{
  public static class GameServicesConsts
  {
    public const
      string LeaderboardMaximumScore = "LEADERBOARD_ID_PLACEHOLDER";
  }
}
