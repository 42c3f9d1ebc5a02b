namespace RalneVan.Leaderboards
{
    /// <summary>
    ///     Хелпер для работы с тайм-скоупами
    /// </summary>
    internal static class TimeScopeHelper
    {
        /// <summary>
        ///     Возвращает строку, соответствующую скоупу
        /// </summary>
        /// <param name="scope">Тайм-скоуп</param>
        /// <returns>Строка для тайм-скоупа</returns>
        public static string TimeScopeToString(TimeScope scope)
        {
            // TenMinutely is special-cased because lowercasing its enum name would not give the
            // "10minutely" form; every other scope is sent as its lowercased name.
            return scope == TimeScope.TenMinutely ? "10minutely" : scope.ToString().ToLowerInvariant();
        }
    }
}
