/*
 * Award with a condition, per-level target counts and flags controlling progress and claiming.
 */
using System;

namespace WELDAZO.Runner.Model
{
	public class CommonAward : Award
	{
		public CommonAward(Int32[] rewards) : base(rewards)
		{ }

		public String DescriptionKey { get; set; }

		public AwardCondition Condition { get; set; }

		public Int32[] ConditionCount { get; set; }

		public Boolean FacebookNeeded { get; set; }

		public Boolean NoPartialProgress { get; set; }

		public Boolean ResetProgressAfterClaim { get; set; }

		/// <summary>
		/// Progress past the last level uses the last count. A count of 5 or more picks "_3", 2–4
		/// picks "_2", and anything else "_1". With ConditionCount {1, 3, 10}, progress 7 reads 10
		/// and returns DescriptionKey + "_3".
		/// </summary>
		public string GetPluralDescriptionKey(Int32 progress)
		{
			if (progress >= ConditionCount.Length) 
			{
				progress = ConditionCount.Length - 1;
			}
			if (ConditionCount[progress] >= 5) 
			{
				return DescriptionKey + "_3";
			}
			if (ConditionCount[progress] >= 2) 
			{
				return DescriptionKey + "_2";
			}
			return DescriptionKey + "_1";
		}
	}
}
