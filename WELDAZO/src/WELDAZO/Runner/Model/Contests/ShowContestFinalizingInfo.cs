/*
 * Adds no members to LeaguesChangeInfo; only its type sets it apart.
 */
using UnityEngine;

namespace WELDAZO.Runner.Model.Contests
{
	public class ShowContestFinalizingInfo : LeaguesChangeInfo
	{
		public ShowContestFinalizingInfo()
		{
		}
	}
}
