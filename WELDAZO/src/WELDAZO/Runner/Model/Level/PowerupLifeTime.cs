namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// How long a power-up acts; named in the PowerUpsSettings config table.
    /// </summary>
    public enum PowerupLifeTime
    {
        Undefined,
        Instant,
        Temporal,
        Activatable,
        HeadStart,
        DuringRun
    }
}
