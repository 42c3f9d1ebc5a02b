/*
 * A leaderboard entry that pairs a rank and an online flag with a wrapped PlayerInfo. The name,
 * id, avatar, timestamps and medals all read and write through to that PlayerInfo.
 */
using System;
using System.Collections.Generic;
using RalneVan.Leaderboards;
using RalneVan.Users;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
	public class PlayerRatingInfo
	{
		private PlayerInfo _player;

        /// <summary>
        /// Used by subclasses; the entry starts with an empty PlayerInfo and rank 0.
        /// </summary>
        protected PlayerRatingInfo()
        {
            _player = new PlayerInfo();
        }

        public PlayerRatingInfo(IScore score, Texture2D avatar, IEnumerable<string> medals)
		{
            _player = new PlayerInfo(score.Player, avatar, medals);
			Rank = score.Rank;
		}

		public bool Online { get; set; }

		public DateTime PlayerLastSeenAt
		{
			get { return _player.LastSeenAt; }
			set { _player.LastSeenAt = value; }
		}

		public string PlayerName
		{
			get { return _player.Name; }
			set { _player.Name = value; }
		}

		public IUser Player
		{
			get { return _player; }
		}

		public string PlayerUid
		{
			get { return _player.Id; }
			set { _player.Id = value; }
		}

		public Texture2D Avatar
		{
			get { return _player.Avatar; }
			set { _player.Avatar = value; }
		}

		public string AvatarURL
		{
			get { return _player.AvatarURL; }
			set { _player.AvatarURL = value; }
		}

		public DateTime AvatarTimestamp
		{
			get { return _player.AvatarTimestamp; }
			set { _player.AvatarTimestamp = value; }
		}

		public IEnumerable<string> Medals
		{
			get { return _player.Medals; }
			set { _player.Medals = value; }
		}

		public long Rank { get; set; }

		/// <summary>
		/// Builds a new PlayerInfo instead of changing the current one, so references obtained
		/// earlier from Player keep the old data. Online is not copied, and AvatarTimestamp returns
		/// to its default value.
		/// </summary>
		public void SetNewValues(PlayerRatingInfo other)
		{
			_player = new PlayerInfo(other.Player, other.Avatar, other.Medals);
			Rank = other.Rank;
		}
	}
}
