/*
 * Holds a user id, an availability flag and a nullable cooldown end date.
 */
using System;

namespace RalneVan.Gifts {
    public interface IRecipientStatus {
        string UserId { get; }
        bool Available { get; }
        DateTime? CooldownEndingDate { get; }
    }
}
