/*
 * Tabs of the rating view: rating, gifting and contest.
 */
namespace WELDAZO.Runner.Views
{
  public enum RatingViewTab
  {
    Rating,
    Gifting,
    Contest,
  }
}
