/*
 * Declares the shared run state: pause, running, shop and power-up flags, player position and
 * lane, and per-run score, coins, meters and time. It also holds gifts in a bag, and daily reward,
 * ad and contest data. Almost every member has a setter, so any code holding the interface can
 * change it. Two events carry the new day event bonus and time reward, and their current values
 * can only be read here.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Unity.PlayerPrefsParameters;
using UnityEngine;

namespace WELDAZO.Runner.Model {
	public interface IGameState {
		event Action<IGameState, DayEventBonus> DayEventBonusChanged;
		event Action<IGameState, TimeReward> TimeRewardChanged;
	
	    bool PlayerIsSpawned { get; set; }
        bool IsPaused { get; set; }
        bool IsRunning { get; set; }
		bool IsWaitingForSave { get; set; }
		bool CanRun { get; set; }
        bool IsShieldActive { get; set; }
        bool IsScoreMutiplierUsing { get; set; }
        bool IsCupUsing { get; set; }
        bool IsSuperballUsing { get; set; }
        bool IsGlovesUsing { get; set; }
        bool IsBootsUsing { get; set; }

        // no balls block
        bool TutorialSlowdown { get; set; }

        Vector3 PlayerPosition{ get; set;}


        int RunScore { get; set; }

        int HighScore { get; set; }

        int RunCoins { get; set; }

		uint OverallContestPoints { get; set; }

		float RunMeters { get; set;}

		void AddBagGift(BagGift.BagGift gift);

		/// <summary>
		/// This is only an enumerable, so gifts are added and removed through AddBagGift,
		/// RemoveBagGift and ClearBagGifts.
		/// </summary>
		IEnumerable<BagGift.BagGift> BagGifts { get; }

		void ClearBagGifts();

		void RemoveBagGift(BagGift.BagGift gift);
        /// <summary>
        /// Амount of truntime in seconds. The timer is stopped while the game paused, entered the shop, etc.
        /// </summary>
        float RunTime { get; set; }

        int Retries { get; set; }

        /// <summary>
        /// Базовая скорость начисления очков за ячейку (1 метр пути)
        /// </summary>
        int BasePointsPerCell { get; set; }

        int ScoreMultiplier { get; set; }
        int CoinsMultiplier { get; set; }

        bool InShop { get; set; }

        bool TutorialFinished { get; set; }

        float NothingChanceModifier { get; set; }

        int AllowedCrashes { get; set; }

        bool IsOnScooter { get; set; }

        List<float> ScooterOffPoints { get; set; }

        /// <summary>
        /// Unlike PlayerPosition, the lane has no setter on this interface.
        /// </summary>
        Lane CurrentLane { get; }

        bool IsGrounded { get; set; }

        bool IsRunContestActive { get; set; }

		DateTime ContestPosterShowedDay { get; set; }

		bool ProgressRestored { get; set; }
		
		DayEventBonus CurrDayEventBonus { get; }

		TimeReward CurrTimeReward { get; }
		
		/// <summary>
		/// Returned as a PlayerPrefsParameter wrapper rather than a plain DateTime.
		/// </summary>
		PlayerPrefsParameter<DateTime> LastDailyVideoTime { get; }
		int RewardAdTimesWatched { get; set; }
		DateTime LimitedRewardViewDeadline { get; set; }
    }
}
