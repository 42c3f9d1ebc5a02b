/*
 * A mutable struct of ball inputs. Assigning it copies every field, but the copies still share one
 * InstalledBalls dictionary.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Model.Config;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
	public struct BallsParams
	{
		#region ChangeableVariables

		internal ContentBallsDistributionTable ContentBallsDistributionTable;
		public int PrevCp;
		public int NextCp;
		public int PlayerLevel;
		public float NextTiming;
		public Dictionary<int, int> InstalledBalls;

		#endregion

	}
}
