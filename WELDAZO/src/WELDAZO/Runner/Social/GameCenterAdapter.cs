/*
 * Sends achievement progress and scores to native iOS Game Center code and routes each native
 * completion back to the caller's handler. Each request takes the next id from a static counter
 * and stores its handler under that id. The native side then calls the static OnReportComplete
 * with that id, which removes the entry and invokes the handler.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WELDAZO.Generic.Extensions;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

namespace WELDAZO.Runner.Social
{
	public class GameCenterAdapter
	{
		/// <summary>
		/// __Internal binds to native code linked into the app binary rather than to a separate
		/// library.
		/// </summary>
		[DllImport("__Internal", EntryPoint = "TMReportAchievement")]
		private static extern void TMReportAchievement(string achievementID, float progress, bool showsCompletionBanner, int reqId, ReportCallback callback);

		[DllImport("__Internal", EntryPoint = "TMReportScore")]
		private static extern void TMReportScore(string leaderboardID, Int64 score, int reqId, ReportCallback callback);

		private static int _reportId = 0;
		private delegate void ReportCallback(int reqId, bool success);
		private static readonly Dictionary<int, Action<bool>> _reportCallbacks = new Dictionary<int, Action<bool>>();

		public static void ReportProgress(string achievementId, double progress, Action<bool> completitionHandler)
		{
			// Post-increment, so the first request uses id 0 and the next uses 1.
			int reqId = _reportId++;
			_reportCallbacks[reqId] = completitionHandler;

			TMReportAchievement(achievementId, (float)progress, true, reqId, OnReportComplete);
		}

		public static void ReportScore(Int64 score, string leaderboardId, Action<bool> completitionHandler)
		{
			int reqId = _reportId++;
			_reportCallbacks[reqId] = completitionHandler;

			TMReportScore(leaderboardId, score, reqId, OnReportComplete);
		}

		public static void ResetAchievements(Action<bool> completitionHandler)
		{
			GameCenterPlatform.ResetAllAchievements((bool success) => {
				completitionHandler.Dispatch(success);
			});
		}

		/// <summary>
		/// The attribute lets this AOT-compiled static method be passed to native code as a
		/// callback. Ids with no stored handler are ignored, so each handler runs at most once.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(ReportCallback))]
		private static void OnReportComplete(int reqId, bool success)
		{
			Action<bool> completitionHandler;
			if (_reportCallbacks.TryGetValue(reqId, out completitionHandler))
			{
				_reportCallbacks.Remove(reqId);
				completitionHandler.Dispatch(success);
			}
		}
	}
}
