namespace WELDAZO.Runner.Model.Enums
{
  /// <summary>
  ///   Used in tutorial to show an according hint to the player.
  /// </summary>
  public enum TutorialHint : byte
  {
    /// <summary>
    ///   No hint will be shown.
    /// </summary>
    none = 0,

    /// <summary>
    ///   Player is instructed to switch the lane left.
    /// </summary>
    left,

    /// <summary>
    ///   Player is instructed to switch the lane right.
    /// </summary>
    right,

    /// <summary>
    ///   Player is instructed to jump.
    /// </summary>
    up,

    /// <summary>
    ///   Player is instructed to sldie.
    /// </summary>
    down,

    /// <summary>
    ///   Player is instructed to use medal by double tap.
    /// </summary>
    doubleTap
  }
}
