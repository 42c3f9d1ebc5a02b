/*
 * Configure takes the rank list and quest table, and LoadData then builds the current quest set
 * from PlayerPrefs. Both must run in that order before quests exist. Init subscribes OnProgress,
 * which turns each ProgressSignal item into a RunningGameEvent, counts matching quests down and
 * marks them done. Finishing a set does not change the rank by itself; TryToSwitchToNextRank moves
 * to the next rank, rebuilds the quests and sets the score boost grade. SaveData and GetSave both
 * draw from SaveValues, so local and cloud saves hold the same keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// The player's rank with its quest set (ProgressPath.Ranks and Quests), quests counted down
    /// from ProgressSignal, and the power-up grades bought in the shop. All is kept in PlayerPrefs
    /// as ints (a quest as its done count), so a cloud merge keeping the higher value keeps the
    /// further progress. The mission score boost grade stays one below the rank, as
    /// CloudSaveController.MergeSave keeps it.
    /// </summary>
    public class ProgressManager : IProgressManager
    {
        /// <summary>
        /// A quest key is the prefix plus the quest id, such as "Quest_12"; grade keys come from
        /// GetPowerupImprKey.
        /// </summary>
        private const string PlayerRankKey = "PlayerRank";
        private const string QuestKeyPrefix = "Quest_";
        private const string PowerupGradeKeyPrefix = "PowerupGrade_";

        /// <summary>
        /// Filled by Configure; until then every quest set built here is empty.
        /// </summary>
        private List<RankConfigTable.Entry> _ranks = new List<RankConfigTable.Entry>();
        private IDictionary<int, QuestInfo> _questInfos = new Dictionary<int, QuestInfo>();
        /// <summary>
        /// The live quests of the current rank, built by CreateQuests from clones, so counting down
        /// leaves the config entries as they are.
        /// </summary>
        private Quest[] _quests = new Quest[0];
        /// <summary>
        /// A missing key reads as grade 0.
        /// </summary>
        private readonly Dictionary<string, int> _grades = new Dictionary<string, int>();
        private int _rank;
        private bool _hasCrashes;
        /// <summary>
        /// Set by LoadData. It guards SaveData and switches SaveValues between live state and
        /// PlayerPrefs.
        /// </summary>
        private bool _loaded;

        [Inject]
        public IPowerUpsSettings PowerUpsSettings { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public ProgressSignal ProgressSignal { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        public event Action<int> MissionCompleted;
        public event Action<int> NewQuest;
        public event Action<int> QuestCompleted;
        public event Action NewMissionAvailable;

        public List<int> CurrentQuestIds
        {
            // A new list on each read, in quest-set order.
            get { return _quests.Select(q => q.ID).ToList(); }
        }

        public Quest[] CurrentQuests
        {
            get { return _quests; }
        }

        /// <summary>
        /// Setting the rank starts that rank's quest set afresh.
        /// </summary>
        public int CurrentRank
        {
            get { return _rank; }
            set
            {
                _rank = value;
                // Unlike LoadData, stored counts are not read, so every quest of the set starts
                // with none done.
                _quests = CreateQuests(value, id => 0);
            }
        }

        /// <summary>
        /// A crash breaks the quests to be done without one: their count starts again.
        /// </summary>
        public bool HasCrashes
        {
            get { return _hasCrashes; }
            set
            {
                _hasCrashes = value;
                // Setting false only clears the flag, and done quests keep their state.
                if (value)
                {
                    foreach (var quest in _quests.Where(q => !q.Accomplished && q.QuestInfo.WithoutCrash))
                    {
                        quest.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// The multiplier of the next rank; at the last rank, its own.
        /// </summary>
        public int NextMissionMultiplier
        {
            get
            {
                // With ranks 1, 2 and 3, rank 2 (index 1) gives rank 3's multiplier, and rank 3
                // gives its own through the Min. A rank not in the list gives 1.
                var index = _ranks.FindIndex(r => r.rank == _rank);
                if (index < 0)
                {
                    return 1;
                }
                return _ranks[Mathf.Min(index + 1, _ranks.Count - 1)].multiplier;
            }
        }

        public PowerupImprovementKey[] PowerupGrades
        {
            get
            {
                // One key per power-up type (None excluded) and per ImprovementTarget, each read
                // from _grades.
                return GradeTargets()
                    .Select(t => new PowerupImprovementKey(t.First, t.Second, GetPowerupGrade(t.First, t.Second)))
                    .ToArray();
            }
        }

        public void Configure(params IConfigTable[] configTables)
        {
            // The rank list is copied, but the quest dictionary is shared. If the table is
            // processed again, this object keeps the old dictionary until Configure runs again.
            _ranks = configTables.OfType<RankConfigTable>().FirstOrDefault().CheckNull("Couldn't find RankConfigTable").Ranks.ToList();
            _questInfos = configTables.OfType<QuestsConfigTable>().FirstOrDefault().CheckNull("Couldn't find QuestsConfigTable").Quests;
        }

        public void Init()
        {
            ProgressSignal.AddListener(OnProgress);
        }

        public void LoadData()
        {
            // Without a stored rank, the first configured rank is used, or 1 when there are no
            // ranks.
            _rank = PlayerPrefs.GetInt(PlayerRankKey, FirstRank);
            // Stored values are done counts, which CreateQuests clamps into 0..StartCount.
            _quests = CreateQuests(_rank, id => PlayerPrefs.GetInt(QuestKey(id), 0));
            _grades.Clear();
            // Every grade key is read, missing ones as 0, so _grades holds all type/target pairs
            // after loading.
            foreach (var target in GradeTargets())
            {
                var key = GetPowerupImprKey(target.First, target.Second);
                _grades[key] = PlayerPrefs.GetInt(key, 0);
            }
            _loaded = true;
        }

        /// <summary>
        /// Before LoadData nothing is held yet, so nothing is written over the stored progress.
        /// </summary>
        public void SaveData()
        {
            if (!_loaded)
            {
                return;
            }
            foreach (var pair in SaveValues())
            {
                PlayerPrefs.SetInt(pair.Key, pair.Value);
            }
        }

        public CloudSaveController.ProgressSave GetSave()
        {
            var save = new CloudSaveController.ProgressSave();
            foreach (var pair in SaveValues())
            {
                // The same pairs SaveData writes, so the cloud save holds the same keys as
                // PlayerPrefs.
                save.IntVals[pair.Key] = pair.Value;
            }
            return save;
        }

        public bool HasQuest(int id)
        {
            // Any configured quest counts, not only those in the current set.
            return _questInfos.ContainsKey(id);
        }

        /// <summary>
        /// The quest's place in the current set, counted from 1; 0 when it is not in the set.
        /// </summary>
        public int GetQuestNumberInMissionById(int questId)
        {
            // A quest at index 2 gives 3; a miss gives -1 + 1 = 0.
            return Array.FindIndex(_quests, q => q.ID == questId) + 1;
        }

        public void AccomplishQuest(int id, bool trySwitchMission)
        {
            var quest = _quests.FirstOrDefault(q => q.ID == id);
            // Unknown ids and quests already done are ignored, so QuestCompleted fires once per
            // quest object.
            if (quest == null || quest.Accomplished)
            {
                return;
            }
            quest.Accomplished = true;
            QuestCompleted.Dispatch(id);
            // With false, the rank changes only through a later TryToSwitchToNextRank call.
            if (trySwitchMission)
            {
                TryToSwitchToNextRank();
            }
        }

        /// <summary>
        /// Moves to the next rank once every quest of the current set is done; the last rank is
        /// kept.
        /// </summary>
        public bool TryToSwitchToNextRank()
        {
            // An empty set, from an unknown rank or no known quest ids, never advances.
            if (_quests.Length == 0 || _quests.Any(q => !q.Accomplished))
            {
                return false;
            }
            var index = _ranks.FindIndex(r => r.rank == _rank);
            if (index < 0 || index + 1 >= _ranks.Count)
            {
                return false;
            }
            var next = _ranks[index + 1];
            // Through the setter, so the new rank's quests start with nothing done.
            CurrentRank = next.rank;
            // For example, moving to rank 4 sets the StaticScoreBoost Force grade to 3, even over
            // a higher grade.
            _grades[GetPowerupImprKey(PowerupType.StaticScoreBoost, ImprovementTarget.Force)] = next.rank - 1;
            // The events fire after the state change, so listeners see the new rank and quests.
            MissionCompleted.Dispatch(next.multiplier);
            StatsSender.OnMissionCompleted(next.multiplier);
            NewMissionAvailable.Dispatch();
            return true;
        }

        public void ResetOnOneRunQuests()
        {
            foreach (var quest in _quests.Where(q => !q.Accomplished && q.QuestInfo.InOneRun))
            {
                quest.Reset();
            }
        }

        public void ShowNextQuests(int count)
        {
            // Take applies after the filter, giving the first unfinished quests in set order; a
            // count of 0 or less shows none.
            foreach (var quest in _quests.Where(q => !q.Accomplished).Take(count))
            {
                NewQuest.Dispatch(quest.ID);
            }
        }

        public string GetPowerupImprKey(PowerupType type, ImprovementTarget target)
        {
            // For example, "PowerupGrade_Boots_Force".
            return PowerupGradeKeyPrefix + type + "_" + target;
        }

        public int GetPowerupGrade(PowerupType type, ImprovementTarget target)
        {
            int grade;
            return _grades.TryGetValue(GetPowerupImprKey(type, target), out grade) ? grade : 0;
        }

        /// <summary>
        /// A bought improvement raises its power-up to the improvement's grade; a lower one
        /// changes nothing.
        /// </summary>
        public void UpdatePowerup(string improvementId)
        {
            var key = PowerUpsSettings.GetImprovement(improvementId).Key;
            // An equal or lower grade leaves the stored one.
            if (key.Grade > GetPowerupGrade(key.Powerup, key.Target))
            {
                _grades[GetPowerupImprKey(key.Powerup, key.Target)] = key.Grade;
            }
        }

        public int GetPowerupDuration(PowerupType powerupType)
        {
            // Duration uses the Duration grade and force the Force grade, each turned into a value
            // by PowerUpsSettings.
            return PowerUpsSettings.GetDuration(powerupType, GetPowerupGrade(powerupType, ImprovementTarget.Duration));
        }

        public float GetPowerupForce(PowerupType powerupType)
        {
            return PowerUpsSettings.GetForce(powerupType, GetPowerupGrade(powerupType, ImprovementTarget.Force));
        }

        public int GetPrevPowerupDuration(PowerupType powerupType)
        {
            // One grade lower, floored at 0, so grades 0 and 1 both give the grade-0 value.
            return PowerUpsSettings.GetDuration(powerupType, Mathf.Max(GetPowerupGrade(powerupType, ImprovementTarget.Duration) - 1, 0));
        }

        public float GetPrevPowerupForce(PowerupType powerupType)
        {
            return PowerUpsSettings.GetForce(powerupType, Mathf.Max(GetPowerupGrade(powerupType, ImprovementTarget.Force) - 1, 0));
        }

        public int GetLimitPowerupDuration(PowerupType powerupType)
        {
            // Uses the configured maximum grade, at least 0, whatever grade the player holds.
            return PowerUpsSettings.GetDuration(powerupType, Mathf.Max(PowerUpsSettings.GetMaxGrade(powerupType, ImprovementTarget.Duration), 0));
        }

        public float GetLimitPowerupForce(PowerupType powerupType)
        {
            return PowerUpsSettings.GetForce(powerupType, Mathf.Max(PowerUpsSettings.GetMaxGrade(powerupType, ImprovementTarget.Force), 0));
        }

        private int FirstRank
        {
            get { return _ranks.Count > 0 ? _ranks[0].rank : 1; }
        }

        private static string QuestKey(int id)
        {
            return QuestKeyPrefix + id;
        }

        private int[] QuestIds(int rank)
        {
            var entry = _ranks.FirstOrDefault(r => r.rank == rank);
            // Ids missing from the quest table are dropped, so CreateQuests can index _questInfos
            // directly.
            return entry == null ? new int[0] : entry.questIds.Where(_questInfos.ContainsKey).ToArray();
        }

        /// <summary>
        /// Fresh copies of the rank's quests, each counted down by its done count.
        /// </summary>
        private Quest[] CreateQuests(int rank, Func<int, int> doneCount)
        {
            return QuestIds(rank).Select(id =>
            {
                var info = _questInfos[id].Clone();
                // With StartCount 10, a done count of 4 gives Count 6 and an open quest. A done
                // count of 15 clamps to 10, giving Count 0 and a done quest; a negative one clamps
                // to 0.
                var done = Mathf.Clamp(doneCount(id), 0, info.StartCount);
                info.Count = info.StartCount - done;
                return new Quest(info, id, done >= info.StartCount);
            }).ToArray();
        }

        private static IEnumerable<Tuple<PowerupType, ImprovementTarget>> GradeTargets()
        {
            // In Enum.GetValues order, which fixes the order of PowerupGrades and the saved grade
            // keys.
            foreach (PowerupType type in Enum.GetValues(typeof(PowerupType)))
            {
                if (type == PowerupType.None)
                {
                    continue;
                }
                foreach (ImprovementTarget target in Enum.GetValues(typeof(ImprovementTarget)))
                {
                    yield return Tuple.New(type, target);
                }
            }
        }

        /// <summary>
        /// What is kept: the rank, the done count of each quest of its set and every power-up
        /// grade; read from PlayerPrefs while nothing is loaded.
        /// </summary>
        private IEnumerable<KeyValuePair<string, int>> SaveValues()
        {
            if (!_loaded)
            {
                // Before LoadData, the stored values are copied as they stand, so an early save
                // carries the existing progress instead of an empty state.
                var rank = PlayerPrefs.GetInt(PlayerRankKey, FirstRank);
                yield return new KeyValuePair<string, int>(PlayerRankKey, rank);
                foreach (var id in QuestIds(rank))
                {
                    yield return new KeyValuePair<string, int>(QuestKey(id), PlayerPrefs.GetInt(QuestKey(id), 0));
                }
                foreach (var target in GradeTargets())
                {
                    var key = GetPowerupImprKey(target.First, target.Second);
                    yield return new KeyValuePair<string, int>(key, PlayerPrefs.GetInt(key, 0));
                }
                yield break;
            }

            yield return new KeyValuePair<string, int>(PlayerRankKey, _rank);
            foreach (var quest in _quests)
            {
                var info = quest.QuestInfo;
                // A done quest is saved as StartCount so that CreateQuests restores it as done. An
                // open one saves its Progress, floored at 0.
                yield return new KeyValuePair<string, int>(QuestKey(quest.ID), quest.Accomplished ? info.StartCount : Mathf.Max(info.Progress, 0));
            }
            foreach (var grade in _grades)
            {
                // After LoadData, _grades holds every grade key, plus any written since.
                yield return grade;
            }
        }

        private void OnProgress(ProgressParams[] progress)
        {
            foreach (var item in progress)
            {
                // A null name becomes empty for the name pattern, and run time is cut to whole
                // seconds.
                var gameEvent = new RunningGameEvent(item.Action, GameState.IsShieldActive, item.Name ?? string.Empty, item.Count,
                    GameState.CurrentLane, (int)GameState.RunTime, ActivePowerups());
                foreach (var quest in _quests)
                {
                    if (quest.Accomplished || !Matches(quest.QuestInfo, gameEvent))
                    {
                        continue;
                    }
                    // IsComplete then decides whether this count finishes the quest.
                    quest.QuestInfo.Count -= gameEvent.Count;
                    if (quest.QuestInfo.IsComplete)
                    {
                        StatsSender.OnQuestCompleted(quest.ID);
                        // With false, the rank stays put, so the rest of this signal still counts
                        // against the current set.
                        AccomplishQuest(quest.ID, false);
                    }
                }
            }
        }

        private bool Matches(QuestInfo info, RunningGameEvent gameEvent)
        {
            // Every condition must hold: the action shares a bit with the mask, and the name and
            // power-up patterns match. The player must be shielded when the quest asks for it, and
            // a Seconds limit applies only when above 0. For example, 30 matches an event at run
            // time 25 but not 31. An empty lane list allows any lane, and a no-crash quest needs
            // no crash.
            return (info.ActionMask & gameEvent.GameAction) != 0
                && info.NameMask.Match(gameEvent.ObjectName)
                && info.PowerupTypeMask.Match(gameEvent.ActivePowerups)
                && (!info.IsShielded || gameEvent.IsShielded)
                && (info.Seconds <= 0 || gameEvent.Seconds <= info.Seconds)
                && (info.Lanes == null || info.Lanes.Count == 0 || info.Lanes.Contains((int)gameEvent.Lane))
                && (!info.WithoutCrash || !HasCrashes);
        }

        /// <summary>
        /// The power-ups in use, by their PowerupType names, for the quests' power-up patterns.
        /// </summary>
        private string ActivePowerups()
        {
            // Joined with commas, such as "Boots,Shield", or an empty string when none is active.
            // The score multiplier adds Medal, and the superball adds ElletraLogo.
            var active = new List<string>();
            if (GameState.IsBootsUsing) active.Add(PowerupType.Boots.ToString());
            if (GameState.IsGlovesUsing) active.Add(PowerupType.Gloves.ToString());
            if (GameState.IsCupUsing) active.Add(PowerupType.Cup.ToString());
            if (GameState.IsShieldActive) active.Add(PowerupType.Shield.ToString());
            if (GameState.IsScoreMutiplierUsing) active.Add(PowerupType.Medal.ToString());
            if (GameState.IsSuperballUsing) active.Add(PowerupType.ElletraLogo.ToString());
            if (GameState.IsOnScooter) active.Add(PowerupType.Scooter.ToString());
            return string.Join(",", active.ToArray());
        }
    }
}
