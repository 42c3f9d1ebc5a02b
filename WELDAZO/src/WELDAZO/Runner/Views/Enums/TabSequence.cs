/*
 * Tab sequences available; None is the default, MainMenu the other.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum TabSequence
  {
    None,
    MainMenu
  }
}
