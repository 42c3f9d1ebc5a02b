/*
 * Defines an account as a Guid identifier tied to a user, extending IJsonable.
 */
using System;
using RalneVan.Impl;
using RalneVan.Users;

namespace RalneVan.Accounts
{
    /// <summary>
    ///     Аккаунт пользователя (устройства)
    /// </summary>
    public interface IAccount : IJsonable
    {
        Guid Id { get; }
        IUser User { get; }
    }
}
