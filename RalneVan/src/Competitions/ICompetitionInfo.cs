namespace RalneVan.Competitions
{
    /// <summary>
    ///     Информация о соревновании
    /// </summary>
    public interface ICompetitionInfo
    {
        /// <summary>
        ///     Индекс текущего периода
        /// </summary>
        int Period { get; }

        /// <summary>
        ///     Количество секунд, оставшихся до конца текущего периода
        /// </summary>
        int PeriodRemainingTime { get; }
    }
}
