/*
 * Gives callers one stable IUser reference whose inner user can be swapped, and announces each
 * swap through the Updated event.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using RalneVan.Impl;

namespace RalneVan.Users.Impl
{
	internal sealed class UserProxy : IJsonable, IUser
	{
		private IUser _user;
		
		public UserProxy([NotNull] IUser user)
		{
			Assert.Is(user != null, "user is null!");
			_user = user;
		}
		
		public event Action<IUser> Updated;
		
		public void Update([NotNull] IUser user)
		{
			Assert.Is(user != null, "user is null on update!");
			// Only the same user may be swapped in; a different Id fails this assertion.
			Assert.Is(user.Id == Id, "user id mismatch on update! (" + user.Id + "!=" + Id + ")");

			// Equals forwards to the inner user, so an identical update leaves the inner user
			// unchanged and raises no event.
			if (!Equals(user))
			{
				_user = user;
				// Copying the handler first means that if the last subscriber leaves between the
				// check and the call, the call still has a handler and does not hit null.
				Action<IUser> updated = Updated;
				if (updated != null)
				{
					// Listeners get the proxy rather than the new inner user, so any reference
					// they hold stays the live object.
					updated((IUser) this);
				}
			}
		}
		
		#region IUser implementation

		public string Id { get { return _user.Id; } }
		public string Name { get { return _user.Name; } }
		public DateTime LastSeenAt { get { return _user.LastSeenAt; } }
		public string AvatarURL { get { return _user.AvatarURL; } }
		public DateTime AvatarTimestamp { get { return _user.AvatarTimestamp; } }
		public IMetadata Metadata { get { return _user.Metadata; } }

		#endregion
		
		#region Overrides

		public Texture2D GetAvatar(Texture2D placeholder)
		{
			return _user.GetAvatar(placeholder);
		}

		public string ToJSON()
		{
			return _user.ToJSON();
		}

		public override string ToString()
		{
			return _user.ToString();
		}
		
		public override bool Equals(object u)
		{
			// Comparison is by the wrapped user's fields, so a proxy equals a plain user holding
			// the same data.
			return _user.Equals(u);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		#endregion
	}
}
