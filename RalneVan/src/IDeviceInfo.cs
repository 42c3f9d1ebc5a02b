using JetBrains.Annotations;

namespace RalneVan
{
    /// <summary>
    /// Информция об устройстве.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// Двухбуквенный идентификатор страны устройства.
        /// </summary>
        /// <example>RU, US, ES, UA.</example>
        [NotNull] string Country { get; }
    }
}
