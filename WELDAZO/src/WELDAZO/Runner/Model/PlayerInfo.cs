/*
 * Holds one player's profile behind IUser. It is either copied from another IUser together with an
 * avatar texture and a medal list, or left empty by the parameterless constructor.
 */
using RalneVan.Users;
using System;
using System.Collections.Generic;
using RalneVan.Impl;
using WELDAZO.Runner.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Model
{
	public class PlayerInfo : IUser, IJsonable
	{
		public event Action<IUser> Updated;

		public PlayerInfo()
		{
			// Medals start as an empty array rather than null; the setter, however, accepts null.
			_medals = new string[0];
		}

		public PlayerInfo(IUser player, Texture2D avatar, IEnumerable<string> medals)
		{
			// AvatarTimestamp is not taken from the source player and stays at its default value.
			AvatarURL = player.GetAvatarURL();
			Name = player.GetName(true);
			Id = player.Id;
			Avatar = avatar;
			LastSeenAt = player.LastSeenAt;
			Metadata = player.Metadata; 
			// A null medal list becomes an empty array.
			_medals = medals ?? new string[0];
		}

		public string Id { get; set; }
		public string Name { get; set; }
		public DateTime LastSeenAt { get; set; }
		public string AvatarURL { get; set; }
		public DateTime AvatarTimestamp { get; set; }
		public Texture2D Avatar { get; set; }

		private IEnumerable<string> _medals;

		public IEnumerable<string> Medals
		{
			get { return _medals; }
			set { _medals = value; }
		}
		
		public Texture2D GetAvatar(Texture2D placeholder = null)
		{
			return Avatar;
		}

		#region Implementation of IUser

		public IMetadata Metadata { get; private set; }

		#endregion

        public string ToJSON()
        {
            return "PlayerInfo";
        }
	}
}
