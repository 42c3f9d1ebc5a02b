/*
 * Base for a single leaderboard entry whose values are set by derived types through protected
 * setters; the protected constructor allows creation only through a subclass.
 */
using System;

namespace RalneVan.Impl.Leaderboards
{
	public class ScoreBase
	{
		// Properties: new
		public string Player { get; protected set; }
		public string PlayerUid { get; protected set; }
		public float Value { get; protected set; }
		public long Rank { get; protected set; }
		public DateTime Date { get; protected set; }
		public string AvatarURL { get; protected set; }
		public DateTime AvatarTimestamp { get; protected set; }

		// C-tor
		protected ScoreBase()
		{
		}

		public override string ToString()
		{
			// Rank 3 with value 1250 gives "3 . name [uid] 1250 (...)". Date is written in the "u"
			// pattern exactly as stored, without UTC conversion.
			return Rank + " . " + Player + " [" + PlayerUid + "] " + Value + " (" + Date.ToString("u") + ")";
		}
	}
}
