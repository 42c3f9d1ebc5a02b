/*
 * Leaderboard display state, either still loading or already loaded.
 */
namespace WELDAZO.Runner.Views
{
  public enum LeaderboardState
  {
    Loading,
    Loaded
  }
}
