/*
 * Award tied to a collection id and a box type; its reward level is capped only at Int32.MaxValue.
 */
using System;

namespace WELDAZO.Runner.Model
{
	public class CollectAward : Award
	{
		public CollectAward(Int32[] rewards) : base(rewards)
		{ }

		public String CollectionId { get; set; }

		public BoxType Box { get; set; }

		public enum BoxType { Standart, Gold }

		public override Int32 MaxRewardLevel { get { return Int32.MaxValue; } }
	}
}
