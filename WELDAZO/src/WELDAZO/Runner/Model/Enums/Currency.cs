namespace WELDAZO.Runner.Model.Enums
{
    /// <summary>
    /// Available currencies in the app.
    /// </summary>
    public enum Currency
    {
        /// <summary>
        /// None is 0 here, while GameCurrency has no None. Gold is 3 here but 0 there, and Toot is
        /// 2 here but 1 there, so convert between them by name.
        /// </summary>
        None,
        Bucks,
        Toot,
        Gold
    }
}
