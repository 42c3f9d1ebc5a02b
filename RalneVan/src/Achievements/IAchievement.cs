using JetBrains.Annotations;

namespace RalneVan.Achievements
{
    /// <summary>
    ///     Достижение
    /// </summary>
    public interface IAchievement
    {
        /// <summary>
        ///     Идентификатор
        /// </summary>
        [NotNull] string Identifier { get; }
    }
}
