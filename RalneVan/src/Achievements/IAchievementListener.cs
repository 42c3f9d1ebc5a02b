using JetBrains.Annotations;

namespace RalneVan.Achievements
{
    /// <summary>
    ///     Листенер для получения сообщений о достижениях пользователя
    /// </summary>
    public interface IAchievementListener
    {
        /// <summary>
        ///     Вызывается при новом достижении
        /// </summary>
        void OnAchievementRevealed([NotNull] IAchievement achievement);

        /// <summary>
        ///     Вызывается при разблокировке достижения
        /// </summary>
        void OnAchievementUnlocked([NotNull] IAchievement achievement);

        /// <summary>
        ///     Вызывается при обновлении прогресса выполнения достижения
        /// </summary>
        void OnAchievementProgressUpdated([NotNull] IAchievement achievement);
    }
}
