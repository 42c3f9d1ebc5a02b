namespace RalneVan.Default
{
    /// <summary>
    /// The SDK's log in the editor and on every non-device platform: each level goes to Unity's
    /// console through UnityEngine.Debug (errors and warnings as such). Log filters by the
    /// threshold before a message reaches this logger.
    /// </summary>
    internal class Logger : ILogger
    {
        private LogLevel _threshold = LogLevel.Debug;

        public LogLevel GetThreshold()
        {
            return _threshold;
        }

        public void SetThreshold(LogLevel level)
        {
            _threshold = level;
        }

        public void Verbose(string message)
        {
            UnityEngine.Debug.Log("[RalneVan] " + message);
        }

        public void Debug(string message)
        {
            UnityEngine.Debug.Log("[RalneVan] " + message);
        }

        public void Info(string message)
        {
            UnityEngine.Debug.Log("[RalneVan] " + message);
        }

        public void Warning(string message)
        {
            UnityEngine.Debug.LogWarning("[RalneVan] " + message);
        }

        public void Error(string message)
        {
            UnityEngine.Debug.LogError("[RalneVan] " + message);
        }
    }
}
