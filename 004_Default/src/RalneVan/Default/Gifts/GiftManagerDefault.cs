using System;
using System.Collections.Generic;
using RalneVan.Default.Server;
using RalneVan.Gifts;

namespace RalneVan.Default.Gifts
{
    /// <summary>
    /// Gifts go through the maker's gift service, which is not here (the game sends none): each
    /// request is refused.
    /// </summary>
    internal class GiftManagerDefault : IGiftManager
    {
        private const string NotHere = "Gifts are not on this platform";

        public ITask<IEnumerable<IGift>> RequestGifts(Guid? accountId = null)
        {
            return LocalServer.Answer<IEnumerable<IGift>>(() => { throw new Refusal(NotHere); });
        }

        public ITask ConsumeGift(string giftId, Guid? accountId = null)
        {
            return LocalServer.Answer(() => { throw new Refusal(NotHere); });
        }

        public ITask SendGift(string bundleId, string recipientId, string payload = null, Guid? accountId = null)
        {
            return LocalServer.Answer(() => { throw new Refusal(NotHere); });
        }

        public ITask<IEnumerable<IRecipientStatus>> RequestRecipientsStatus(string bundleId, IEnumerable<string> recipientIds, Guid? accountId = null)
        {
            return LocalServer.Answer<IEnumerable<IRecipientStatus>>(() => { throw new Refusal(NotHere); });
        }
    }
}
