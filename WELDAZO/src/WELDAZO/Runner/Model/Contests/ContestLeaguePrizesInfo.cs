/*
 * Prize rows per event, league and period, with a lookup that falls back to period -1 rows when a
 * period has none.
 */
using System.Collections.Generic;

namespace WELDAZO.Runner.Model.Contests
{
	public class ContestLeaguePrizesInfo
	{
		public ContestLeaguePrizesInfo()
		{
		}

		public string EventID { get; set; }
		public int LeagueID { get; set; }
		public int Period { get; set; }
		public string MedalID { get; set; }
		public List<int> RewardLots = new List<int>();
	}

	public static class ContestLeaguePrizesInfoExtension
	{
		/// <summary>
		/// Negative periods yield nothing. Exact matches are streamed first, and period -1 rows are
		/// returned only if there are none; e.g. rows for periods 2 and -1 answer period 3 with the
		/// -1 rows. The sequence is lazy and may scan prizes twice.
		/// </summary>
		public static IEnumerable<ContestLeaguePrizesInfo> FindReward(this IEnumerable<ContestLeaguePrizesInfo> prizes, string competitionId, int leagueId, int period)
		{
			if (period < 0)
			{
				yield break;
			}
			var any = false;
			foreach (var p in prizes)
			{
				if (p.EventID == competitionId && p.LeagueID == leagueId && p.Period == period)
				{
					any = true;
					yield return p;
				}
			}
			if (any)
			{
				yield break;
			}
			foreach (var p in prizes)
			{
				if (p.EventID == competitionId && p.LeagueID == leagueId && p.Period == -1)
				{
					yield return p;
				}
			}
		}	
	}


}
