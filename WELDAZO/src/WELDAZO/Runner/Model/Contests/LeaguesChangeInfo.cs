namespace WELDAZO.Runner.Model.Contests
{
	/// <summary>
	/// What LeaguesChangeSignal carries; the view is chosen by the concrete type.
	/// </summary>
	public abstract class LeaguesChangeInfo
	{
	}
}
