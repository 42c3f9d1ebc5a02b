/*
 * Base user record built from raw fields, with metadata text wrapped in a Metadata object, and
 * serialized back to JSON.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Object = System.Object;

namespace RalneVan.Users.Impl
{
	internal class UserBase
	{
		#region Constants & fields

		/// <summary>
		/// Key names written by ToJSON, one per property.
		/// </summary>
		protected const string kId = "uid";
		protected const string kName = "username";
		protected const string kLastSeenAt = "last_seen_at";

		protected const string kAvatarURL = "avatar_url";
		protected const string kAvatarTimestamp = "avatar_updated_at";
		protected const string kMetadata = "metadata";

		#endregion

		#region Contructors

		public UserBase(
			[NotNull] string id,
			string name,
			DateTime lastSeenAt,
			string avatarUrl,
			DateTime avatarTimestamp,
			string metadata
			)
		{
			Id = id;
			Name = name;
			LastSeenAt = lastSeenAt;
			AvatarURL = avatarUrl;
			AvatarTimestamp = avatarTimestamp;
			// The metadata string is turned into a Metadata object here, so Metadata is never
			// null, whatever string is passed.
			Metadata = new Metadata(metadata);
		}
		
		#endregion
		
		#region IUser properties
		
		public string Id { get; private set; }
		public string Name { get; private set; }
		public DateTime LastSeenAt { get; private set; }
		public string AvatarURL { get; private set; }
		public DateTime AvatarTimestamp { get; private set; }
		public IMetadata Metadata { get; private set; }

		#endregion

		#region Serialization

		public string ToJSON()
		{
			// Metadata is serialized by its own JsonBuilder, and the resulting text is written
			// under the metadata key in place of an inline object.
			return new RalneVan.Impl.JsonBuilder()
				.Dictionary()
					.Value(kId, Id)
					.Value(kName, Name)
					.Value(kLastSeenAt, LastSeenAt)
					
					.Value(kAvatarURL, AvatarURL)
					.Value(kAvatarTimestamp, AvatarTimestamp)
					
					.Value(kMetadata, new RalneVan.Impl.JsonBuilder(Metadata).ToString())
				.EndDictionary()
				.ToString();
		}
		
		#endregion
		
		#region Overrides

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Equality holds against any IUser, not only UserBase, when every property matches;
			// Metadata goes through static Equals, so two null values count as equal.
			IUser other = obj as IUser;
			
			return
				other != null &&
				Id == other.Id &&
				Name == other.Name &&
				LastSeenAt == other.LastSeenAt &&
				AvatarURL == other.AvatarURL &&
				AvatarTimestamp == other.AvatarTimestamp &&
				Equals(Metadata, other.Metadata)
				;
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		public override string ToString()
		{
			// ToString returns the JSON form, so logging a user prints every field, metadata
			// included.
			return ToJSON();
		}
		#endregion
	}
}
