/*
 * Outcome of sending a gift; Success is the zero default value.
 */
namespace WELDAZO.Runner.Model
{
  public enum SendGiftResult
  {
    Success,
    Error,
    NoInternet,
    NoLogin
  }
}
