/*
 * Keeps the runner's local state in step with one cloud save, identified by SaveId and stored as
 * JSON with a version tag. InitSaves and ForceReload list the cloud saves, download the matching
 * one under _saveLock, and pass it to LoadSave, which parses it and merges it with local
 * PlayerPrefs values through MergeSave. SaveDataInternal then serializes either that merged save
 * or a fresh snapshot of the controllers on a thread-pool thread. The save is uploaded, and
 * OnSaveUploaded stores the remote hash and applies any merged save locally. SetInited records
 * whether ordinary saves are allowed afterwards and raises SavesInitialized. A PlayerPrefs reset
 * flag makes the next InitSaves delete the cloud save instead of loading it.
 */
using fastJSON;
using RalneVan;
using RalneVan.CloudSave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using UnityEngine;
using Inventory = WELDAZO.Runner.Model.Inventory;
using Exception = System.Exception;

namespace WELDAZO.Runner.Controllers
{
    /// <summary>
    /// Coordinates loading, merging and uploading the runner save through the SDK's cloud-save API,
    /// using PlayerPrefs and injected controllers as the local side.
    /// </summary>
    public class CloudSaveController
    {
        #region Save structure

        /// <summary>
        /// Carries what the worker thread in SaveDataSync needs: the cloud save to write into, the
        /// save to serialize, and the continuation that runs afterwards.
        /// </summary>
        private class ThreadData
        {
            public ICloudSave CloudSave;
            /// <summary>
            /// Never null once queued, because SaveDataInternal falls back to FormSave().
            /// </summary>
            public Save ParsedSave;
            /// <summary>
            /// Called with true through MessageQueue after a successful write, or directly from the
            /// worker thread with false when the write throws.
            /// </summary>
            public Action<bool> Callback;
        }

        /// <summary>
        /// Root object serialized under the "Save" key. ApplyParsedSave and MergeSave read Progress
        /// and Inventory without null checks, while MergeSave replaces a null TimeReward or
        /// EarnCoinsSave.
        /// </summary>
        public class Save
        {
            public InventorySave Inventory;
            public ProgressSave Progress;
            public TimeRewardSave TimeReward;
            public EarnCoinsSave EarnCoinsSave;
            public ContestSave ContestPrizes;
            public GiftingSave GiftingSave;
        }

        public class ProgressSave
        {
            /// <summary>
            /// Keys are PlayerPrefs keys. Each value is written back with PlayerPrefs.SetInt when
            /// the save is applied.
            /// </summary>
            public Dictionary<string, int> IntVals = new Dictionary<string, int>(64);
        }

        public class InventorySave
        {
            /// <summary>
            /// Keys are PlayerPrefs keys. MergeSave raises int values to the local maximum and
            /// merges several string entries by key.
            /// </summary>
            public readonly Dictionary<string, int> IntVals = new Dictionary<string, int>();
            public readonly Dictionary<string, string> StringVals = new Dictionary<string, string>();
        }

        public class TimeRewardSave
        {
            public readonly Dictionary<string, int> IntVals = new Dictionary<string, int>();
            public readonly Dictionary<string, string> StringVals = new Dictionary<string, string>();
        }

        public class EarnCoinsSave
        {
            /// <summary>
            /// MergeSave combines the cloud and local lists as a set union.
            /// </summary>
            public readonly List<string> JumpedLinks = new List<string>();
        }

        public class ContestSave
        {
            public int CurrentCompetitionPeriod;

            public long LastWeekRank;
            public int LastWeekLeagueId;
            public float LastWeekScores;
            /// <summary>
            /// Defaults to true, so a ContestSave built without this field set counts the last
            /// week's prize as already received.
            /// </summary>
            public bool LastWeekPrizeReceived = true;
            public bool LastPeriodMedalReceived;

            public int LastPeriodPrizeRank;
            public int LastPeriodPrizeLeagueId;
            public int LastPeriodPrizeScore;

            public List<int> ReceivedPrizesLeagueId = new List<int>();
            public List<string> NewMedals = new List<string>();
        }

        public class GiftingSave
        {
            /// <summary>
            /// Merged only by FriendGiftingController.MergeSave and applied through its ApplySave.
            /// </summary>
            public string GiftingStatuses;
        }
        #endregion

        private const string PrefKey = "J4hlg89g";
        private const string SaveId = "runner_save_J4hlg89g";
        /// <summary>
        /// PlayerPrefs key that holds the remote hash of the last successful upload. While it
        /// exists, LoadSave ignores cloud data unless the load is forced.
        /// </summary>
        private const string SaveHashKey = PrefKey + "_SHK";
        /// <summary>
        /// Only the presence of this PlayerPrefs key matters; the stored value is never read.
        /// </summary>
        private const string ResetSaveId = "runner_save_reset";
        /// <summary>
        /// Written into every save. A cloud save whose version string differs is rejected as a
        /// failed load.
        /// </summary>
        private const string Version = "1.0";

        /// <summary>
        /// Entered with Monitor.Enter before a download starts and released in LoadSave or in the
        /// download-failure branch. SaveDataSync takes it with lock, so reading a downloaded stream
        /// and writing a new save do not overlap.
        /// </summary>
        private object _saveLock = new object();
        /// <summary>
        /// Set only by SetInited. When false, ordinary saves are refused, but merge uploads and
        /// first saves still go through.
        /// </summary>
        private bool _canSave;
        /// <summary>
        /// Checked only by the SaveData(Save, bool) overload. ForceReload calls SaveDataInternal
        /// directly, so it does not consult this flag.
        /// </summary>
        private bool _saveDisabled;

        /// <summary>
        /// Kept so that a ForceReload call made while a reload is unfinished returns the running
        /// task instead of starting another one.
        /// </summary>
        private ITask _reloadingTask;

        /// <summary>
        /// Raised by every SetInited call, including the ones that report failure.
        /// </summary>
        public event Action SavesInitialized;

        #region Injects

        [Inject]
        public IGameState GameState { private get; set; }
        [Inject]
        public IInventory Inventory { private get; set; }
        [Inject]
        public IProgressManager ProgressManager { private get; set; }
        [Inject]
        public TimeRewardController TimeRewardController { private get; set; }
        [Inject]
        public EarnCoinsController EarnCoins { private get; set; }
        [Inject]
        public ContestController ContestController { private get; set; }
        [Inject]
        public IFriendGiftingState FriendGiftingController { private get; set; }
        [Inject]
        public ProgressRestoredSignal ProgressRestoredSignal { private get; set; }
        #endregion

        /// <summary>
        /// Becomes true on the first SetInited call, whatever its outcome. It says nothing about
        /// whether saving is allowed.
        /// </summary>
        public bool Initialized
        {
            get;
            private set;
        }

        /// <summary>
        /// Updated time of the cloud save, taken when the list is read and again after each upload
        /// that is not a first save.
        /// </summary>
        public DateTime SaveUpdateTime { get; private set; }

        /// <summary>
        /// Returns the value it just stored.
        /// </summary>
        public bool DisableSave(bool disable)
        {
            return _saveDisabled = disable;
        }

        #region Apply save

        /// <summary>
        /// Copies every int and string value from Progress, Inventory and TimeReward into
        /// PlayerPrefs, marks progress restored and the tutorial finished, then asks each
        /// controller to load or reload. Contest prizes and gifting state are passed the save
        /// objects directly instead of going through PlayerPrefs. The callback gets true before
        /// ProgressRestoredSignal fires.
        /// </summary>
        public void ApplyParsedSave(Save save, Action<bool> callback)
        {
            foreach (var v in save.Progress.IntVals)
            {
                PlayerPrefs.SetInt(v.Key, v.Value);
            }

            foreach (var v in save.Inventory.IntVals)
            {
                PlayerPrefs.SetInt(v.Key, v.Value);
            }

            foreach (var v in save.Inventory.StringVals)
            {
                PlayerPrefs.SetString(v.Key, v.Value);
            }

            foreach (var v in save.TimeReward.IntVals)
            {
                PlayerPrefs.SetInt(v.Key, v.Value);
            }

            foreach (var v in save.TimeReward.StringVals)
            {
                PlayerPrefs.SetString(v.Key, v.Value);
            }

            // Assigns the save's list instance itself, not a copy.
            EarnCoins.Save = save.EarnCoinsSave.JumpedLinks;

            GameState.ProgressRestored = true;
            GameState.TutorialFinished = true;

            Inventory.LoadData();
            ProgressManager.LoadData();
            ContestController.LoadContestPrizes(save.ContestPrizes);
            FriendGiftingController.ApplySave(save.GiftingSave);
            TimeRewardController.Reload();
            EarnCoins.Reload();

            callback.Dispatch(true);
            ProgressRestoredSignal.Dispatch();
        }

        #endregion

        #region Save load

        /// <summary>
        /// With no argument, serializes a fresh snapshot taken from the controllers.
        /// </summary>
        public string FormSaveString(Save parsedSave = null)
        {
            return SaveToJson(parsedSave ?? FormSave());
        }

        /// <summary>
        /// Produces {"Save":&lt;serialized save&gt;,"version":"1.0"}, the two keys LoadSave checks
        /// for before accepting data.
        /// </summary>
        private static string SaveToJson(Save save)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("{\"Save\":").Append(JSON.Instance.ToJSON(save)).Append(",\"version\":\"").Append(Version).Append("\"}");
            return sb.ToString();
        }

        /// <summary>
        /// Collects each controller's current state. It runs on the calling thread, before any work
        /// is queued.
        /// </summary>
        private Save FormSave()
        {
            var save = new Save()
            {
                Progress = ProgressManager.GetSave(),
                Inventory = Inventory.GetSave(),
                TimeReward = TimeRewardController.GetSave(),
                EarnCoinsSave = EarnCoins.GetSave(),
                ContestPrizes = ContestController.GetSave(),
                GiftingSave = FriendGiftingController.GetSave(),
            };
            return save;
        }

        #endregion

        #region Init save

        /// <summary>
        /// Startup entry point. The refreshed list is handled by OnListRefreshed, which also
        /// handles a pending reset request.
        /// </summary>
        public void InitSaves()
        {
            SdkMain.CloudSaves.RefreshCloudSaveList().NotifyWhenFinished(OnListRefreshed);
        }

        /// <summary>
        /// Like OnListRefreshed, but it passes force=true to LoadSave, so cloud data is merged even
        /// when a local hash exists. It ignores the reset flag and _saveDisabled and reports
        /// through a task. The stored _reloadingTask is the inner task, not the retry wrapper
        /// returned to the caller.
        /// </summary>
        public ITask ForceReload()
        {
            if (_reloadingTask != null && !_reloadingTask.Finished)
            {
                return _reloadingTask;
            }
            var task = new BasicTask();
            task.Action = () =>
            {
                SdkMain.CloudSaves.RefreshCloudSaveList().NotifyWhenFinished(t1 =>
                {
                    if (t1.Success)
                    {
                        var save = t1.Result.FirstOrDefault(s => s.Identifier == SaveId);
                        if (save != null)
                        {
                            SaveUpdateTime = save.Updated;
                            // Released in LoadSave's finally block, or in the else branch below
                            // when the download fails.
                            Monitor.Enter(_saveLock);
                            save.DownloadAndRead().NotifyWhenFinished(t2 =>
                            {
                                if (t2.Success)
                                {
                                    LoadSave(t2.Result, (success, parsedSave, firstSave) =>
                                    {
                                        if (success)
                                        {
                                            // A third argument of true means cloud data was parsed
                                            // and merged. SetInited is then left to OnSaveUploaded
                                            // after the merged save uploads. Otherwise saving is
                                            // allowed at once, so the plain snapshot upload that
                                            // follows passes the _canSave gate.
                                            if (!firstSave)
                                            {
                                                SetInited(true);
                                            }
                                            SaveDataInternal(parsedSave, s =>
                                            {
                                                task.FinishSuccessfully();
                                            }, firstSave);
                                        }
                                        else
                                        {
                                            // A version mismatch or a parse error disables later
                                            // ordinary saves, yet the task still finishes
                                            // successfully.
                                            SetInited(false);
                                            task.FinishSuccessfully();
                                        }
                                    }, true);
                                }
                                else
                                {
                                    // Releases the lock taken before the download, because
                                    // LoadSave will not run.
                                    Monitor.Exit(_saveLock);
                                    SetInited(false);
                                    task.Finish(false, t2.ErrorMessage);
                                }
                            });
                        }
                        else
                        {
                            // With no cloud save yet, a local snapshot is uploaded as the first
                            // save. OnSaveUploaded then enables saving.
                            SaveDataInternal(null, s =>
                            {
                                task.FinishSuccessfully();
                            }, true);
                        }
                    }
                    else
                    {
                        SetInited(false);
                        task.Finish(false, t1.ErrorMessage);
                    }
                });
            };
            _reloadingTask = task;
            // Starts the task and returns it wrapped in RetryIfFailed(3, 5f).
            return task.Start().RetryIfFailed(3, 5f);
        }

        /// <summary>
        /// Merges local PlayerPrefs data into a downloaded save, keeping the larger value or the
        /// union of each side so that progress is not lost. The same object is changed in place and
        /// returned.
        /// </summary>
        public Save MergeSave(Save save)
        {
            // Takes, key by key, the larger of the cloud and local values. Keys that exist only
            // locally are not added.
            MergeSaveIntPart(save.Inventory.IntVals);
            MergeSaveIntPart(save.Progress.IntVals);

            //playerrank issue
            if (save.Progress.IntVals.ContainsKey("PlayerRank"))
            {
                // Derives the StaticScoreBoost/Force improvement value as PlayerRank - 1,
                // overwriting any stored value. For example, PlayerRank 5 gives 4.
                var playerRankImprKey = ProgressManager.GetPowerupImprKey(PowerupType.StaticScoreBoost, ImprovementTarget.Force);
                if (save.Progress.IntVals.ContainsKey(playerRankImprKey))
                {
                    save.Progress.IntVals[playerRankImprKey] = save.Progress.IntVals["PlayerRank"] - 1;
                }
                else
                {
                    save.Progress.IntVals.Add(playerRankImprKey, save.Progress.IntVals["PlayerRank"] - 1);
                }
            }

            //collections
            var dict = save.Inventory.StringVals;
            MergeStringList("CharactersOwned", dict);
            MergeStringList("UniformsOwned", dict);
            MergeStringList("ScootersOwned", dict);
            MergeStringList("BoughtBundleIds", dict);
            var key = "CollectionsOwned";
            if (dict.ContainsKey(key))
            {
                // Collections are merged by key, keeping the higher count. Local-only entries are
                // added, and the result is serialized back into the string entry.
                var parsedSaveCollections = Inventory.ParseCollectionSave(dict[key]);
                var parsedLocalCollections = Inventory.ParseCollectionSave(PlayerPrefs.GetString(key));
                foreach (var pair in parsedLocalCollections)
                {
                    if (parsedSaveCollections.ContainsKey(pair.Key))
                    {
                        if (parsedSaveCollections[pair.Key] < pair.Value)
                        {
                            parsedSaveCollections[pair.Key] = pair.Value;
                        }
                    }
                    else
                    {
                        parsedSaveCollections.Add(pair.Key, pair.Value);
                    }
                }
                dict[key] = Inventory.FormCollectionsSave(parsedSaveCollections);
            }

            //contest items
            key = "ContestItems";
            if (dict.ContainsKey(key))
            {
                // Contest items present on both sides get RateRewardClaimed ORed and the union of
                // their received rewards. Local-only items are added whole.
                var parsedSaveContestItems = Inventory.ParseContestSave(dict[key]);
                var parsedLocalContestItems = Inventory.ParseContestSave(PlayerPrefs.GetString(key));
                foreach (var pair in parsedLocalContestItems)
                {
                    if (parsedSaveContestItems.ContainsKey(pair.Key))
                    {
                        var savedItem = parsedSaveContestItems[pair.Key];
                        var localItem = parsedLocalContestItems[pair.Key];
                        if (localItem.RateRewardClaimed)
                        {
                            savedItem.RateRewardClaimed = true;
                        }
                        foreach (var item in localItem.ReceivedRewards)
                        {
                            if (!savedItem.ReceivedRewards.Contains(item))
                            {
                                savedItem.ReceivedRewards.Add(item);
                            }
                        }
                    }
                    else
                    {
                        parsedSaveContestItems.Add(pair.Key, pair.Value);
                    }
                }
                dict[key] = Inventory.FormContestSave(parsedSaveContestItems);
            }

            //awards
            key = "dkfjie49u0kn";
            // Award entries on both sides take the maximum of each counter and level and OR the
            // completion and shared flags. Local-only awards are added whole.
            if (dict.ContainsKey(key))
            {
                var parsedSaveAwards = Inventory.ParseAwardSave(dict[key]);
                var parsedLocalAwards = Inventory.ParseAwardSave(PlayerPrefs.GetString(key));
                foreach (var pair in parsedLocalAwards)
                {
                    if (parsedSaveAwards.ContainsKey(pair.Key))
                    {
                        var savedItem = parsedSaveAwards[pair.Key];
                        var localItem = parsedLocalAwards[pair.Key];
                        if (savedItem.MaxProgressCounter < localItem.MaxProgressCounter)
                        {
                            savedItem.MaxProgressCounter = localItem.MaxProgressCounter;
                        }
                        if (savedItem.ProgressCounter < localItem.ProgressCounter)
                        {
                            savedItem.ProgressCounter = localItem.ProgressCounter;
                        }
                        if (savedItem.UnlockedRewardLevel < localItem.UnlockedRewardLevel)
                        {
                            savedItem.UnlockedRewardLevel = localItem.UnlockedRewardLevel;
                        }
                        if (savedItem.RecievedLevel < localItem.RecievedLevel)
                        {
                            savedItem.RecievedLevel = localItem.RecievedLevel;
                        }
                        if (localItem.IsFullCompleted)
                        {
                            savedItem.IsFullCompleted = true;
                        }
                        if (localItem.Shared)
                        {
                            savedItem.Shared = true;
                        }
                    }
                    else
                    {
                        parsedSaveAwards.Add(pair.Key, pair.Value);
                    }
                }
                dict[key] = Inventory.FormAwardSave(parsedSaveAwards);
            }

            //time rewards
            if (save.TimeReward == null)
            {
                // Created when missing so that the time-reward values below can be written into
                // it.
                save.TimeReward = new TimeRewardSave();
            }
            bool cloudIsHigher = false;
            key = TimeRewardController.TimeRewardProcessIndexSaveKey;
            var localTimeRewardIdx = PlayerPrefs.GetInt(key, 0);
            int cloudTimeRewardIdx = 0;
            save.TimeReward.IntVals.TryGetValue(key, out cloudTimeRewardIdx);
            // The cloud side wins ties. For example, local index 3 and cloud index 2 write 3 into
            // the save and let local supply the claim time below.
            if (cloudTimeRewardIdx >= localTimeRewardIdx)
            {
                cloudIsHigher = true;
            }
            else
            {
                save.TimeReward.IntVals[key] = localTimeRewardIdx;
            }
            key = TimeRewardController.TimeToClaimSaveKey;
            TimeSpan? localTime = null;
            TimeSpan? cloudTime = null;
            var cloudTimeStr = string.Empty;
            TimeSpan parsedTimeSpan = TimeSpan.Zero;
            if (save.TimeReward.StringVals.TryGetValue(key, out cloudTimeStr)
                && TimeSpan.TryParse(cloudTimeStr, out parsedTimeSpan))
            {
                // Negative durations are clamped to zero. A string that cannot be parsed leaves
                // the side null.
                cloudTime = parsedTimeSpan > TimeSpan.Zero ? parsedTimeSpan : TimeSpan.Zero;
            }
            if (TimeSpan.TryParse(PlayerPrefs.GetString(key), out parsedTimeSpan))
            {
                localTime = parsedTimeSpan > TimeSpan.Zero ? parsedTimeSpan : TimeSpan.Zero;
            }
            if (cloudIsHigher)
            {
                // The side with the winning index supplies the time and falls back to the other
                // side. If neither parsed, the failed TryParse left parsedTimeSpan at zero. For
                // example, local "00:30:00" wins over cloud "00:10:00" when local's index is
                // higher.
                parsedTimeSpan = cloudTime.HasValue ? cloudTime.Value : localTime.HasValue ? localTime.Value : parsedTimeSpan;
            }
            else
            {
                parsedTimeSpan = localTime.HasValue ? localTime.Value : cloudTime.HasValue ? cloudTime.Value : parsedTimeSpan;
            }
            save.TimeReward.StringVals[key] = parsedTimeSpan.ToString();

            //Earn coins
            if (save.EarnCoinsSave == null)
            {
                save.EarnCoinsSave = EarnCoins.GetSave();
            }
            else
            {
                var saveEv = save.EarnCoinsSave;
                var localEv = EarnCoins.GetSave();
                // The union keeps cloud links first and drops duplicates. Clear and AddRange keep
                // the same list instance inside the save.
                var merged = saveEv.JumpedLinks.Union(localEv.JumpedLinks).ToArray();
                saveEv.JumpedLinks.Clear();
                saveEv.JumpedLinks.AddRange(merged);
            }

            //gifting
            save.GiftingSave = FriendGiftingController.MergeSave(save.GiftingSave);

            return save;
        }

        /// <summary>
        /// Public save request. It passes the _saveDisabled check, then the _canSave gate in
        /// SaveDataInternal.
        /// </summary>
        public void SaveData()
        {
            SaveData(null);
        }

        #endregion

        #region Save reset

        /// <summary>
        /// Only sets the flag. The cloud save is deleted by the next InitSaves, in OnListRefreshed.
        /// </summary>
        public static void DeleteSave()
        {
            PlayerPrefs.SetInt(ResetSaveId, 1);
        }

        public static bool IsDeleteSaveRequested()
        {
            return PlayerPrefs.HasKey(ResetSaveId);
        }

        #endregion

        #region Support

        /// <summary>
        /// Raises each cloud value to the local PlayerPrefs value when the local one is larger. A
        /// missing local key reads as 0 and never lowers anything. For example, cloud 100 and local
        /// 150 give 150. Indexing with ElementAt avoids writing values while a foreach enumerator
        /// is open.
        /// </summary>
        private static void MergeSaveIntPart(IDictionary<string, int> dict)
        {
            for (var i = 0; i < dict.Count; ++i)
            {
                var t = dict.ElementAt(i);
                var ppValue = PlayerPrefs.GetInt(t.Key, 0);
                if (ppValue > t.Value)
                {
                    dict[t.Key] = ppValue;
                }
            }
        }

        private static void MergeStringList(string ppKey, IDictionary<string, string> dict)
        {
            // Does nothing when the cloud has no entry or the local list is empty. Local items are
            // appended in their local order. For example, cloud "a,b" and local "b, c" give
            // "a,b,c".
            if (!dict.ContainsKey(ppKey))
            {
                return;
            }
            var localValue = PlayerPrefs.GetString(ppKey);
            if (string.IsNullOrEmpty(localValue))
            {
                return;
            }
            // Items are added to the cloud's comma list only when missing. Ids are compared
            // whole, item by item.
            var splitted = localValue.Split(',').Map(e => e.Trim(' '));
            var cloudIds = dict[ppKey].Split(',').Select(e => e.Trim(' ')).ToList();
            foreach (var id in splitted)
            {
                if (!cloudIds.Contains(id))
                {
                    dict[ppKey] += "," + id;
                    cloudIds.Add(id);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Handles the list from InitSaves. It loads with force=false, so on a device that already
        /// holds an upload hash the cloud data is skipped and the local snapshot is uploaded over
        /// it. It saves through SaveData, which respects _saveDisabled.
        /// </summary>
        void OnListRefreshed(ITask<IEnumerable<ICloudSave>> resp)
        {
            if (!IsDeleteSaveRequested())
            {
                if (resp.Success)
                {
                    var save = resp.Result.FirstOrDefault(s => s.Identifier == SaveId);
                    if (save != null)
                    {
                        SaveUpdateTime = save.Updated;

                        // Released in LoadSave's finally block, or in the download-failure branch.
                        Monitor.Enter(_saveLock);
                        save.DownloadAndRead().NotifyWhenFinished(t =>
                        {
                            if (t.Success)
                            {
                                LoadSave(t.Result, (success, parsedSave, firstSave) =>
                                {
                                    if (success)
                                    {
                                        // As in ForceReload, saving is enabled now unless a merged
                                        // save still has to be uploaded and applied.
                                        if (!firstSave)
                                        {
                                            SetInited(true);
                                        }
                                        SaveData(parsedSave, firstSave);
                                    }
                                    else
                                    {
                                        SetInited(false);
                                    }
                                }, false);
                            }
                            else
                            {
                                Monitor.Exit(_saveLock);
                                SetInited(false);
                            }
                        });
                    }
                    else
                    {
                        SaveData(null, true);
                    }
                }
                else
                {
                    SetInited(false);
                }
            }
            else
            {
                // The reset flag is cleared whatever the delete call does. When the list refresh
                // fails, the flag is kept for the next InitSaves.
                if (!resp.Success)
                {
                    SetInited(false);
                    return;
                }
                var save = resp.Result.FirstOrDefault(s => s.Identifier == SaveId);
                if (save != null)
                {
                    // The delete's outcome is not waited for.
                    SdkMain.CloudSaves.Delete(save);
                }
                PlayerPrefs.DeleteKey(ResetSaveId);
                SetInited(true);
            }
        }

        /// <summary>
        /// Reads the stream to a string and always releases _saveLock afterwards, even when reading
        /// throws, which leaves the data empty. The callback gets (success, merged save, first
        /// save): (true, save, true) for an accepted save, (false, null, false) for a version
        /// mismatch or any exception, and (true, null, false) when the cloud data is skipped or
        /// lacks the expected keys.
        /// </summary>
        void LoadSave(Stream stream, Action<bool, Save, bool> callback, bool force)
        {
            string data = string.Empty;
            try
            {
                using (var sr = new StreamReader(stream))
                {
                    data = sr.ReadToEnd();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Monitor.Exit(_saveLock);
            }

            try
            {
                var obj = (Dictionary<string, object>)JSON.Instance.Parse(data);
                // Cloud data is used when the load is forced, when this device has never stored an
                // upload hash, or when the JSON has a top-level "force" key.
                if (force || !PlayerPrefs.HasKey(SaveHashKey) || obj.ContainsKey("force"))
                {
                    if (obj.ContainsKey("Save") && obj.ContainsKey("version"))
                    {
                        if ((string)obj["version"] == Version)
                        {
                            // Turns the generic parsed object back into JSON so that it can be
                            // deserialized as a typed Save.
                            var parsedSave = JSON.Instance.ToObject<Save>(JSON.Instance.ToJSON(obj["Save"]));

                            parsedSave = MergeSave(parsedSave);

                            if (callback != null)
                            {
                                callback(true, parsedSave, true);
                            }
                        }
                        else
                        {
                            if (callback != null)
                            {
                                callback(false, null, false);
                            }
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(true, null, false);
                        }
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(true, null, false);
                    }
                }
            }
            catch (Exception)
            {
                // Disables ordinary saves here, before the callback reports failure.
                SetInited(false);
                if (callback != null)
                {
                    callback(false, null, false);
                }
            }
        }

        /// <summary>
        /// On failure, saving is disabled only for merge uploads or first saves, so a failed
        /// routine save leaves state unchanged. On success, stores the remote hash that later makes
        /// LoadSave skip cloud data. A merged save is then applied, and otherwise the callback gets
        /// false. A first save enables saving, and any other upload refreshes SaveUpdateTime.
        /// </summary>
        void OnSaveUploaded(ITask task, ICloudSave save, Action<bool> callback, Save parsedSave = null, bool firstSave = true)
        {
            if (!task.Success)
            {
                if (parsedSave != null || firstSave)
                {
                    SetInited(false);
                }
                callback.Dispatch(false);
            }
            else
            {
                PlayerPrefs.SetString(SaveHashKey, save.RemoteHash);
                if (parsedSave != null)
                {
                    ApplyParsedSave(parsedSave, callback);
                }
                else
                {
                    callback.Dispatch(false);
                }

                if (firstSave)
                {
                    SetInited(true);
                }
                else
                {
                    SaveUpdateTime = save.Updated;
                }
            }
        }

        #endregion

        /// <summary>
        /// Fire-and-forget save with no callback. Nothing happens while saving is disabled.
        /// </summary>
        void SaveData(Save parsedSave, bool firstSave = false)
        {
            if (_saveDisabled)
            {
                return;
            }
            SaveDataInternal(parsedSave, null, firstSave);
        }

        /// <summary>
        /// Refuses only ordinary saves while _canSave is false. The snapshot is taken here, the
        /// file is written on a pool thread, and the upload starts from the callback once the write
        /// succeeds.
        /// </summary>
        void SaveDataInternal(Save parsedSave, Action<bool> callback, bool firstSave = false)
        {
            if (!_canSave && parsedSave == null && !firstSave)
            {
                callback.Dispatch(false);
                return;
            }

            var save = SdkMain.CloudSaves.GetOrCreateNew(SaveId);

            var threadData = new ThreadData()
            {
                CloudSave = save,
                ParsedSave = parsedSave ?? FormSave(),
                Callback = success =>
                {
                    if (success)
                    {
                        save.Upload().NotifyWhenFinished((x) =>
                        {
                            OnSaveUploaded(x, save, callback, parsedSave, firstSave);
                        });
                    }
                    else
                    {
                        if (firstSave)
                        {
                            SetInited(false);
                        }
                        callback.Dispatch(false);
                    }
                },
            };
            // Writing the serialized save happens off the calling thread.
            ThreadPool.QueueUserWorkItem(SaveDataSync, threadData);
        }

        /// <summary>
        /// Holds _saveLock for the whole write. It attaches the pool thread to the Java VM for the
        /// duration and detaches it afterwards.
        /// </summary>
        void SaveDataSync(object obj)
        {
            lock (_saveLock)
            {
                AndroidJNI.AttachCurrentThread();
                var data = (ThreadData)obj;
                try
                {
                    var str = SaveToJson(data.ParsedSave);

                    using (var sw = new StreamWriter(data.CloudSave.OpenForWrite()))
                    {
                        sw.Write(str);
                        sw.Flush();
                        // Success is posted through MessageQueue. The failure path below calls the
                        // callback directly on this pool thread.
                        MessageQueue.Instance.PostAction(() => data.Callback(true));
                    }
                }
                catch (Exception)
                {
                    data.Callback(false);
                }
                AndroidJNI.DetachCurrentThread();
            }
        }

        /// <summary>
        /// Records whether ordinary saves are allowed, marks initialization done and notifies
        /// listeners. It can run more than once.
        /// </summary>
        void SetInited(bool canSave)
        {
            _canSave = canSave;
            Initialized = true;
            SavesInitialized.Dispatch();
        }
    }
}
