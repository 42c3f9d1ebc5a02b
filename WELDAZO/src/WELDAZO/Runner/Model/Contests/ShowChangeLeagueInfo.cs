/*
 * Extends LeaguesChangeInfo with the previous and current league colour and name.
 */
using UnityEngine;

namespace WELDAZO.Runner.Model.Contests
{
	public class ShowChangeLeagueInfo : LeaguesChangeInfo
	{
		public int PrevColor;
		public string PrevName;
		public int CurrColor;
		public string CurrName;
		public ShowChangeLeagueInfo()
		{
		}
	}
}
