using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace RalneVan.Accounts
{
    /// <summary>
    ///     Интерфейс управления аккаунтом
    /// </summary>
    public interface IAccountManager
    {
        /// <summary>
        ///     Единственный аккаунт пользователя
        /// </summary>
        [NotNull] IAccount MainAccount { get; }

        /// <summary>
        ///     Был ли совершен вход
        /// </summary>
        bool IsAuthenticated { get; }

        /// <summary>
        ///     Связывает текущее устройство с другим аккаунтом
        /// </summary>
        [NotNull] ITask<ILinkAccountResult> LinkDeviceToAccount(Guid accountId);

        /// <summary>
        ///     Привязывает указанную учетную запись к аккаунту Facebook
        /// </summary>
        /// <param name="accountId">Идентификатор учетной записи</param>
        /// <param name="userAccessToken">Токен пользователя</param>
        [NotNull]
        ITask<ILinkAccountResult> LinkFacebookToAccount(Guid accountId, [NotNull] string userAccessToken);

        /// <summary>
        /// Привязывает указанную учетную запись к аккаунту Google Play Games
        /// </summary>
        /// <param name="accountId">Идентификатор учетной записи</param>
        /// <param name="accessToken">Токен доступа Google Play Games</param>
        /// <param name="idToken">ID-токен Google Play Games</param>
        /// <returns>Результат выполнения</returns>
        [NotNull]
        ITask<ILinkAccountResult> LinkGooglePlayGamesToAccount(Guid accountId, [NotNull]string accessToken,
            [NotNull]string idToken);

        /// <summary>
        ///     Обновляет метаданные аккаунта
        /// </summary>
        /// <param name="accountId">Идентификатор аккаунта</param>
        /// <param name="metadata">Метаданные аккаунта</param>
        [NotNull]
        ITask<IAccount> UpdateAccountMetadata(Guid accountId,
            [CanBeNull] IEnumerable<KeyValuePair<string, object>> metadata);

        /// <summary>
        /// Инвалидирует ключи учетной записи устройства.
        /// </summary>
        void InvalidateDeviceCredentials();

    }
}
