/*
 * Contest reward that adds a required clover count to the base lot data.
 */
namespace WELDAZO.Runner.Model.Contests
{
	public class ContestCloverRewardInfo : ContestRewardBase
	{
		public ContestCloverRewardInfo()
		{
		}

		public int NeededCloverCount { get; set; }
	}
}
