using System;
using JetBrains.Annotations;
using RalneVan.Impl;
using UnityEngine;

namespace RalneVan.Users {
	/// <summary>
	/// User model. Most info is synchronized. Events allow to monitor updates.
	/// It is guaranteed that the session user is always online.
	/// </summary>
	public interface IUser :
		IJsonable {

		/// <summary>
		/// The same id is used as the uid when looking up avatars.
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Not guaranteed to be present.
		/// </summary>
		[CanBeNull]
		string Name { get; }

		/// <summary>
		/// Useful dictionary of custom data. Represents json value of metadata attribute.
		/// </summary>
		IMetadata Metadata { get; }

		/// <summary>
		/// The time the user was last seen online.
		/// </summary>
		DateTime LastSeenAt { get; }

		/// <summary>
		/// Url to avatar image.
		/// </summary>
		[CanBeNull]
		string AvatarURL { get; }

		/// <summary>
		/// Changes whenever AvatarURL changes, which tells cached avatars apart.
		/// </summary>
		DateTime AvatarTimestamp { get; }

		/// <summary>
		/// User traits changed event.
		/// </summary>
		event Action<IUser> Updated;

		/// <summary>
		/// Tries to return loaded avatar or returns placeholder.
		/// </summary>
		Texture2D GetAvatar(Texture2D placeholder = null);
	}
}
