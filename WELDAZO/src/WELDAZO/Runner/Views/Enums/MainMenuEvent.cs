/*
 * Actions the main menu can raise, from play and shop to contest panels; None, the zero default,
 * stands for no action.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum MainMenuEvent
  {
    None,
    Play,
    Friends,
    GameCenter,
    Shop,
    Settings,
    Statistics,
    Missions,
    DailyChallenges,
    Scooter,
    Medal,
    ElletraLogo,
    Contest,
    Awards,
    DayEvent,
    TimeReward,
    EarnCoins,
    FriendGifting,
    ContestWinPrize,
    ContestClaimPrize,
    ContestScoresPanel
  }
}
