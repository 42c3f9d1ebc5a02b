/*
 * Wraps an event name string. The constructor stores its argument unchanged.
 */
namespace WELDAZO.Runner.Views.Params {
	public class GameEventParams
	{
		public string EventName { get; set; }

		public GameEventParams (string data)
		{
			EventName = data;
		}
	}
}
