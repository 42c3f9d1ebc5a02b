namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// The effect a power-up switches on; named in the PowerUpsSettings config table.
    /// </summary>
    public enum EffectSet
    {
        None,
        Gloves,
        Boots,
        Shield,
        Superman,
        ScorePack,
        CoinsBoost,
        CoinsPack,
        NothingChance,
        Scooter,
        HeadstartScoreBoost,
        CollectableScoreBoost,
        MissionScoreBoost
    }
}
