namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// What a friend's gift gives when collected: a reward of the time reward kinds.
	/// </summary>
	public class FriendGift
	{
		public FriendGift(TimeRewardType type, uint amount)
		{
			this.type = type;
			this.amount = amount;
		}

		public readonly TimeRewardType type;
		public readonly uint amount;
	}
}
