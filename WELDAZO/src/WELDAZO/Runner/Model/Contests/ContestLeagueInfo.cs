/*
 * State of one contest league: id, name and colour, whether it is finished or current, the winning
 * position range, timing, reward lots and whether the reward was received.
 */
using System;
using System.Collections.Generic;

namespace WELDAZO.Runner.Model.Contests
{
	public class ContestLeagueInfo
	{
		public ContestLeagueInfo()
		{
		}

		public int ID { get; set; }
		public string Name { get; set; }
		public int Color { get; set; }

		public bool Finished { get; set; }

		public int FinishedRank { get; set; }

		public bool Current { get; set; }

		public int PosToWinFrom { get; set; }

		public int PosToWinTo { get; set; }

		public DateTime? EndingDate { get; set; }

		public int RemainingTime { get; set; }

		public List<ShopLot> RewardLots { get; set; }

		public bool RewardReceived { get; set; }
	}
}
