using System;
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Impl.Users {

	/// <summary>
	/// Boosts loading of avatar textures for specified <see cref="UserAvatarSourceType"/>.
	/// Caches <see cref="Texture2D"/> avatars with <see cref="IUser.Id"/>.
	/// </summary>
	interface IUsersAvatarsManager {
		/// <summary>
		/// Never returns null; the placeholder is given back while no avatar is available.
		/// </summary>
		[NotNull]
		Texture2D GetUserAvatar([NotNull]string uid, Texture2D placeholder);

		/// <summary>
		/// The local user's avatar; it follows the local user registered later, so the uid may be
		/// null before sign-in.
		/// </summary>
		[NotNull]
		Texture2D GetLocalUserAvatar([CanBeNull]string uid, Texture2D placeholder);

		void RegisterUserAvatarUrl([NotNull]string uid, string url, DateTime timestamp);

		/// <summary>
		/// Local user avatars are registered through a separate entry point.
		/// </summary>
		void RegisterLocalUserAvatarUrl([NotNull] string uid, string url, DateTime timestamp);

		/// <summary>
		/// Callers can check this first to avoid registering the same uid twice.
		/// </summary>
		bool IsUserAvatarUrlRegistred([NotNull] string uid);
	}
}
