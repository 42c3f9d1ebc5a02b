/*
 * Requests users by non-null id as tasks and returns avatar textures, with an optional
 * placeholder.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace RalneVan.Users {
	/// <summary>
	/// Factory for getting users.
	/// </summary>
	public interface IUsersManager {

		ITask<IUser> RequestUser([NotNull]string uid, System.Guid? accountId = null);

		Texture2D GetUserAvatar([NotNull]string uid, Texture2D placeholder = null);
	}
}
