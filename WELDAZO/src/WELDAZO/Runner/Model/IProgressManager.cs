/*
 * Contract for player progression: quests grouped into missions under a rank, powerup upgrade
 * grades that set each powerup's duration and force, and saving and loading of that state. Changes
 * are announced through events, most of which carry an integer id, and a cloud save snapshot can
 * be taken.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;

namespace WELDAZO.Runner.Model
{
	public interface IProgressManager : IConfigurable
	{
		event Action<int> MissionCompleted;
		event Action<int> NewQuest;
		event Action<int> QuestCompleted;
		event Action NewMissionAvailable;
		List<int> CurrentQuestIds { get; }
		Quest[] CurrentQuests { get; }
		int CurrentRank { get; set; }
		bool HasCrashes { get; set; }
		int NextMissionMultiplier { get; }
		PowerupImprovementKey[] PowerupGrades { get; }
		/// <summary>
		/// Completes the quest with this id; the flag selects whether a switch to the next mission
		/// is attempted.
		/// </summary>
		void AccomplishQuest(int id, bool trySwitchMission);
		/// <summary>
		/// Limit, current and previous values exist for both targets, durations as ints and forces
		/// as floats.
		/// </summary>
		int GetLimitPowerupDuration(PowerupType powerupType);
		float GetLimitPowerupForce(PowerupType powerupType);
		int GetPowerupDuration(PowerupType powerupType);
		float GetPowerupForce(PowerupType powerupType);
		int GetPrevPowerupDuration(PowerupType powerupType);
		float GetPrevPowerupForce(PowerupType powerupType);
		int GetQuestNumberInMissionById(int questId);
		bool HasQuest(int id);
		void Init();
		void ResetOnOneRunQuests();
		void SaveData();
		bool TryToSwitchToNextRank();
		void UpdatePowerup(string improvementId);
		void ShowNextQuests(int count);
		string GetPowerupImprKey(PowerupType type, ImprovementTarget target);
		void LoadData();
		CloudSaveController.ProgressSave GetSave();
		int GetPowerupGrade(PowerupType type, ImprovementTarget target);
	}
}
