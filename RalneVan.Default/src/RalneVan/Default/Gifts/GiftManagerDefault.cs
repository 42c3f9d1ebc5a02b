/*
 * Every request resolves its account and calls GiftsServer inside the lambda handed to
 * LocalServer.Answer. Each result list is copied with ToList there, so enumerating the task's
 * result does not query the server again. Server gift records become Gift objects and cooldown
 * pairs become RecipientStatus objects, and senders and recipients are mapped between user ids and
 * accounts through AccountsServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Default.Server;
using RalneVan.Default.Users;
using RalneVan.Gifts;
using RalneVan.Impl;
using RalneVan.Users;

namespace RalneVan.Default.Gifts
{
    /// <summary>
    /// Gifts between the accounts of the local server (GiftsServer): sent by, held for and asked
    /// about for the device's account unless another is named; a recipient is a user of the server.
    /// </summary>
    internal class GiftManagerDefault : IGiftManager
    {
        public ITask<IEnumerable<IGift>> RequestGifts(Guid? accountId = null)
        {
            return LocalServer.Answer(() => GiftsServer.Held(Account(accountId)).Select(g => (IGift)new Gift(g)).ToList().AsEnumerable());
        }

        public ITask ConsumeGift(string giftId, Guid? accountId = null)
        {
            return LocalServer.Answer(() => GiftsServer.Consume(Account(accountId), giftId));
        }

        public ITask SendGift(string bundleId, string recipientId, string payload = null, Guid? accountId = null)
        {
            // Only the sender goes through Account; AccountsServer.UserAccount turns the
            // recipient's user id into an account.
            return LocalServer.Answer(() => GiftsServer.Send(Account(accountId), AccountsServer.UserAccount(recipientId), bundleId, payload));
        }

        /// <summary>
        /// A recipient is available until a gift of the bundle sent to it is out of its cooldown.
        /// </summary>
        public ITask<IEnumerable<IRecipientStatus>> RequestRecipientsStatus(string bundleId, IEnumerable<string> recipientIds, Guid? accountId = null)
        {
            // Enumerated now, at the call, so a lazy sequence from the caller, or one it changes
            // later, does not alter which recipients the server is asked about.
            var recipients = recipientIds.ToList();
            return LocalServer.Answer(() => GiftsServer.CooldownEnds(Account(accountId), bundleId, recipients)
                .Select(r => (IRecipientStatus)new RecipientStatus(r.Key, r.Value)).ToList().AsEnumerable());
        }

        private static Guid Account(Guid? accountId)
        {
            // MustExist checks both a given id and the device-account default before any server
            // call uses them.
            var account = accountId ?? AccountsServer.Current.DeviceAccount;
            AccountsServer.MustExist(account);
            return account;
        }

        private class Gift : IGift
        {
            public Gift(GiftsServer.Gift gift)
            {
                Id = gift.Id;
                BundleId = gift.BundleId;
                Sender = new User(gift.Sender);
                SendingTime = gift.Sent;
                Payload = gift.Payload;
            }

            public string Id { get; private set; }

            public string BundleId { get; private set; }

            public IUser Sender { get; private set; }

            public DateTime SendingTime { get; private set; }

            public string Payload { get; private set; }

            public string ToJSON()
            {
                return new JsonBuilder().Dictionary().Value("id", Id).Value("bundle_id", BundleId).Value("sender", Sender)
                    .Value("sending_time", SendingTime).Value("payload", Payload).EndDictionary().ToString();
            }
        }

        private class RecipientStatus : IRecipientStatus
        {
            public RecipientStatus(string userId, DateTime? cooldownEndingDate)
            {
                UserId = userId;
                // Set from the date alone: any non-null CooldownEndingDate, even one already past,
                // gives false.
                Available = cooldownEndingDate == null;
                CooldownEndingDate = cooldownEndingDate;
            }

            public string UserId { get; private set; }

            public bool Available { get; private set; }

            public DateTime? CooldownEndingDate { get; private set; }
        }
    }
}
