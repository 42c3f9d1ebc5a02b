namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Where the player finished a contest period: the league (0 is the premier league), the
	/// rank in it and the score. Ranks start at 1, so a result with no rank is Empty and is false
	/// when tested as a bool.
	/// </summary>
	public struct LeagueResult
	{
		public static readonly LeagueResult Empty = new LeagueResult();

		public LeagueResult(int leagueId, long rank, float score)
			: this()
		{
			LeagueId = leagueId;
			Rank = (int)rank;
			Score = (int)score;
		}

		public int LeagueId { get; private set; }

		public int Rank { get; private set; }

		public int Score { get; private set; }

		public static implicit operator bool(LeagueResult result)
		{
			return result.Rank > 0;
		}

		public static bool operator ==(LeagueResult a, LeagueResult b)
		{
			return a.LeagueId == b.LeagueId && a.Rank == b.Rank && a.Score == b.Score;
		}

		public static bool operator !=(LeagueResult a, LeagueResult b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is LeagueResult && this == (LeagueResult)obj;
		}

		public override int GetHashCode()
		{
			return (LeagueId * 397 ^ Rank) * 397 ^ Score;
		}
	}
}
