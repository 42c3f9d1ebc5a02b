using System;
using RalneVan.Accounts;
using RalneVan.Accounts.Impl;
using RalneVan.Default.Users;

namespace RalneVan.Default.Accounts
{
    /// <summary>
    /// An account of the local server with its user.
    /// </summary>
    internal class Account : AccountBase, IAccount
    {
        public Account(Guid id) : base(new User(id))
        {
            UpdateId(id);
        }
    }

    /// <summary>
    /// The outcome of a link: the account that already held the identity, if any.
    /// </summary>
    internal class LinkAccountResult : ILinkAccountResult
    {
        public LinkAccountResult(Guid? otherAccount)
        {
            OtherAccount = otherAccount.HasValue ? new Account(otherAccount.Value) : null;
        }

        public IAccount OtherAccount { get; private set; }
    }
}
