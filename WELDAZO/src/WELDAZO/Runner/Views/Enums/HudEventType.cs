/*
 * In-run HUD actions, including paired speed and multiplier adjustments.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum HudEventType
  {
    ScooterBoost,
    MedalUse,
    ElletraLogoUse,
    Pause,
    IncreaseSpeed,
    DecreaseSpeed,
    IncreaseMulti,
    DecreaseMulti
  }
}
