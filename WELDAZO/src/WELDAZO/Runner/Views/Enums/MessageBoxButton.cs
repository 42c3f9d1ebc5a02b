/*
 * Message box buttons; None is the zero default value of this enum.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum MessageBoxButton
  {
    None,
    Ok,
    Cancel,
    Retry,
    Ignore
  }
}
