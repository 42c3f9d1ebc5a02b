/*
 * One contest week: its number, its ending date and whether a prize claim is needed.
 */
using System;

namespace WELDAZO.Runner.Model.Contests
{
	public class ContestWeekInfo
	{
		public ContestWeekInfo()
		{
		}

		public int Number { get; set; }

		public DateTime EndingDate { get; set; }

		public bool ClaimPrizeNeed { get; set; }
	}
}
