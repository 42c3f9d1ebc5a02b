/*
 * Declares the player's inventory: consumable counts, coins and score, and owned and selected
 * characters, scooters and uniforms. It also tracks clovers and rewards per contest, award
 * progress and collection items. Six events let listeners react to general changes, item spending,
 * new characters, collection items and contest data. Collections, contests and awards each have a
 * Form...Save method that builds a string from a dictionary and a Parse...Save method that builds
 * a dictionary from a string.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Level;
using System;
using WELDAZO.Runner.Controllers;
using Uniform = WELDAZO.Runner.Model.Uniform;

namespace WELDAZO.Runner.Model
{
	public interface IInventory
	{
		event System.Action Changed;

		event System.Action<GameAction, System.String, int> SpendItem;

		event System.Action<string> CharacterOwned;

		event Action<string, int> CollectionItemReceived;
		
		event System.Action ContestItemsChanged;
		
		event System.Action ContestRewardClaimed;
		
		List<string> BundlesOwned { get; }


		int Superballs { get; set; }
		int Coins { get; set; }
		int ScoreBoosts { get; set; }

		IEnumerable<string> OwnedCharacters { get; }

		List<string> ScootersOwned { get; }

		int Score { get; set; }

		string ScoreOwner { get; set; }

		string SelectedCharacter { get; set; }

		string SelectedScooter { get; set; }

		string SelectedUniform { get; set; }

		int Shields { get; set; }

		int Whistles { get; set; }

		uint ContestStartMultiplier { get; }

		/// <summary>
		/// Clover counts are keyed by contest id and an int period. sendToServer defaults to true,
		/// and SetClovers has no such flag.
		/// </summary>
		void AddClovers(string contestId, int count, int period, bool sendToServer = true);
		void SetClovers(string contestId, int count, int period);
		void AddReceivedContestReward(string contestId, int scoreCount);

		string CloversOwner { get; set; }

		void ClaimAwardReward(string awardId, int level);

		void ClaimRateReward(string contestId);

		Dictionary<string, AwardProgressData> GetAllAwardProgress();

		Dictionary<string, int> GetAllCollectionItems();

		AwardProgressData GetAwardProgress(string awardId);

		int GetClovers(string contestId, int period);

		int GetCollectionItemsCount(string item);

		List<string> GetReceivedContestRewards(string contestId);
        
		bool IsCharacterUnlocked(string characterName);

		bool IsContestRewardClaimed(string contestId);

		bool IsUniformUnlocked(string uniformId);

		void LoadContestData(string activeContestId = "");

		void SaveData();

		void SetAwardProgress(string awardId, float progress, bool resetMax, bool addToCurrent);

		void SetAwardCompleted(string awardId);

		void SetCollectionItems(string item, int count, bool addToCurrent);

		void UnlockAwardLevel(string awardId, int level);

		void UnlockCharacter(string characterName);

		void UnlockUniform(string uniformId);

		/// <summary>
		/// Both Try methods return success as a bool and hand back ids through out parameters,
		/// which C# requires them to assign even when they fail.
		/// </summary>
		bool TryToUnlockUniformByCollection(string item, out string uniformId, out string characterName);
		bool TryToUnlockUniform(Uniform uniform, out string characterName);

		void SetAwardShared(string awardId);

		Dictionary<string, int> ParseCollectionSave(string save);
		List<string> LoadCharacters();
		List<string> LoadUniforms();
		Dictionary<string, AwardProgressData> ParseAwardSave(string save);

		void LoadData();

		/// <summary>
		/// The save type is nested in CloudSaveController.
		/// </summary>
		CloudSaveController.InventorySave GetSave();
		Dictionary<string, Inventory.ContestData> ParseContestSave(string save);

		string FormCollectionsSave(Dictionary<string, int> owned);

		string FormContestSave(Dictionary<string, Inventory.ContestData> dict);

		string FormAwardSave(Dictionary<string, AwardProgressData> awardsData);

		/// <summary>
		/// Returns a ushort count for each PowerupType, and its result depends on the tutorial
		/// flag.
		/// </summary>
		Dictionary<PowerupType, ushort> GetPowerups(bool tutorial);

		bool HighscorePostedToGameService { get; set; }
	}
}
