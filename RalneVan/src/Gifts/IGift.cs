/*
 * Describes a gift as JSON-serialisable data: non-null identifiers, a nullable sender and payload,
 * and the sending time.
 */
using System;
using JetBrains.Annotations;
using RalneVan.Users;

namespace RalneVan.Gifts
{
    public interface IGift : Impl.IJsonable
    {
        [NotNull] string Id { get; }
        [NotNull] string BundleId { get; }

        [CanBeNull] IUser Sender { get; }
        DateTime SendingTime { get; }

        [CanBeNull] string Payload { get; }
    }
}
