namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// What the player did in a run or in the shop; quests (ProgressPath.Quests) and awards are
	/// counted by it. Each action is a bit of its own: a quest's action mask and the crash checks
	/// test them bitwise.
	/// </summary>
	[System.Flags]
	public enum GameAction
	{
		Collect = 1 << 0,
		Spend = 1 << 1,
		Buy = 1 << 2,
		Use = 1 << 3,
		GetCharacter = 1 << 4,
		Die = 1 << 5,
		Stumble = 1 << 6,
		Jump = 1 << 7,
		JumpOver = 1 << 8,
		SlideUnder = 1 << 9,
		Dodge = 1 << 10,
		Tackle = 1 << 11,
		RedCard = 1 << 12
	}
}
