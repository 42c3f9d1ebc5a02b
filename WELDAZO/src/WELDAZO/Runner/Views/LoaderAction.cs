/*
 * Loader stages: shown, content loaded, and hidden again.
 */
namespace WELDAZO.Runner.Views
{
	public enum LoaderAction
	{
		ShowFinished,
		Loaded,
		HideFinished
	}
}
