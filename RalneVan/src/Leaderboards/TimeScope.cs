namespace RalneVan.Leaderboards {
    /// <summary>
    /// Declared from the shortest period to Overall, which never resets.
    /// </summary>
    public enum TimeScope {
        TenMinute,
        Hourly,
        Daily,
        Weekly,
        Monthly,
        Overall,

        // The names TimeScopeHelper and the game use for the scopes above.
        TenMinutely = TenMinute,
        TenMinutes = TenMinute,
        AllTime = Overall
    }
}
