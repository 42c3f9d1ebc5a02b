namespace RalneVan
{
    /// <summary>
    ///     Уровень выводимой информации
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        ///     Подробный вывод
        /// </summary>
        Verbose,

        /// <summary>
        ///     Отладочная информация
        /// </summary>
        Debug,

        /// <summary>
        ///     Информация
        /// </summary>
        Info,

        /// <summary>
        ///     Предупреждения
        /// </summary>
        Warn,

        /// <summary>
        ///     Ошибки
        /// </summary>
        Error,

        /// <summary>
        ///     Отсутствует
        /// </summary>
        Mute
    }
}
