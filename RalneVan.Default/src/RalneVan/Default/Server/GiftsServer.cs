// Stands in for the maker's gift service: the gifts sent between accounts, each held for its recipient
// until the recipient takes it, and the last gift of each kind that each account sent each other one
// (the same kind may be sent there again once setup.json's GiftCooldownHours have passed), kept in the
// file gifts.json beside the other server files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneVan.Default.Server
{
    internal static class GiftsServer
    {
        internal class Gift
        {
            public string Id;
            public string BundleId;
            public Guid Sender;
            public Guid Recipient;
            public DateTime Sent;
            public string Payload;
        }

        internal class State
        {
            public List<Gift> Held = new List<Gift>();
            public List<Gift> LastSent = new List<Gift>();
        }

        internal class Setup
        {
            public double GiftCooldownHours;
        }

        private const string FileName = "gifts";

        private static Setup _setup;

        public static List<Gift> Held(Guid recipient)
        {
            return LocalServer.Load<State>(FileName).Held.Where(g => g.Recipient == recipient).ToList();
        }

        public static void Send(Guid sender, Guid recipient, string bundleId, string payload)
        {
            var state = LocalServer.Load<State>(FileName);
            var gift = new Gift { Id = Guid.NewGuid().ToString(), BundleId = bundleId, Sender = sender, Recipient = recipient, Sent = DateTime.UtcNow, Payload = payload };
            state.Held.Add(gift);
            state.LastSent.RemoveAll(g => g.Sender == sender && g.Recipient == recipient && g.BundleId == bundleId);
            state.LastSent.Add(gift);
            LocalServer.Save(FileName, state);
        }

        public static void Consume(Guid recipient, string giftId)
        {
            var state = LocalServer.Load<State>(FileName);
            if (state.Held.RemoveAll(g => g.Recipient == recipient && g.Id == giftId) == 0) { throw new Refusal("Gift " + giftId + " not found"); }
            LocalServer.Save(FileName, state);
        }

        /// <summary>
        /// For each recipient, when the sender may send it a gift of the kind again: null when it may now.
        /// </summary>
        public static Dictionary<string, DateTime?> CooldownEnds(Guid sender, string bundleId, IEnumerable<string> recipients)
        {
            _setup = _setup ?? LocalServer.Setup<Setup>();
            var sent = LocalServer.Load<State>(FileName).LastSent.Where(g => g.Sender == sender && g.BundleId == bundleId).ToList();
            return recipients.Distinct().ToDictionary(r => r, r =>
            {
                var last = sent.FirstOrDefault(g => g.Recipient.ToString() == r);
                var end = last == null ? (DateTime?)null : last.Sent.AddHours(_setup.GiftCooldownHours);
                return end > DateTime.UtcNow ? end : null;
            });
        }
    }
}
