using System;
using JetBrains.Annotations;
using RalneVan.Impl;
using RalneVan.Users;

namespace RalneVan.Gifts.Impl
{
	/// <summary>
	/// Gift data shared by the platform gifts, read once when the gift is made.
	/// </summary>
	internal class GiftBase
	{
		protected GiftBase([NotNull] string id, [NotNull] string bundleId, [CanBeNull] IUser sender,
		                   DateTime sendingTime, [CanBeNull] string payload)
		{
			Id = id;
			BundleId = bundleId;
			Sender = sender;
			SendingTime = sendingTime;
			Payload = payload;
		}

		[NotNull]
		public string Id { get; private set; }

		[NotNull]
		public string BundleId { get; private set; }

		[CanBeNull]
		public IUser Sender { get; private set; }

		public DateTime SendingTime { get; private set; }

		[CanBeNull]
		public string Payload { get; private set; }

		/// <summary>
		/// The sender is nested as its own JSON, or null when the gift has none.
		/// </summary>
		public string ToJSON()
		{
			return new JsonBuilder()
				.Dictionary()
					.Value("id", Id)
					.Value("bundle_id", BundleId)
					.Value("sender", Sender)
					.Value("sending_time", SendingTime)
					.Value("payload", Payload)
				.EndDictionary()
				.ToString();
		}

		public override string ToString()
		{
			return ToJSON();
		}
	}
}
