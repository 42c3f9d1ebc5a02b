/*
 * Base for contest rewards, holding a lot id and a ShopLot reference.
 */
namespace WELDAZO.Runner.Model.Contests
{
	public class ContestRewardBase
	{
		public ContestRewardBase()
		{
		}

		public int LotId { get; set; }

		public ShopLot Lot { get; set; }
	}
}
