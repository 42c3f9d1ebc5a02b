namespace WELDAZO.Runner.Model
{
  public enum ItemTypes
  {
    Score,
    Toots,
    Coins,
    Scooters,
    Medals,
    ElletraLogos,
    /// <summary>
    /// None is the last member, not zero. default(ItemTypes) is therefore Score.
    /// </summary>
    None
  }
}
