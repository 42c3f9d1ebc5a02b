/*
 * Bonus kinds; Undefined is the zero default, separate from Nothing.
 */
namespace WELDAZO.Runner.Model.Bonuses
{
  public enum BonusType
  {
    Undefined,
    Nothing,
    PowerUp,
    Bag,
    DailyChallenge,
    CollectionItem,
    ContestItem
  }
}
