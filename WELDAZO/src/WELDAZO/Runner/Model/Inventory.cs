/*
 * Keeps a player's currencies, power-up counts, owned characters, uniforms, scooters, bundles,
 * collection items, contest data and award progress in memory, and moves them to and from
 * PlayerPrefs and a cloud-save object. LoadData fills the fields from PlayerPrefs and sets a
 * loaded flag. Until that flag is set, GetSave copies raw PlayerPrefs values; after it, GetSave
 * and SaveData serialize the in-memory state. Lists and maps become delimited strings through
 * Form* methods that share one StringBuilder, and Parse* methods read those strings back. Mutators
 * raise events such as Changed, SpendItem, CharacterOwned and ContestItemsChanged so other code
 * can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using strange.extensions.injector.api;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Stats;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class Inventory : IInventory
    {
        private const HighscorePostedTo _highscorePostedToGameService = (HighscorePostedTo)2;

        /// <summary>
        /// Bit flags that can combine; the whole value is persisted as an int under
        /// HighscorePostedToKey, so bits stay stable across saves.
        /// </summary>
        [Flags]
        private enum HighscorePostedTo
        {
            Gamecenter = 1,

            GooglePlayGames = 2,
        }

        /// <summary>
        /// Raised by the Superballs, Coins, ScoreBoosts, Shields and Whistles setters, including
        /// each assignment made while LoadData runs; Score never raises it.
        /// </summary>
        public event Action Changed;

        public event Action<string, int> CollectionItemReceived;

        public event Action<string> CharacterOwned;

        public event Action ContestItemsChanged;
        public event Action ContestRewardClaimed;

        /// <summary>
        /// Raised only by the Whistles setter when the count drops, carrying the Toots item-type
        /// name and the size of the drop.
        /// </summary>
        public event Action<GameAction, string, int> SpendItem;

        private const string SelectedCharacterKey = "SelectedCharacter";
        private const string SelectedScooterKey = "SelectedScooter";
        public const string CharactersOwnedKey = "CharactersOwned";
        public const string UniformsOwnedKey = "UniformsOwned";
        public const string ScootersOwnedKey = "ScootersOwned";
        private const string SelectedUniformKey = "SelectedUniform";
        public const string BundleOwnedKey = "BoughtBundleIds";

        public const string CollectionsOwnedKey = "CollectionsOwned";

        public const string ContestKey = "ContestItems";

        public const string AwardKey = "dkfjie49u0kn";

        private const string ScoreOwnerIdKey = "ScoreOwnerId";

        private const string CloversOwnerIdKey = "RalneVanAccountUserId";

        private const string HighscorePostedToKey = "HighscorePostedTo";

        /// <summary>
        /// Award id to progress record; filled by LoadData from the AwardKey string and serialized
        /// back by FormAwardSave.
        /// </summary>
        private readonly Dictionary<string, AwardProgressData>
            _awardsData;

        /// <summary>
        /// PlayerPrefs and cloud-save keys are item-type names, and their mapping to the fields is
        /// fixed: ElletraLogos holds Superballs, Medals holds ScoreBoosts, Scooters holds Shields,
        /// Toots holds Whistles. LoadData, SaveData and GetSave must all use the same pairs.
        /// </summary>
        private static readonly string ItemTypesElletraLogosKey = ItemTypes.ElletraLogos.ToString();
        private static readonly string ItemTypesMedalsKey = ItemTypes.Medals.ToString();
        private static readonly string ItemTypesScootersKey = ItemTypes.Scooters.ToString();
        private static readonly string ItemTypesScoreKey = ItemTypes.Score.ToString();
        private static readonly string ItemTypesCoinsKey = ItemTypes.Coins.ToString();
        private static readonly string ItemTypesTootsKey = ItemTypes.Toots.ToString();

        /// <summary>
        /// One reused buffer shared by every Form* method through AquireStringBuilder; each method
        /// copies the text out with ToString before releasing it, so those methods must not call
        /// one another while building.
        /// </summary>
        private readonly StringBuilder _stringBuilderBuffer = new StringBuilder(256);

        private ObscuredInt _superballs;
        private ObscuredInt _coins;

        /// <summary>
        /// Bundle ids loaded from a comma-joined string with empty entries removed.
        /// </summary>
        public List<string> BundlesOwned { get; private set; }

        public int Superballs
        {
            get { return _superballs; }
            set
            {
                // Negative values are clamped to zero, so subtracting more than is held leaves 0
                // rather than a debt.
                _superballs = Math.Max(value, 0);
                Changed.Dispatch();
            }
        }

        public int Coins
        {
            get { return _coins; }
            set
            {
                _coins = Math.Max(value, 0);
                Changed.Dispatch();
            }
        }

        /// <summary>
        /// Contest id to its data; entries come from LoadContestData, and most contest methods do
        /// nothing for an id missing here.
        /// </summary>
        private readonly Dictionary<string, ContestData>
            _contestData;

        private ObscuredInt _scoreBoosts;

        public int ScoreBoosts
        {
            get { return _scoreBoosts; }
            set
            {
                _scoreBoosts = Math.Max(value, 0);
                Changed.Dispatch();
            }
        }

        private List<ObscuredString> _charactersOwned;

        /// <summary>
        /// Projects the live list on each enumeration, so it reflects characters unlocked after the
        /// sequence was obtained.
        /// </summary>
        public IEnumerable<string> OwnedCharacters => _charactersOwned.Select(x => x.ToString());

        private Dictionary<string, int> _collectionsOwned;
        private ObscuredInt _score;

        public List<string> ScootersOwned { get; private set; }

        public int Score
        {
            get { return _score; }
            // Clamped to zero like the other counters, but unlike them it does not raise Changed.
            set { _score = value < 0 ? 0 : value; }
        }

        public string ScoreOwner
        {
            // Read and written straight through PlayerPrefs, not cached, so GetSave always takes
            // it from PlayerPrefs whatever the loaded state.
            get { return PlayerPrefs.GetString(ScoreOwnerIdKey, null); }
            set { PlayerPrefs.SetString(ScoreOwnerIdKey, value); }
        }

        public string CloversOwner
        {
            get { return PlayerPrefs.GetString(CloversOwnerIdKey, null); }
            set { PlayerPrefs.SetString(CloversOwnerIdKey, value); }
        }

        public string SelectedCharacter { get; set; }
        public string SelectedScooter { get; set; }
        public string SelectedUniform { get; set; }

        private List<string> _uniformsOwned;

        private ObscuredInt _shields;

        public int Shields
        {
            get { return _shields; }
            set
            {
                _shields = Math.Max(value, 0);
                Changed.Dispatch();
            }
        }

        private ObscuredInt _whistles;

        public int Whistles
        {
            get { return _whistles; }
            set
            {
                // Example: with 5 held, setting 2 dispatches SpendItem(Spend, "Toots", 3) before
                // storing 2; setting -1 is clamped to 0 and reports a spend of 5; raising the
                // count reports nothing.
                value = value < 0 ? 0 : value;
                if (value < _whistles)
                {
                    SpendItem.Dispatch(GameAction.Spend, ItemTypes.Toots.ToString(), _whistles - value);
                }
                _whistles = value;
                Changed.Dispatch();
            }
        }

        private ObscuredUInt _contestStartMultiplier;

        /// <summary>
        /// Read-only; recomputed by UpdateContestStartMultiplier whenever the owned-character list
        /// is loaded or grows.
        /// </summary>
        public uint ContestStartMultiplier
        {
            get { return _contestStartMultiplier; }
        }

        /// <summary>
        /// Set at the end of LoadData; switches GetSave from copying PlayerPrefs to serializing the
        /// fields.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Injected collaborators; they are used only in the uniform/character unlock path and in
        /// UpdateContestStartMultiplier, which checks Characters for null.
        /// </summary>
        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public Collections Collections { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        private HighscorePostedTo _highscorePostedTo;

        public bool HighscorePostedToGameService
        {
            // Reads and changes only the GooglePlayGames bit (value 2); the Gamecenter bit is left
            // as it is in the stored flags.
            get { return (_highscorePostedTo & HighscorePostedTo.GooglePlayGames) != 0; }
            set
            {
                if (value)
                {
                    _highscorePostedTo |= HighscorePostedTo.GooglePlayGames;
                }
                else
                {
                    _highscorePostedTo &= ~HighscorePostedTo.GooglePlayGames;
                }
            }
        }

        /// <summary>
        /// Only the contest and award maps exist after construction; the owned lists and the
        /// collections map stay null until LoadData runs, so members that read them need LoadData
        /// first.
        /// </summary>
        public Inventory()
        {
            _contestData = new Dictionary<string, ContestData>();
            _awardsData = new Dictionary<string, AwardProgressData>();
        }

        /// <summary>
        /// Updates the counter for one period of a known contest, creating it at zero if absent;
        /// unknown contest ids are ignored. Example: Period 3 holding 4, AddClovers(id, 2, 3)
        /// leaves 6 and dispatches ContestItemsChanged, which is skipped when count is 0 or
        /// sendToServer is false. Negative counts are added without clamping.
        /// </summary>
        public void AddClovers(string contestId, int count, int period, bool sendToServer = true)
        {
            ContestData data;
            if (_contestData.TryGetValue(contestId, out data))
            {
                var contestItemCount = data.ItemsCount.FirstOrDefault(x => x.Period == period);
                if (contestItemCount == null)
                {
                    data.ItemsCount.Add(contestItemCount = new ContestItemCount { Period = period });
                }

                contestItemCount.Count += count;
                if (count != 0 && sendToServer)
                {
                    ContestItemsChanged.Dispatch();
                }
            }
        }

        /// <summary>
        /// Same lookup and creation as AddClovers but overwrites the period's count and raises no
        /// event.
        /// </summary>
        public void SetClovers(string contestId, int count, int period)
        {
            ContestData data;
            if (_contestData.TryGetValue(contestId, out data))
            {
                var contestItemCount = data.ItemsCount.FirstOrDefault(x => x.Period == period);
                if (contestItemCount == null)
                {
                    data.ItemsCount.Add(contestItemCount = new ContestItemCount { Period = period });
                }

                contestItemCount.Count = count;
            }
        }

        public void AddReceivedContestReward(string contestId, int scoreCount)
        {
            // Indexes the map directly, so an id not loaded through LoadContestData throws
            // KeyNotFoundException; the score is stored as its decimal string, matching how
            // FormContestSave writes it.
            _contestData[contestId].ReceivedRewards.Add(scoreCount.ToString());
        }

        /// <summary>
        /// Only ever raises UnlockedRewardLevel: with level 3 stored, claiming 2 changes nothing
        /// and claiming 5 stores 5. A new award id gets a record with only this level set.
        /// </summary>
        public void ClaimAwardReward(string awardId, int level)
        {
            if (_awardsData.ContainsKey(awardId))
            { 
                if(_awardsData[awardId].UnlockedRewardLevel < level)
                {
                    _awardsData[awardId].UnlockedRewardLevel = level;
                }
                
            }
            else
            {
                _awardsData.Add(awardId, new AwardProgressData { UnlockedRewardLevel = level });
            }
        }

        /// <summary>
        /// Unknown contest ids return without raising ContestRewardClaimed.
        /// </summary>
        public void ClaimRateReward(string contestId)
        {
            if (!_contestData.ContainsKey(contestId))
            {
                return;
            }
            var data = _contestData[contestId];
            data.RateRewardClaimed = true;

            ContestRewardClaimed.Dispatch();
        }

        /// <summary>
        /// Each award becomes "id,progress,max,unlocked,received,shared,completed", and records are
        /// joined with ';' (no trailing separator because the buffer starts empty); ParseAwardSave
        /// reads fields in this same order.
        /// </summary>
        public string FormAwardSave(Dictionary<string, AwardProgressData> awardsData)
        {
            var builder = AquireStringBuilder();

            foreach (var progr in awardsData)
            {
                if (builder.Length > 0)
                {
                    builder.Append(';');
                }

                builder.Append(progr.Key).Append(',').Append(progr.Value.ProgressCounter)
                    .Append(",").Append(progr.Value.MaxProgressCounter)
                    .Append(',').Append(progr.Value.UnlockedRewardLevel)
                    .Append(',').Append(progr.Value.RecievedLevel)
                    .Append(',').Append(progr.Value.Shared)
                    .Append(',').Append(progr.Value.IsFullCompleted);
            }

            var result = builder.ToString();
            this.ReleaseStringBuilder();

            return result;
        }

        /// <summary>
        /// Joins names with ',' and no trailing separator; the result is read back through
        /// GetStringArray.
        /// </summary>
        public string FormCharactersOwnedSave(List<ObscuredString> characters)
        {
            var builder = AquireStringBuilder();

            for (int i = 0, count = characters.Count; i < count; i++)
            {
                var characterName = characters[i].ToString();

                if (i > 0)
                {
                    builder.Append(',');
                }

                builder.Append(characterName);
            }

            var result = builder.ToString();
            this.ReleaseStringBuilder();

            return result;
        }

        public Dictionary<PowerupType, ushort> GetPowerups(bool tutorial)
        {
            // Casting to ushort wraps large counts: 70000 ScoreBoosts becomes 4464. In tutorial
            // mode the map is empty rather than holding zero entries.
            return !tutorial
                ? new Dictionary<PowerupType, ushort>
                {
                    { PowerupType.Medal, (ushort)ScoreBoosts },
                    { PowerupType.ElletraLogo, (ushort)Superballs }
                }
                : new Dictionary<PowerupType, ushort>();
        }

        /// <summary>
        /// Unlike the award and contest formats, each entry ends with ';', e.g. {a:2, b:5} gives
        /// "a,2;b,5;"; the parser drops the empty piece after the last ';'.
        /// </summary>
        public string FormCollectionsSave(Dictionary<string, int> owned)
        {
            var builder = AquireStringBuilder();

            // <name><,><count><;>
            foreach (var item in owned)
            {
                builder.Append(item.Key).Append(',').Append(item.Value).Append(';');
            }

            var result = builder.ToString();
            this.ReleaseStringBuilder();

            return result;
        }

        private StringBuilder AquireStringBuilder()
        {
            // Sets the in-use flag and clears leftover text from the previous caller.
            _stringBuilderBufferAquired = true;
            _stringBuilderBuffer.Length = 0;
            
            return _stringBuilderBuffer;
        }

        private void ReleaseStringBuilder()
        {
            _stringBuilderBufferAquired = false;
        }

        public Dictionary<string, AwardProgressData> GetAllAwardProgress()
        {
            // Rebuilds the map with each value passed through Copy(), keyed like the stored map.
            return _awardsData.ToDictionary(progr => progr.Key, progr => progr.Value.Copy());
        }

        public Dictionary<string, int> GetAllCollectionItems()
        {
            // Returns a new dictionary, so callers adding or removing keys do not change the owned
            // collections.
            return _collectionsOwned.ToDictionary(x => x.Key, x => x.Value);
        }

        public AwardProgressData GetAwardProgress(string awardId)
        {
            // Unknown ids yield a fresh default record, which is not added to the map.
            return _awardsData.ContainsKey(awardId)
                ? _awardsData[awardId].Copy()
                : new AwardProgressData();
        }

        /// <summary>
        /// Linear scan of the contest's per-period counters; both an unknown contest and a missing
        /// period give 0.
        /// </summary>
        public int GetClovers(string contestId, int period)
        {
            ContestData data;
            if (_contestData.TryGetValue(contestId, out data))
            {
                for (int i = 0, count = data.ItemsCount.Count; i < count; i++)
                {
                    ContestItemCount item = data.ItemsCount[i];
                    if (item.Period == period)
                    {
                        return item.Count;
                    }
                }
            }

            return 0;
        }

        public int GetCollectionItemsCount(string item)
        {
            int count;

            return _collectionsOwned.TryGetValue(item, out count)
                ? count
                : 0;
        }

        /// <summary>
        /// For a known contest this returns the stored list itself, so callers that modify it
        /// change the saved state; unknown ids get a new empty list.
        /// </summary>
        public List<string> GetReceivedContestRewards(string contestId)
        {
            return _contestData.ContainsKey(contestId)
                ? _contestData[contestId].ReceivedRewards
                : new List<string>();
        }

        public CloudSaveController.InventorySave GetSave()
        {
            var save = new CloudSaveController.InventorySave();
            // Before LoadData the fields hold no loaded data, so every value is copied straight
            // from PlayerPrefs, keeping whatever was last saved there.
            if (!_loaded)
            {
                save.IntVals.Add(ItemTypesElletraLogosKey, PlayerPrefs.GetInt(ItemTypesElletraLogosKey, 0));
                save.IntVals.Add(ItemTypesMedalsKey, PlayerPrefs.GetInt(ItemTypesMedalsKey, 0));
                save.IntVals.Add(ItemTypesScootersKey, PlayerPrefs.GetInt(ItemTypesScootersKey, 0));
                save.IntVals.Add(ItemTypesScoreKey, PlayerPrefs.GetInt(ItemTypesScoreKey, 0));
                save.IntVals.Add(ItemTypesCoinsKey, PlayerPrefs.GetInt(ItemTypesCoinsKey, 0));
                save.IntVals.Add(ItemTypesTootsKey, PlayerPrefs.GetInt(ItemTypesTootsKey, 0));
                save.IntVals.Add(HighscorePostedToKey, PlayerPrefs.GetInt(HighscorePostedToKey, 0));
                save.StringVals.Add(CharactersOwnedKey, PlayerPrefs.GetString(CharactersOwnedKey, null));
                save.StringVals.Add(UniformsOwnedKey, PlayerPrefs.GetString(UniformsOwnedKey, null));
                save.StringVals.Add(ScootersOwnedKey, PlayerPrefs.GetString(ScootersOwnedKey, null));
                save.StringVals.Add(BundleOwnedKey, PlayerPrefs.GetString(BundleOwnedKey, null));
                save.StringVals.Add(CollectionsOwnedKey, PlayerPrefs.GetString(CollectionsOwnedKey, null));
                save.StringVals.Add(ContestKey, PlayerPrefs.GetString(ContestKey, null));
                save.StringVals.Add(AwardKey, PlayerPrefs.GetString(AwardKey, null));
            }
            else
            {
                // After loading, the same keys are filled from memory using the same serializers
                // as SaveData, so both paths produce identical string formats.
                save.IntVals.Add(ItemTypesElletraLogosKey, _superballs);
                save.IntVals.Add(ItemTypesMedalsKey, _scoreBoosts);
                save.IntVals.Add(ItemTypesScootersKey, _shields);
                save.IntVals.Add(ItemTypesScoreKey, _score);
                save.IntVals.Add(ItemTypesCoinsKey, _coins);
                save.IntVals.Add(ItemTypesTootsKey, _whistles);
                save.IntVals.Add(HighscorePostedToKey, (int)_highscorePostedTo);
                save.StringVals.Add(CharactersOwnedKey, FormCharactersOwnedSave(_charactersOwned));
                save.StringVals.Add(UniformsOwnedKey, FormSomeListSave(_uniformsOwned));
                save.StringVals.Add(ScootersOwnedKey, FormSomeListSave(ScootersOwned));
                save.StringVals.Add(BundleOwnedKey, FormSomeListSave(BundlesOwned));
                save.StringVals.Add(CollectionsOwnedKey, FormCollectionsSave(GetAllCollectionItems()));
                save.StringVals.Add(ContestKey, FormContestSave(_contestData));
                save.StringVals.Add(AwardKey, FormAwardSave(_awardsData));
            }

            // Selected character, scooter and uniform are not part of the cloud save; the two
            // owner ids are always read from PlayerPrefs.
            save.StringVals.Add(ScoreOwnerIdKey, PlayerPrefs.GetString(ScoreOwnerIdKey, null));
            save.StringVals.Add(CloversOwnerIdKey, PlayerPrefs.GetString(CloversOwnerIdKey, null));

            return save;
        }

        public bool IsCharacterUnlocked(string characterName)
        {
            // Throws if called before LoadData because the list is still null.
            return _charactersOwned.Contains(characterName);
        }

        public bool IsContestRewardClaimed(string contestId)
        {
            // False for unknown contests rather than throwing.
            return _contestData.ContainsKey(contestId) && _contestData[contestId].RateRewardClaimed;
        }

        public bool IsUniformUnlocked(string uniformId)
        {
            return _uniformsOwned.Contains(uniformId);
        }

        public List<string> LoadCharacters()
        {
            return GetStringArray(CharactersOwnedKey, ',');
        }

        private bool _stringBuilderBufferAquired;

        /// <summary>
        /// Saved entries replace in-memory entries with the same id, and in-memory entries absent
        /// from the save are kept. With the default empty id no contest is added; otherwise the
        /// active contest gets an empty ContestData if neither memory nor the save had it.
        /// </summary>
        public void LoadContestData(string activeContestId = "")
        {
            var saveStr = PlayerPrefs.HasKey(ContestKey)
                ? PlayerPrefs.GetString(ContestKey, null)
                : string.Empty;
            if (saveStr.Length > 0)
            {
                var savedData = ParseContestSave(saveStr);
                // Copy saved data without overriding info for new active contests
                foreach (var item in savedData)
                {
                    if (_contestData.ContainsKey(item.Key))
                    {
                        _contestData[item.Key] = item.Value;
                    }
                    else
                    {
                        _contestData.Add(item.Key, item.Value);
                    }
                }
            }

            if (activeContestId != string.Empty &&
                !_contestData.ContainsKey(activeContestId))
            {
                _contestData.Add(activeContestId, new ContestData());
            }
        }

        /// <summary>
        /// Splitting an empty stored string yields a list holding one empty string, not an empty
        /// list; a missing key gives an empty list.
        /// </summary>
        private List<string> GetStringArray(string key, char separator)
        {
            if (PlayerPrefs.HasKey(key))
            {
                var savedString = PlayerPrefs.GetString(key, null);
                if (savedString != null)
                {
                    return new List<string>(savedString.Split(separator));
                }
            }

            return new List<string>();
        }

        public void LoadData()
        {
            // Each counter goes through its property setter, so values are clamped at zero and
            // Changed fires for each one.
            Coins = PlayerPrefs.HasKey(ItemTypesCoinsKey) ? PlayerPrefs.GetInt(ItemTypesCoinsKey, 0) : 0;
            Whistles = PlayerPrefs.HasKey(ItemTypesTootsKey) ? PlayerPrefs.GetInt(ItemTypesTootsKey, 0) : 0;
            Score = PlayerPrefs.HasKey(ItemTypesScoreKey) ? PlayerPrefs.GetInt(ItemTypesScoreKey, 0) : 0;
            Shields = PlayerPrefs.HasKey(ItemTypesScootersKey) ? PlayerPrefs.GetInt(ItemTypesScootersKey, 0) : 0;
            ScoreBoosts = PlayerPrefs.HasKey(ItemTypesMedalsKey) ? PlayerPrefs.GetInt(ItemTypesMedalsKey, 0) : 0;
            Superballs = PlayerPrefs.HasKey(ItemTypesElletraLogosKey)
                ? PlayerPrefs.GetInt(ItemTypesElletraLogosKey, 0)
                : 0;

            SelectedCharacter = PlayerPrefs.HasKey(SelectedCharacterKey)
                ? PlayerPrefs.GetString(SelectedCharacterKey, null)
                : string.Empty;

            SelectedScooter = PlayerPrefs.HasKey(SelectedScooterKey)
                ? PlayerPrefs.GetString(SelectedScooterKey, null)
                : string.Empty;

            // The owned list must be filled before UpdateContestStartMultiplier, which counts
            // owned characters from it.
            _charactersOwned = LoadCharacters().Select(x => (ObscuredString)x).ToList();
            UpdateContestStartMultiplier();

            _uniformsOwned = LoadUniforms();

            ScootersOwned = GetStringArray(ScootersOwnedKey, ',');

            BundlesOwned = GetStringArray(BundleOwnedKey, ',');
            // Removes the single empty entry that splitting an empty stored string produces.
            BundlesOwned.RemoveAll(string.IsNullOrEmpty);

            // The stored uniform is kept only if it is in the owned list, else cleared to empty;
            // with no stored key SelectedUniform keeps its previous value.
            if (PlayerPrefs.HasKey(SelectedUniformKey))
            {
                var selectedUniformId = PlayerPrefs.GetString(SelectedUniformKey, null);
                SelectedUniform = _uniformsOwned.Contains(selectedUniformId)
                    ? selectedUniformId
                    : string.Empty;
            }

            // ParseCollectionSave has no exception handling, so a malformed or duplicate
            // collection entry makes LoadData throw here, before awards and highscore flags are
            // loaded and before _loaded is set.
            _collectionsOwned = ParseCollectionSave(PlayerPrefs.GetString(CollectionsOwnedKey, null))
                .ToDictionary(x => x.Key, x => x.Value);

            {
                // Clears first so a repeated LoadData replaces award state rather than failing on
                // duplicate keys.
                _awardsData.Clear();
                foreach (var progr in ParseAwardSave(PlayerPrefs.GetString(AwardKey, null)))
                {
                    _awardsData.Add(progr.Key, progr.Value);
                }
            }
            _highscorePostedTo = (HighscorePostedTo)(PlayerPrefs.HasKey(HighscorePostedToKey) ? PlayerPrefs.GetInt(HighscorePostedToKey, 0) : 0);

            // Set last, so GetSave uses in-memory values only after every field has been filled.
            _loaded = true;
        }

        public List<string> LoadUniforms()
        {
            return GetStringArray(UniformsOwnedKey, ',');
        }

        public Dictionary<string, AwardProgressData> ParseAwardSave(string save)
        {
            var awardProgressData = new Dictionary<string, AwardProgressData>();
            // Null or empty input gives an empty map.
            if (string.IsNullOrEmpty(save))
            {
                return awardProgressData;
            }

            try
            {
                // Empty pieces are removed at both split levels; fields missing from the end of an
                // entry keep their defaults (0 or false). Example: "a1,2.5,10,1" gives progress
                // 2.5, max 10, unlocked level 1, received 0, not shared, not completed.
                string[] saves = save.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in saves)
                {
                    var elements = item.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    int unlockedRewardLevel = 0;
                    int recievedLevel = 0;
                    float progress = 0;
                    float maxProgress = 0;
                    bool shared = false;
                    bool isFullCompleted = false;

                    if (elements.Length > 1)
                    {
                        // Parse failures are ignored per field, leaving the default in place.
                        float.TryParse(elements[1], out progress);
                    }

                    if (elements.Length > 2)
                    {
                        float.TryParse(elements[2], out maxProgress);
                    }

                    if (elements.Length > 3)
                    {
                        int.TryParse(elements[3], out unlockedRewardLevel);
                    }

                    if (elements.Length > 4)
                    {
                        int.TryParse(elements[4], out recievedLevel);
                    }

                    if (elements.Length > 5)
                    {
                        bool.TryParse(elements[5], out shared);
                    }

                    if (elements.Length > 6)
                    {
                        bool.TryParse(elements[6], out isFullCompleted);
                    }

                    awardProgressData.Add(elements[0],
                        new AwardProgressData
                        {
                            ProgressCounter = progress,
                            UnlockedRewardLevel = unlockedRewardLevel,
                            MaxProgressCounter = maxProgress,
                            RecievedLevel = recievedLevel,
                            Shared = shared,
                            IsFullCompleted = isFullCompleted,
                        });
                }
            }
            catch (Exception)
            {
            }

            return awardProgressData;
        }

        public Dictionary<string, int> ParseCollectionSave(string save)
        {
            var dict = new Dictionary<string, int>();

            if (string.IsNullOrEmpty(save))
            {
                return dict;
            }

            // Example: "a,2;b,5;" becomes {a:2, b:5}. int.Parse throws on a non-numeric count, an
            // entry without a comma throws IndexOutOfRangeException, and a repeated name throws
            // ArgumentException; none of these are caught.
            var items = save.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var item in items.Select(s => s.Split(new[] { ',' })))
            {
                dict.Add(item[0], int.Parse(item[1]));
            }

            return dict;
        }

        public Dictionary<string, ContestData> ParseContestSave(string save)
        {
            var contestDatas = new Dictionary<string, ContestData>();
            if (string.IsNullOrEmpty(save))
            {
                return contestDatas;
            }

            // Entries are "id,0,claimed,score1,score2,..." as written by FormContestSave. The
            // second field is skipped, the claim flag is read from the third, and every later
            // field becomes a received-reward score. Example: "c1,0,True,100,250" gives
            // RateRewardClaimed true and rewards ["100","250"]. Per-period clover counts are not
            // in this format, so parsed entries start with an empty ItemsCount.
            var items = save.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in items)
            {
                var values = item.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                var contestId = values[0];
                var contestData = new ContestData();
                bool isRewardReceived;
                // An entry with fewer than three non-empty fields throws here, and nothing in this
                // method catches it.
                bool.TryParse(values[2], out isRewardReceived);
                contestData.RateRewardClaimed = isRewardReceived;
                for (var i = 3; i < values.Length; i++)
                {
                    contestData.ReceivedRewards.Add(values[i]);
                }
                contestDatas.Add(contestId, contestData);
            }

            return contestDatas;
        }

        /// <summary>
        /// Writes the same keys and formats GetSave uses after loading, plus the three selection
        /// keys that GetSave omits.
        /// </summary>
        public void SaveData()
        {
            PlayerPrefs.SetInt(ItemTypesElletraLogosKey, _superballs);
            PlayerPrefs.SetInt(ItemTypesMedalsKey, _scoreBoosts);
            PlayerPrefs.SetInt(ItemTypesScootersKey, _shields);
            PlayerPrefs.SetInt(ItemTypesScoreKey, _score);
            PlayerPrefs.SetInt(ItemTypesCoinsKey, _coins);
            PlayerPrefs.SetInt(ItemTypesTootsKey, _whistles);
            PlayerPrefs.SetInt(HighscorePostedToKey, (int)_highscorePostedTo);
            PlayerPrefs.SetString(SelectedCharacterKey, SelectedCharacter);
            PlayerPrefs.SetString(SelectedScooterKey, SelectedScooter);
            PlayerPrefs.SetString(SelectedUniformKey, SelectedUniform);
            PlayerPrefs.SetString(CharactersOwnedKey, FormCharactersOwnedSave(_charactersOwned));
            PlayerPrefs.SetString(UniformsOwnedKey, FormSomeListSave(_uniformsOwned));
            PlayerPrefs.SetString(ScootersOwnedKey, FormSomeListSave(ScootersOwned));
            PlayerPrefs.SetString(BundleOwnedKey, FormSomeListSave(BundlesOwned));
            PlayerPrefs.SetString(CollectionsOwnedKey, FormCollectionsSave(GetAllCollectionItems()));
            PlayerPrefs.SetString(ContestKey, FormContestSave(_contestData));
            PlayerPrefs.SetString(AwardKey, FormAwardSave(_awardsData));
        }

        /// <summary>
        /// Unknown awards are ignored, not created.
        /// </summary>
        public void SetAwardCompleted(string awardId)
        {
            if (!_awardsData.ContainsKey(awardId))
            {
                return;
            }

            var data = _awardsData[awardId];

            data.IsFullCompleted = true;
        }

        /// <summary>
        /// Example: progress 3 and max 5, calling (4, false, true) stores 7 and raises max to 7;
        /// calling (2, true, false) stores 2 and resets max to 2. Negative results clamp to 0. A
        /// new award stores progress as given, without the addToCurrent or zero-clamp handling.
        /// </summary>
        public void SetAwardProgress(string awardId, float progress, bool resetMax, bool addToCurrent)
        {
            AwardProgressData data;
            if (_awardsData.TryGetValue(awardId, out data))
            {
                var amount = progress;
                if (addToCurrent)
                    amount += data.ProgressCounter;
                if (amount < 0)
                    amount = 0;
                data.ProgressCounter = amount;

                if (resetMax || data.MaxProgressCounter < amount)
                    data.MaxProgressCounter = amount;
            }
            else
            {
                _awardsData.Add(awardId, new AwardProgressData{ ProgressCounter = progress, MaxProgressCounter = progress});
            }
        }

        public void SetAwardShared(string awardId)
        {
            if (_awardsData.ContainsKey(awardId))
            {
                _awardsData[awardId].Shared = true;
            }
            else
            {
                _awardsData.Add(awardId, new AwardProgressData { Shared = true });
            }
        }

        /// <summary>
        /// Missing items are inserted with count whatever addToCurrent says; existing ones are
        /// added to or overwritten; the result is then clamped at zero. Example: 3 held, (-5, add)
        /// leaves 0. CollectionItemReceived fires only for a positive count argument, carrying the
        /// new total.
        /// </summary>
        public void SetCollectionItems(string item, int count, bool addToCurrent)
        {
            if (!_collectionsOwned.ContainsKey(item))
            {
                _collectionsOwned.Add(item, count);
            }
            else if (addToCurrent)
            {
                _collectionsOwned[item] += count;
            }
            else
            {
                _collectionsOwned[item] = count;
            }

            if (_collectionsOwned[item] < 0)
            {
                _collectionsOwned[item] = 0;
            }

            if (count > 0)
            {
                CollectionItemReceived.Dispatch(item, _collectionsOwned[item]);
            }
        }

        /// <summary>
        /// Like ClaimAwardReward but for RecievedLevel: the stored level never goes down.
        /// </summary>
        public void UnlockAwardLevel(string awardId, int level)
        {
            if (_awardsData.ContainsKey(awardId))
            {
                if(_awardsData[awardId].RecievedLevel < level)
                    _awardsData[awardId].RecievedLevel = level;
            }
            else
            {
                _awardsData.Add(awardId, new AwardProgressData{RecievedLevel = level});
            }
        }

        public void UnlockCharacter(string characterName)
        {
            // Idempotent: a second unlock of the same name changes nothing and raises no
            // CharacterOwned event; a first unlock also recomputes the contest start multiplier.
            if (!IsCharacterUnlocked(characterName))
            {
                _charactersOwned.Add(characterName);
                UpdateContestStartMultiplier();
                CharacterOwned.Dispatch(characterName);
            }
        }

        public void UnlockUniform(string uniformId)
        {
            if (!IsUniformUnlocked(uniformId))
            {
                _uniformsOwned.Add(uniformId);
            }
        }

        /// <summary>
        /// Plain comma join with no trailing separator; an empty list gives an empty string, which
        /// GetStringArray later reads back as one empty entry.
        /// </summary>
        private static string FormSomeListSave(IEnumerable<string> list)
        {
            var save = string.Join(",", list.ToArray());
            return save;
        }

        public string FormContestSave(Dictionary<string, ContestData> dict)
        {
            var builder = AquireStringBuilder();

            // formed like this: <contestId,><scores count><,><rewardClaimed><,><scoreCount1><,><scoreCount2><,>..<;>
            foreach (var contestData in dict)
            {
                if (builder.Length > 0)
                {
                    builder.Append(';');
                }

                // The literal ",0" fills the second field that ParseContestSave skips. Example: id
                // c1, claimed, rewards 100 and 250 gives "c1,0,True,100,250"; with no rewards it
                // gives "c1,0,False,", and the parser's empty-entry removal drops the trailing
                // piece.
                builder.Append(contestData.Key).Append(",0").Append(",").Append(contestData.Value.RateRewardClaimed)
                    .Append(",");
                for (int i = 0, counterCount = contestData.Value.ReceivedRewards.Count; i < counterCount; i++)
                {
                    var rewardCount = contestData.Value.ReceivedRewards[i];
                    if (i > 0)
                    {
                        builder.Append(',');
                    }

                    builder.Append(rewardCount);
                }
            }

            var result = builder.ToString();
            this.ReleaseStringBuilder();

            return result;
        }

        /// <summary>
        /// Fails without unlocking anything unless the item's collection is complete. uniformId is
        /// set before the unlock attempt, so it can be non-null even when the method returns false
        /// because no character uses that uniform as its base.
        /// </summary>
        public bool TryToUnlockUniformByCollection(string item, out string uniformId, out string characterName)
        {
            uniformId = null;
            characterName = null;

            var collection = Collections.GetItemCollection(item);

            if (!Collections.Collected(collection.Id))
            {
                return false;
            }

            Uniform uniform = Characters.FindUniformByUnlockCollectionId(collection.Id);
            uniformId = uniform != null ? uniform.Id : null;

            var result = TryToUnlockUniform(uniform, out characterName);

            return result;
        }

        /// <summary>
        /// The uniform is unlocked and reported to StatsSender even when no character matches; true
        /// means a character with this base uniform was found. That character is unlocked and
        /// reported even if already owned, though UnlockCharacter itself does nothing in that case.
        /// </summary>
        public bool TryToUnlockUniform(Uniform uniform, out string characterName)
        {
            characterName = null;

            if (uniform == null)
            {
                return false;
            }

            UnlockUniform(uniform.Id);
            StatsSender.OnUniformUnlocked(uniform.Id);

            Character ch = Characters.FindCharWithBaseUniform(uniform);

            if (ch != null)
            {
                UnlockCharacter(ch.Name);
                StatsSender.OnCharacterUnlocked(ch.Name);
                characterName = ch.Name;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts available characters in category "CATEGORY_ELLETRA" that are owned, with a
        /// minimum of 1. Example: three such characters with two owned gives 2; none owned, or
        /// Characters not yet injected, gives 1.
        /// </summary>
        private void UpdateContestStartMultiplier()
        {
            uint resultMult = 0;

            if (Characters != null)
            {
                for (int i = 0; i < Characters.AvailableCharacters.Count; i++)
                {
                    Character ch = Characters.AvailableCharacters[i];

                    if (ch.Category == "CATEGORY_ELLETRA" && IsCharacterUnlocked(ch.Name))
                    {
                        resultMult++;
                    }
                }
            }

            if (resultMult == 0)
            {
                resultMult = 1;
            }

            _contestStartMultiplier = resultMult;
        }

        /// <summary>
        /// One clover counter for one contest period, found by Period in ContestData.ItemsCount.
        /// </summary>
        public class ContestItemCount
        {
            public int Count;
            public int Period;
        }

        /// <summary>
        /// Per-contest state: period counters, whether the rate reward was claimed, and received
        /// reward scores kept as strings; both lists are created here, so callers can add to them
        /// without null checks.
        /// </summary>
        public class ContestData
        {
            public readonly List<ContestItemCount> ItemsCount;
            public bool RateRewardClaimed;
            public readonly List<string> ReceivedRewards;

            public ContestData()
            {
                ReceivedRewards = new List<string>();
                ItemsCount = new List<ContestItemCount>();
            }
        }
    }
}
