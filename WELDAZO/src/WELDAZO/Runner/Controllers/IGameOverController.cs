namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// What follows the end of a run.
	/// </summary>
	public interface IGameOverController
	{
		void Init();
	}
}
