using JetBrains.Annotations;

namespace RalneVan
{
    /// <summary>
    /// Информация о версии SDK.
    /// </summary>
    public interface IVersionInfo
    {
        /// <summary>
        /// Полный номер версии SDK.
        /// </summary>
        /// <example>1.0.1234</example>
        [NotNull] string Version { get; }

        /// <summary>
        /// Хэш коммита.
        /// </summary>
        [NotNull, UsedImplicitly] string Revision { get; }

        /// <summary>
        /// Ветка из которой собиралась версия SDK.
        /// </summary>
        [NotNull, UsedImplicitly] string Branch { get; }

        /// <summary>
        /// Номер сборки SDK.
        /// </summary>
        [NotNull, UsedImplicitly] string Build { get; }

        /// <summary>
        /// Полная информация о версии SDK.
        /// </summary>
        /// <returns></returns>
        /// <example>1.0.1234.18658b5@develop.23</example>
        [NotNull] string ToString();
    }
}
