/*
 * Holds one leaderboard score as settable properties so that a deserializer can fill it in field
 * by field and expose it through IScore. The player-related values live in a PlayerInfo that the
 * constructor creates.
 */
using RalneVan.Leaderboards;
using RalneVan.Users;
using System;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// A mutable version of <see cref="LeaderboardEntry"/> suitable for deserialization.
	/// </summary> 
	class MutableLeaderboardEntry : IScore
	{
		// Private constructor fields.
		private readonly Model.PlayerInfo _player;
		#region Properties
		public long Rank { get; set; }
		public DateTime Date { get; set; }
		public float Value { get; set; }
		public bool IsPlayer { get; set; }
		public IUser Player { get { return _player; } }
		public Func<Texture> AvatarSource { get; set; }

		/// <summary>
		/// These properties forward to the owned PlayerInfo, which is also what Player returns as
		/// an IUser, so setting them changes the data that Player exposes.
		/// </summary>
		public string PlayerUid {
			get { return _player.Id; }
			set { _player.Id = value; }
		}
		public string PlayerName {
			get { return _player.Name; }
			set { _player.Name = value; }
		}
		public string AvatarURL {
			get { return _player.AvatarURL; }
			set { _player.AvatarURL = value; }
		}
		public DateTime AvatarTimestamp {
			get { return _player.AvatarTimestamp; }
			set { _player.AvatarTimestamp = value; }
		}
		#endregion // Properties

		// Constructors.
		public MutableLeaderboardEntry() {
			_player = new Model.PlayerInfo();
		}
	}
}
