namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// Chooses which of a power-up's two values an upgrade changes. This matches the Get...Force
	/// and Get...Duration pairs.
	/// </summary>
	public enum ImprovementTarget
	{
		Force,
		Duration
	}
}
