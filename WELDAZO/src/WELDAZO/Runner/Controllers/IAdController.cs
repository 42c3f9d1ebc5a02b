using System;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// The earn-coins rewarded video and the main menu interstitial.
	/// </summary>
	public interface IAdController
	{
		event Action<TAdState> EarnCoinsStateChanged;

		bool EarnCoinsAdEnabled { get; }

		bool IsInited { get; }

		TAdState GetEarnCoinsAdState();

		TAdState GetMainMenuAdState();

		void StartCacheVideo();

		void StartShowingEarnCoinsAd();

		void ShowChartboostAd();
	}
}
