namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Continues a run after a crash, for a price.
	/// </summary>
	public interface IContinuationController
	{
		void Try(int retryCost);
	}
}
