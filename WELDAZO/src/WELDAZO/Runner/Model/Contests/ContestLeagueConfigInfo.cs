/*
 * Config row linking an event id and a league id to a name key and an integer colour.
 */
namespace WELDAZO.Runner.Model.Contests
{
	public class ContestLeagueConfigInfo
	{
		public ContestLeagueConfigInfo() 
		{
		}

		public string EventID { get; set; }
		public int LeagueID { get; set; }
		public string Name_Key { get; set; }
		public int Color { get; set; }

	}
}
