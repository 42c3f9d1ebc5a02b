namespace WELDAZO.Unity.Build
{
    /// <summary>
    /// What the player build was stamped with. This build has no player settings to stamp from,
    /// so both come from the game assembly: its name and its version.
    /// </summary>
    public static class BuildInfo
    {
        public static string BundleIdentifier
        {
            get { return typeof(BuildInfo).Assembly.GetName().Name; }
        }

        public static string BundleVersion
        {
            get { return typeof(BuildInfo).Assembly.GetName().Version.ToString(); }
        }
    }
}
