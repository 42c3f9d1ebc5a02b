/*
 * Holds one setting, the count of visible level cells.
 */
namespace WELDAZO.Runner.Model
{
	public interface ISettings
	{
		int VisibleCellsCount { get; set; }
	}
}
