/*
 * Immutable leaderboard entry holding value, rank, date and player, which subclasses set only
 * through the protected constructor.
 */
using System;
using RalneVan.Users;

namespace RalneVan.Leaderboards.Impl
{
	public class ScoreBase
	{
		protected ScoreBase(float value, long rank, DateTime date, IUser player)
		{
			Value = value;
			Rank = rank;
			Date = date;
			Player = player;
		}

		public IUser Player { get; private set; }
		public float Value { get; private set; }
		public long Rank { get; private set; }
		public DateTime Date { get; private set; }

		public override string ToString()
		{
			// Produces "rank . name [id] value (date)", with the date in the "u" universal
			// sortable pattern; a null player prints <null> in place of the name and id.
			return
				Rank + " . " +
				(Player != null ? Player.Name + " [" + Player.Id + "] " : "<null>") +
				Value + " (" + Date.ToString("u") + ")";
		}
	}
}
