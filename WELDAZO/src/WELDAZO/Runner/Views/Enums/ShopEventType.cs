/*
 * Shop actions: get items, earn items, store or close it.
 */
namespace WELDAZO.Runner.Views.Enums
{
  public enum ShopEventType
  {
    None,
    GetItems,
    EarnItems,
    Store,
    Close
  }
}
