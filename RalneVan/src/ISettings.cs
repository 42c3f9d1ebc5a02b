using JetBrains.Annotations;

namespace RalneVan
{
    /// <summary>
    /// All three values are marked non-null, so implementations must supply empty strings rather
    /// than null.
    /// </summary>
    internal interface ISettings
    {
        /// <summary>
        /// Адрес API
        /// </summary>
        [NotNull] string URL { get; }

        /// <summary>
        /// Токен доступа к API
        /// </summary>
        [NotNull] string ApiToken { get; }

        /// <summary>
        /// Токен для передачи в BRATETOR SDK
        /// </summary>
        [NotNull] string PushToken { get; }
    }
}
