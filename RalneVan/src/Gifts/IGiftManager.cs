/*
 * Declares asynchronous gift operations: listing received gifts, consuming one by id, sending a
 * bundle to a recipient, and checking recipients' status for a bundle, each with an optional
 * account id.
 */
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;

namespace RalneVan.Gifts
{
    public interface IGiftManager
    {
        ITask<IEnumerable<IGift>> RequestGifts(Guid? accountId = null);

        ITask ConsumeGift([NotNull] string giftId, Guid? accountId = null);

        ITask SendGift(
            [NotNull] string bundleId,
            [NotNull] string recipientId,
            string payload = null,
            Guid? accountId = null
        );

        /// <summary>
        /// Takes several recipient ids for one bundle and returns their statuses as a sequence.
        /// </summary>
        ITask<IEnumerable<IRecipientStatus>> RequestRecipientsStatus(
            [NotNull] string bundleId,
            [NotNull] IEnumerable<string> recipientIds,
            Guid? accountId = null
        );
    }
}
