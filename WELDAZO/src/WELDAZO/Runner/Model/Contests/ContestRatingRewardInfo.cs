/*
 * Contest reward for ranks from StartRank to EndRank, with a real prize given by type, id and
 * object.
 */
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Model.Contests
{
	public class ContestRatingRewardInfo : ContestRewardBase
	{
		public ContestRatingRewardInfo()
		{
		}

		public long StartRank { get; set; }

		public long EndRank { get; set; }

		public RealPrizeType RealPrizeType { get; set; }

		public int RealPrizeId { get; set; }

		public RealPrize RealPrize { get; set; }
	}
}
