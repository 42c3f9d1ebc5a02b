/*
 * Builds display data for a user, preferring entries in the user's metadata dictionary over the
 * user's own fields. It returns a name (with a guest name generated from the id as a last resort),
 * an avatar URL, and the keys of a nested medals dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVan.Users;
using WELDAZO.Generic.Monads;

namespace WELDAZO.Runner
{
	public static class BratetorUserExtensions
	{
		public const string KName = "username";
		public const string KAvatar = "avatar";
		public const string KMedals = "medals";

		public static string GetName(this IUser user, bool guestName = true )
		{
			// The metadata "username" entry wins over user.Name. If both are empty and guestName
			// is true, a guest name is built from the id.
			var name = MaybeObjects.Return(user.Metadata, x => x.ContainsKey(KName) ? x[KName].ToString() : null);
			if (String.IsNullOrEmpty(name))
			{
				name = user.Name;
				if (String.IsNullOrEmpty(name) && guestName)
				{
					name = GuestName(user.Id);
				}
			}
			return MaybeObjects.Return(name, x => x.Replace('\n', ' '));
		}

		public static string GetAvatarURL(this IUser user)
		{
			var av = MaybeObjects.Return(user.Metadata, x => x.ContainsKey(KAvatar) ? x[KAvatar].ToString() : null);
			if (String.IsNullOrEmpty(av))
			{
				av = user.AvatarURL;
			}
			return av;
		}

		public static string GuestName(string uid)
		{
			// uid must parse as a Guid. Its first two bytes form a number from 0 to 65535, padded
			// to five digits: bytes 0x34 and 0x12 give 4660, shown as 04660.
			var bytes = new Guid(uid).ToByteArray();
			var n = (bytes[0] | (bytes[1]<<8));
			return Localization.Get("GUEST") + n.ToString("D5");
		}

		public static IEnumerable<string> GetMedals(this IUser user)
		{
			object medals;
			if (user.Metadata != null && user.Metadata.TryGetValue(KMedals, out medals))
			{
				var dict = medals as IDictionary<string, object>;
				if (dict != null)
				{
					return dict.Keys;
				}
			}
			return Enumerable.Empty<string>();
		}
	}
}
