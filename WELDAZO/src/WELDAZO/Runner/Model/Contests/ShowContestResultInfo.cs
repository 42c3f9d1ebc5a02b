/*
 * Extends LeaguesChangeInfo with the player's rank and name, the previous and current league
 * colour, and the current league name.
 */
using UnityEngine;

namespace WELDAZO.Runner.Model.Contests
{
	public class ShowContestResultInfo : LeaguesChangeInfo
	{
		public long PlayerRank;
		public string PlayerName;
		public int PrevColor;
		public int CurrColor;
		public string CurrName;
		public ShowContestResultInfo()
		{
		}
	}
}
