/*
 * Stores premier-league prize rows grouped by event id, each covering a place range in one period,
 * and returns the rows for a requested period.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELDAZO.Runner.Model.Contests
{
	public class PremierLeaguePrizes
	{
		public PremierLeaguePrizes()
		{
		}

		/// <summary>
		/// Rows with period -1 are the fallback used when a period has no rows of its own.
		/// </summary>
		public int Period { get; set; }
		public int PlacesFrom { get; set; }
		public int PlacesTo { get; set; }

		public string MedalID { get; set; }
		public List<int> RewardLots = new List<int>();
	}

	public class ContestPremierLeaguePrizesInfo
	{
		private Dictionary<string, List<PremierLeaguePrizes>> _rewardLots = new Dictionary<string, List<PremierLeaguePrizes>>();

		public ContestPremierLeaguePrizesInfo()
		{
		}

		/// <summary>
		/// Returns null for a negative period or an unknown event. Otherwise it returns the
		/// exact-period rows, falling back to the period -1 rows, which can still be an empty list.
		/// </summary>
		public List<PremierLeaguePrizes> GetRewardLots(string eventId, int period)
		{
			if (period >= 0 && _rewardLots.ContainsKey(eventId))
			{
				var ret = _rewardLots[eventId].Where(p => p.Period == period).ToList();
				if (ret.Count == 0)
				{
					ret = _rewardLots[eventId].Where(p => p.Period == -1).ToList();
				}
				return ret;
			}
			return null;
		}

		/// <summary>
		/// Creates the event's list on first use and appends to it, so duplicates are kept in
		/// insertion order.
		/// </summary>
		public void AddRewardLots(string eventId, PremierLeaguePrizes prize)
		{
			if (!_rewardLots.ContainsKey(eventId))
			{
				var list = new List<PremierLeaguePrizes>();
				_rewardLots.Add(eventId, list);
			}
			_rewardLots[eventId].Add(prize);
		}
	}
}
