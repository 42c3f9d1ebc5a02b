/*
 * When the league view starts showing, this mediator finds the current contest league, works out a
 * league color, turns the player's contest rates and optional top rates into rating records, and
 * hands them to the view with the rank and score the run started from. Cancelling the view
 * dispatches the signal that moves on to the next after-run screen.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using RalneVan.Leaderboards;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Views;
using static RalneVan.SdkMain;

namespace WELDAZO.Runner.Mediators
{
	public class GameOverLeagueMediator : FocusableUiViewMediator<GameOverLeagueView>
	{
		[Inject]
		public NextAfterRunViewSignal NextGameOverView { private get; set; }
		
		[Inject]
		public GameOverLeagueController GameOverLeague { private get; set; }

		[Inject]
		public ContestController Contest { private get; set; }

		[Inject]
		public ILeaderboardController Leaderboard { private get; set; }

		protected override void OnViewCanceled()
		{
			NextGameOverView.Dispatch();
		}

		public override void OnRegister()
		{
			base.OnRegister();
			
			View.StartShow += OnStartShowing;
		}

		public override void OnRemove()
		{
			base.OnRemove();

			View.StartShow -= OnStartShowing;
		}

		private void OnStartShowing()
		{
			int currentLeagueColor = 0;
			// The color comes from each league flagged current: league 0 gives its own color, any
			// other gives the color of the next key, falling back to league 0 when that key is
			// absent. For example, with leagues 0..2 and league 2 current, key 3 is missing, so
			// league 0's color is used. When several are current, the last one enumerated wins;
			// when none is, the color stays 0.
			foreach (var ci in Contest.LeaguesInfo)
			{
				if (ci.Value.Current)
				{
					if (ci.Key == 0)
					{
						currentLeagueColor = ci.Value.Color;
					}
					else
					{
						ContestLeagueInfo nextLeague;
						if (!Contest.LeaguesInfo.TryGetValue(ci.Key + 1, out nextLeague))
							Contest.LeaguesInfo.TryGetValue(0, out nextLeague);

						if (nextLeague != null)
							currentLeagueColor = nextLeague.Color;
					}
				}
			}
			// Wrapping each pair in a nullable lets LastOrDefault return null when no league is
			// current, rather than a default pair that would look like key 0. With no current
			// league, league 0 is used instead, and without a league 0 the view is not set up at
			// all.
			KeyValuePair<int, ContestLeagueInfo>? current = Contest.LeaguesInfo.Where(p => p.Value.Current).Select(p => (KeyValuePair<int, ContestLeagueInfo>?)p).LastOrDefault();
			if (!current.HasValue)
			{
				ContestLeagueInfo league0;
				if (!Contest.LeaguesInfo.TryGetValue(0, out league0))
					return;

				current = new KeyValuePair<int, ContestLeagueInfo>(0, league0);
			}
			
			var reachability = Reachability.IsBratetorReachable();

			var ratesList = Leaderboard.PlayerContestRates.Select(s => Leaderboard.ToRatingPlaceRecord(s, reachability, View.DefaultAvatar)).ToList();
			List<RatingPlaceRecordInfo> topList = null;
			// The top list stays null when the controller has no top rates, and the view receives
			// that null.
			if (Leaderboard.PlayerContestTopRates != null)
				topList = Leaderboard.PlayerContestTopRates.Select(s => Leaderboard.ToRatingPlaceRecord(s, reachability, View.DefaultAvatar)).ToList();

			View.Setup(current.Value.Value, ratesList, topList, (int) GameOverLeague.StartRunRank, (int) GameOverLeague.StartRunScore, currentLeagueColor);
		}
	}
}
