/*
 * What unlocks an item: coins, whistles, a collection or Facebook.
 */
namespace WELDAZO.Runner.Model
{
  public enum UnlockCondition
  {
    Coins,
    Whistles,
    Collection,
    Facebook
  }
}
