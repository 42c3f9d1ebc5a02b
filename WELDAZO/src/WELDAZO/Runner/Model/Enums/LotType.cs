namespace WELDAZO.Runner.Model.Enums
{

    /// <summary>
    /// Defines what the player buys in the shop
    /// </summary>
    public enum LotType
    {
        /// <summary>
        /// None is 0, the default of an unset lot.
        /// </summary>
        None,
        Currency,
        Scooter,
        Bag,
        Pack,
        Character,
        BoostUsage,
        BoostUpgrade,
        Mission,
        RestorePurchases,
        LeaguePrize
    }
}
