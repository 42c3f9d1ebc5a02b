namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// Power-ups by name; the config tables (PowerUpsSettings) name them by these strings.
    /// </summary>
    public enum PowerupType
    {
        None,
        Boots,
        Gloves,
        Cup,
        Shield,
        Medal,
        ElletraLogo,
        Scooter,
        StaticScoreBoost,
        StaticCoinsBoost
    }
}
