/*
 * Stands in for a social platform inside the editor. Every report and every platform
 * authentication succeeds at once without any network call, while the local user has a fixed name
 * and never becomes authenticated itself.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace WELDAZO.Runner.Social
{
	public partial class EditorSocialPlatform : ISocialPlatform
	{
		public class EditorLocalUser : IUserProfile, ILocalUser
		{
			public string userName
			{
				get
				{
					return "John Doe";
				}
			}

			public string id { get; set; }

			public bool isFriend { get; set; }

			public UserState state { get; set; }

			public Texture2D image { get; set; }

			public void Authenticate(Action<bool> callback)
			{
				this.authenticated = false;
				callback.Dispatch(this.authenticated);
			}

			public void LoadFriends(Action<bool> callback)
			{
			}

			public IUserProfile[] friends { get; set; }

			public bool authenticated { get; set; }

			public bool underage { get; set; }
		}

		public ILocalUser localUser { get; private set; }

		public EditorSocialPlatform()
		{
			this.localUser = new EditorLocalUser();
		}

		/// <summary>
		/// The user argument is ignored. The stored local user is authenticated with a null
		/// callback, which leaves it unauthenticated, yet the caller is told true.
		/// </summary>
		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			this.localUser.Authenticate(null);
			callback.Dispatch(true);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			callback.Dispatch(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			callback.Dispatch(true);
		}
	}
}
