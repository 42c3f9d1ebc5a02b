namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Shows, during a run, the friends' scores being beaten.
	/// </summary>
	public interface IBeatingRecordController
	{
		void Init();
	}
}
