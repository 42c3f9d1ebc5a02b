namespace RalneVan.Achievements
{
    /// <summary>
    ///     Менеджер достижений
    /// </summary>
    public interface IAchievementManager
    {
    }
}
