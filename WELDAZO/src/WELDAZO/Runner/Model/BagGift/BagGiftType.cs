using UnityEngine;

namespace WELDAZO.Runner.Model.BagGift
{
  /// <summary>
  ///   Describes all types of gifts, which are supported by game.
  /// </summary>
  public enum BagGiftType
  {
    /// <summary>
    /// Money is 0 and so is the default of an unset gift type.
    /// </summary>
    Money,
    Scorebonus,
    Scooter,
    Headstart,
    Toot,
    Shield,
    Unlocker,
    Collection,
    SuperKick,
    ScoreMultiplierX5,
    Medal,
  }
}
