using System;
using JetBrains.Annotations;

namespace RalneVan
{
    /// <summary>
    ///     Главный интерфейс, объединяющий взаимодействие с сервисом RalneVan
    /// </summary>
    public interface ISdk
    {
        /// <summary>
        /// Таймаут на запросы в референсный сервер
        /// </summary>
        float Timeout { get; set; }

        /// <summary>
        /// Признак инициализации SDK
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        ///     Идентификатор устройства
        /// </summary>
        [CanBeNull] Guid? DeviceId { get; }

        /// <summary>
        ///     Инициализирует SDK
        /// </summary>
        /// <param name="apiToken">Токен для работы с API</param>
        /// <param name="url">Полный путь до API, если не указан - берется из конфигурации</param>
        [NotNull]
        ITask Init([NotNull] string apiToken, [CanBeNull] string url = null);

        /// <summary>
        ///     Трекер внутриигровых событий
        /// </summary>
        [NotNull] Events.IEventTracker GetEventTracker();

        /// <summary>
        ///     Менеджер обновлений данных
        /// </summary>
        [NotNull] RemoteContent.IContentManager GetContentManager();

        /// <summary>
        ///     Менеджер покупок
        /// </summary>
        IAP.IInAppPurchaseManager GetInAppPurchaseManager();

        /// <summary>
        ///     Менеджер учетных записей
        /// </summary>
        [NotNull] Accounts.IAccountManager GetAccountManager();

        /// <summary>
        ///     Менеджер входа (Facebook, Google Play Games)
        /// </summary>
        [NotNull] Login.ILoginManager GetLoginManager();

        /// <summary>
        ///     Менеджер пользователей
        /// </summary>
        [NotNull] Users.IUsersManager GetUsersManager();

        /// <summary>
        ///     Менеджер подарков
        /// </summary>
        [NotNull] Gifts.IGiftManager GetGiftManager();

        /// <summary>
        ///     Менеджер чатов
        /// </summary>
        [NotNull] Chats.IChatsManager GetChatsManager();

        /// <summary>
        ///     Менеджер уведомлений
        /// </summary>
        [NotNull] Push.IPushManager GetPushManager();

        /// <summary>
        ///     Менеджер облачных сохранений
        /// </summary>
        [NotNull] CloudSave.ICloudSaveManager GetCloudSaveManager();

        /// <summary>
        ///     Менеджер достижений
        /// </summary>
        [NotNull] Achievements.IAchievementManager GetAchievementManager();

        /// <summary>
        ///     Менеджер лидербордов
        /// </summary>
        [NotNull] Leaderboards.ILeaderboardManager GetLeaderboardManager();

        /// <summary>
        ///     Менеджер соревнований
        /// </summary>
        [NotNull] Competitions.ICompetitionManager GetCompetitionManager();

        /// <summary>
        /// Информация об устройстве
        /// </summary>
        /// <returns></returns>
        [NotNull] IDeviceInfo GetDeviceInfo();

        /// <summary>
        /// Менеджер, содержащий информацию о статусе доступности сети
        /// </summary>
        /// <returns>Менеджер, содержащий информацию о статусе доступности сети</returns>
        [NotNull] Reachability.IReachabilityManager GetReachabilityManager();

        /// <summary>
        /// Информация о версии SDK.
        /// </summary>
        /// <returns>Данные о версии SDK</returns>
        [NotNull] IVersionInfo GetVersionInfo();
    }
}
