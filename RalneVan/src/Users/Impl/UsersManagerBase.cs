/*
 * Base users manager: subclasses provide RequestUser, and avatar lookups use that request to fill
 * in unknown avatar URLs.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Impl.Users;
using UnityEngine;

namespace RalneVan.Users.Impl
{
	internal abstract class UsersManagerBase : IUsersManager
	{
		private readonly IUsersAvatarsManager _avatarsManager;
		private readonly HashSet<string> _requestedUsersForAvatars = new HashSet<string>();
		
		internal UsersManagerBase(IUsersAvatarsManager avatarsManager)
		{
			Assert.Is(avatarsManager != null);
			_avatarsManager = avatarsManager;
		}

		#region IUsersManager implementation

		public abstract ITask<IUser> RequestUser(string uid, System.Guid? accountId = null);
		
		public Texture2D GetUserAvatar(string uid, Texture2D placeholder = null)
		{
			// The first lookup for an unregistered uid starts one user request; later lookups wait
			// on it instead of issuing duplicates.
			if (!_avatarsManager.IsUserAvatarUrlRegistred(uid) && !_requestedUsersForAvatars.Contains(uid))
			{
				_requestedUsersForAvatars.Add(uid);
				// The uid leaves the pending set whether or not the request succeeded, so a later
				// lookup can try again if the URL is still not registered.
				RequestUser(uid).NotifyWhenFinished(t => _requestedUsersForAvatars.Remove(uid));
			}

			// Returns at once without waiting for the request.
			return _avatarsManager.GetUserAvatar(uid, placeholder);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Subclasses call this with fetched users; a null user is ignored.
		/// </summary>
		protected void RegisterUserAvatar(IUser user)
		{
			if (user != null)
			{
				_avatarsManager.RegisterUserAvatarUrl(user.Id, user.AvatarURL, user.AvatarTimestamp);
			}
		}

		#endregion
	}
}
