/*
 * Actions raised from the game over screen; None is the default.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum GameOverEventType
  {
    None,
    DoubleCoins,
    ToMenu,
    Shop,
    Play,
    VideoBanner,
    Contest,
    BuyBoxes
  }
}
