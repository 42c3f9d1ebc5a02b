using System;
using RalneVan.Impl;

namespace RalneVan.Gifts.Impl
{
	/// <summary>
	/// Whether a gift can be sent to one recipient now, and if not, until when its cooldown runs.
	/// </summary>
	public class RecipientStatusBase
	{
		protected RecipientStatusBase(string userId, bool available, int cooldown, DateTime? cooldownEndingDate)
		{
			UserId = userId;
			Available = available;
			Cooldown = cooldown;
			CooldownEndingDate = cooldownEndingDate;
		}

		public string UserId { get; private set; }

		public bool Available { get; private set; }

		/// <summary>
		/// Cooldown length in seconds.
		/// </summary>
		public int Cooldown { get; private set; }

		public DateTime? CooldownEndingDate { get; private set; }

		public override string ToString()
		{
			return new JsonBuilder()
				.Dictionary()
					.Value("user_id", UserId)
					.Value("available", Available)
					.Value("cooldown", Cooldown)
					.Value("cooldown_ends_at", CooldownEndingDate)
				.EndDictionary()
				.ToString();
		}
	}
}
