namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// Run settings shared between the level parts: the LevelMediator copies the level view's
	/// visible cell count here at start, and level generation reads it.
	/// </summary>
	public class Settings : ISettings
	{
		public int VisibleCellsCount { get; set; }
	}
}
