namespace WELDAZO.Runner.Level
{
    public static class LevelConstants
    {
        /// <summary>
        /// Returned by the lookups that find nothing; its ID is 0.
        /// </summary>
        public static readonly ObjectInstance InvalidObjectInstance = new ObjectInstance();
    }
}
