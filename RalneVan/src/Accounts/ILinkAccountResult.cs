using JetBrains.Annotations;

namespace RalneVan.Accounts
{
    /// <summary>
    /// Результат попытки привязки учетной записи к некоторому идентификатору/аккаунту
    /// </summary>
    public interface ILinkAccountResult
    {
        /// <summary>
        /// Учетная запись, к которой произошло связывание. Может быть null.
        /// </summary>
        [CanBeNull]
        IAccount OtherAccount { get; }
    }
}
