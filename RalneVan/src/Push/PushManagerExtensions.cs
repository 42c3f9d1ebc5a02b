using JetBrains.Annotations;

namespace RalneVan.Push
{
    /// <summary>
    /// Методы-расширения для <see cref="IPushManager"/>
    /// </summary>
    public static class PushManagerExtensions
    {
        /// <summary>
        /// Выполняет инициализацию push-менеджера на платформах, поддерживающих push-уведомления 
        /// </summary>
        /// <param name="pushManager">Инстанс push-манагера</param>
        /// <param name="senderId">Id отправителя пушей</param>
        /// <param name="listener">Listener, вызываемый в случае входящего push-уведомления</param>
        /// <returns>Задача инициализации менеджера</returns>
        [NotNull]
        public static ITask Init([NotNull] this IPushManager pushManager, [NotNull] string senderId, [NotNull] IPushNotificationListener listener)
        {
            // The four nulls are the optional init arguments this shortcut leaves out; only the
            // sender id and listener are passed on.
            return pushManager.Init(senderId, null, null, null, null, listener);
        }
    }
}
