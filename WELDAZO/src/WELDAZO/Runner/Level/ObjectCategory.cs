namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// The group of a segment template an object belongs to.
    /// </summary>
    public enum ObjectCategory
    {
        Environment,
        Details,
        Props,
        Triggers,
        Coins,
        Pickups
    }
}
