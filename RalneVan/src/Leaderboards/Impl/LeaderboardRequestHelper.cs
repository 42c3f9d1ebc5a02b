/*
 * Wraps a leaderboard operation in a task that first makes sure the leaderboard is known.
 * StartTask looks up the id in the manager. If it is missing, it requests the account's
 * leaderboards once and looks again; a second miss fails the task with a not-found message. Once
 * the leaderboard is found, the supplied action runs on it, and its success or error message
 * becomes this task's outcome. The generic class follows the same path and also passes on the
 * action's result.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Accounts;
using RalneVan.Impl;

namespace RalneVan.Leaderboards.Impl
{
	internal class LeaderboardRequestHelper : TaskBase
	{
		private readonly ILeaderboardManager _manager;

		private readonly string _leaderboardId;

		private readonly IAccount _account;

		public Func<ILeaderboard, ITask> _action;

		/// <summary>
		/// The account is used only when the leaderboard is not yet known and must be requested.
		/// </summary>
		public LeaderboardRequestHelper([NotNull] ILeaderboardManager manager, [NotNull] string leaderboardId, [NotNull] IAccount account, [NotNull] Func<ILeaderboard, ITask> action)
		{
			Assert.Is(leaderboardId != null);
			Assert.Is(manager != null);
			Assert.Is(action != null);
			Assert.Is(account != null);

			_manager = manager;
			_leaderboardId = leaderboardId;
			_action = action;

			_account = account;
		}

		protected override void StartTask()
		{
			var leaderboard = _manager.GetLeaderboardById(_leaderboardId);
			if (leaderboard == null)
			{
				// if not, request one and try again
				_manager.RequestLeaderboards(_account.Id).NotifyWhenFinished(delegate(ITask<IEnumerable<ILeaderboard>> t)
				{
					// The lookup is retried only after a successful request; a failed request
					// passes its error on without a retry.
					if (t.Success)
					{
						StartAction(_manager.GetLeaderboardById(_leaderboardId));
					}
					else
					{
						Finish(false, t.ErrorMessage);
					}
				});
			}
			else
			{
				StartAction(leaderboard);
			}
		}

		private void StartAction(ILeaderboard leaderboard)
		{
			// Null here means the lookup missed even after the leaderboards were requested.
			if (leaderboard == null)
			{
				Finish(false, "Leaderboard '" + _leaderboardId +"' not found on server");
			}
			else
			{
				_action(leaderboard).NotifyWhenFinished(delegate(ITask t)
				{
					if (t.Success)
					{
						FinishSuccessfully();
					}
					else
					{
						Finish(false, t.ErrorMessage);
					}
				});
			}
		}

		public override string ToString()
		{
			return base.ToString() + " with action " + _action;
		}
	}

	internal class LeaderboardRequestHelper<TResult> : TaskBase<TResult> where TResult : class
	{
		private readonly ILeaderboardManager _manager;

		private readonly string _leaderboardId;

		private readonly IAccount _account;

		public Func<ILeaderboard, ITask<TResult>> _action;

		public LeaderboardRequestHelper([NotNull] ILeaderboardManager manager, [NotNull] string leaderboardId, IAccount account, [NotNull] Func<ILeaderboard, ITask<TResult>> action)
		{
			Assert.Is(leaderboardId != null);
			Assert.Is(manager != null);
			Assert.Is(action != null);
			
			_manager = manager;
			_leaderboardId = leaderboardId;
			_action = action;

			_account = account;
		}

		protected override void StartTask()
		{
			var leaderboard = _manager.GetLeaderboardById(_leaderboardId);
			if (leaderboard == null)
			{
				// if not, request one and try again
				_manager.RequestLeaderboards(_account.Id).NotifyWhenFinished(delegate(ITask<IEnumerable<ILeaderboard>> t)
				{
					if (t.Success)
					{
						StartAction(_manager.GetLeaderboardById(_leaderboardId));
					}
					else
					{
						Finish(false, t.ErrorMessage);
					}
				});
			}
			else
			{
				StartAction(leaderboard);
			}
		}

		private void StartAction(ILeaderboard leaderboard)
		{
			if (leaderboard == null)
			{
				Finish(false, "Leaderboard '" + _leaderboardId +"' not found on server");
			}
			else
			{
				_action(leaderboard).NotifyWhenFinished(delegate(ITask<TResult> t)
				{
					if (t.Success)
					{
						// The action's result is passed through unchanged as this task's result.
						FinishSuccessfully(t.Result);
					}
					else
					{
						Finish(false, t.ErrorMessage);
					}
				});
			}
		}

		public override string ToString()
		{
			return base.ToString() + " with action " + _action;
		}
	}
}
