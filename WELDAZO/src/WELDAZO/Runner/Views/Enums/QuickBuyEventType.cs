/*
 * Items offered for quick purchase; None is the zero default.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum QuickBuyEventType
  {
    None,
    Scooter,
    Medal,
    ElletraLogo
  }
}
