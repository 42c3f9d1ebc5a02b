using JetBrains.Annotations;

namespace RalneVan
{
    /// <summary>
    ///     Вспомогательные утилиты
    /// </summary>
    public interface ISdkUtils
    {
        /// <summary>
        /// Открыть страницу в Facebook
        /// </summary>
        /// <param name="pageId">Id Facebook-страницы</param>
        void OpenFacebookPage([NotNull] string pageId);
    }
}
