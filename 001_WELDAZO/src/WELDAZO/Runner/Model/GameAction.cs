namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// What the player did in a run or in the shop; quests (ProgressPath.Quests) and awards are
	/// counted by it.
	/// </summary>
	public enum GameAction
	{
		Collect,
		Spend,
		Buy,
		Use,
		GetCharacter,
		Die,
		Stumble,
		Jump,
		JumpOver,
		SlideUnder,
		Dodge,
		Tackle,
		RedCard
	}
}
