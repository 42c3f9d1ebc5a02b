/*
 * Data holders for HUD beating states: a state type with optional params, plus two kinds of
 * params, one for a single score with avatar and online flag, and one for a contest score that
 * adds a starting score, a rank and an int Color.
 */
using UnityEngine;

namespace WELDAZO.Runner.Controllers 
{
	public class HUDBeatingState 
	{
		/// <summary>
		/// Params defaults to null for states that carry no extra data.
		/// </summary>
		public HUDBeatingState(HUDBeatingStateType state, IHUDBeatingStateParams param = null)
		{
			State = state;
			Params = param;
		}
		
		public HUDBeatingStateType State { get; set; }

		public IHUDBeatingStateParams Params { get; set; }
	}

	public class HUDBeatingScoreParams : IHUDBeatingStateParams
	{
		public HUDBeatingScoreParams(uint showingScore, bool online)
		{
			ShowingScore = showingScore;
			Online = online;
		}
		
		/// <summary>
		/// Set only through the constructor.
		/// </summary>
		public uint ShowingScore { get; private set; }
		
		public Texture Avatar { get; set; }

		public bool Online { get; set; }
	}

	public class HUDBeatingContestScoreParams : IHUDBeatingStateParams
	{
		public HUDBeatingContestScoreParams()
		{
		}

		/// <summary>
		/// Copies all six properties; the Avatar texture is shared by reference, not duplicated.
		/// </summary>
		public HUDBeatingContestScoreParams(HUDBeatingContestScoreParams param)
		{
			ShowingScore = param.ShowingScore;
			ShowingScoreFrom = param.ShowingScoreFrom;
			Rank = param.Rank;
			Color = param.Color;
			Online = param.Online;
			Avatar = param.Avatar;
		}

		public uint ShowingScore { get; set; }

		public uint ShowingScoreFrom { get; set; }

		public uint Rank { get; set; }

		public int Color { get; set; }

		public bool Online { get; set; }

		public Texture Avatar { get; set; }
	}
}
