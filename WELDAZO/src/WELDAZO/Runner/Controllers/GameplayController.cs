/*
 * Drives difficulty and setting progression during a run. Configure loads difficulty rows (name,
 * speed ID, score threshold) and tuning variables, and Reset must come after it because Reset
 * indexes the loaded list to start the level generator at the first difficulty. Update, called
 * from outside, steps to the next difficulty once the run score passes its threshold.
 * Segment-added signals build up a probability that triggers a setting change when it reaches 1,
 * and segment-entered signals apply speed settings.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using UnityEngine;
using System;

namespace WELDAZO.Runner.Controllers
{
    public class GameplayController : IConfigurable, IGameplayController
    {
        private const string TauVariableName = "SettingChangeTau";
        private const string PpcVariableName = "BasePointsPerCell";
        private const string TimeCardName = "TimeCard";
        private const string SuperkickBonusName = "SuperkickBonusValue";

        private const int MaxLogLines = 2048;

        /// <summary>
        /// Both indices point into _difficulties. ChangeDifficulty keeps next at current + 1,
        /// capped at the last entry, so the two are equal only at the last difficulty.
        /// </summary>
        private int _currentDifficultyIndex;
        private int _nextDifficultyIndex;

        [Inject]
        public IGameState GameState { get; set; }

        [Inject]
        public WELDAZO.Runner.Level.ILevelGenerator LevelGenerator { get; set; }

        [Inject]
        public ILevelDatabase LevelDatabase { get; set; }

        [Inject]
        public ISpeedController SpeedController { get; set; }

        [Inject]
        public SegmentAddedSignal SegmentAddedSignal { get; set; }

        [Inject]
        public LevelSegmentEnteredSignal LevelSegmentEnteredSignal { get; set; }

        [Inject]
        public StopShowingHeadstartSignal StopShowingHeadstartSignal { get; private set; }

        /// <summary>
        /// Kept in config row order, minus any names the level database lacks. Update relies on
        /// this order when stepping up.
        /// </summary>
        private readonly List<DifficultyDesc> _difficulties = new List<DifficultyDesc>();

        /// <summary>
        /// Added to the probability on each segment. It stays 0, or keeps its earlier value, when
        /// the config has no tau row.
        /// </summary>
        private float _settingTau;
        /// <summary>
        /// Distance at which the current setting began. Segment distances in OnSegmentAdded are
        /// measured from here.
        /// </summary>
        private int _settingStartDistance;
        private float _settingChangeProbability;

        private readonly Queue<string> _logQueue = new Queue<string>();
        /// <summary>
        /// Starts true each run and is cleared only by the stop-headstart signal, so no difficulty
        /// change happens during a headstart.
        /// </summary>
        private bool _isHeadstartShowing = true;

        public IEnumerable<string> Difficulties
        {
            get { return _difficulties.Select(x => x.LevelDifficulty); }
        }

        public string LogText
        {
            get { return string.Join(string.Empty, _logQueue.ToArray()); }
        }

        /// <summary>
        /// Gates setting changes in OnSegmentAdded as well as difficulty changes in Update.
        /// </summary>
        public bool CanChangeSettingAndDiff { get; set; }

        public float TimeCard { get; private set; }

        public string SuperkickBonus { get; private set; }

        /// <summary>
        /// Must run after Configure, since it reads the first difficulty entry to initialise the
        /// generator.
        /// </summary>
        public void Reset()
        {
            _logQueue.Clear();
            ChangeDifficulty(0);
            LevelGenerator.Init(_difficulties[_currentDifficultyIndex].LevelDifficulty);
            SpeedController.Reset();
            
            _settingStartDistance = 0;
            _settingChangeProbability = 0;

            // Restores Unity's global time scale to normal speed.
            Time.timeScale = 1;
            CanChangeSettingAndDiff = true;

            _isHeadstartShowing = true;
        }

        public void ResetSettingChangeProbability()
        {
            _settingChangeProbability = 0;
        }

        public void Update()
        {
            // Steps up only when a next difficulty exists, the run score strictly exceeds its
            // Points, the headstart is over, no superball is in use and changes are allowed. With
            // thresholds 0, 500, 1500 and a score of 501 at index 0, it moves to index 1 and next
            // becomes 2.
            if (_nextDifficultyIndex != _currentDifficultyIndex
                    && (GameState.RunScore > _difficulties[_nextDifficultyIndex].Points)
                    && !_isHeadstartShowing
                    && !GameState.IsSuperballUsing
                    && CanChangeSettingAndDiff
                )
            {
                // The generator may refuse. The index then stays as it is and the check repeats on
                // the next Update.
                if (LevelGenerator.TryChangeDifficulty(_difficulties[_nextDifficultyIndex].LevelDifficulty))
                {
                    ChangeDifficulty(_nextDifficultyIndex);
                }
            }
        }

        public SpeedSettings GetSpeedSettings(string difficultyName)
        {
            // The lookup uses the current difficulty's SpeedID. When no speed setting has that ID,
            // FirstOrDefault yields the type's default.
            var speedId = _difficulties[_currentDifficultyIndex].SpeedID;
            return SpeedController.SpeedSettings.FirstOrDefault(x => x.ID == speedId);
        }

        public void Configure(params IConfigTable[] configTables)
        {
            // Clearing first lets Configure run again without duplicating rows.
            _difficulties.Clear();

            var difficultyTable = configTables.OfType<DifficultyConfigTable>().FirstOrDefault();
            // Each row is read as column 0 name, column 1 speed ID, column 2 score threshold.
            for (var i = 0; i < difficultyTable.RowsCount; i++)
            {
                _difficulties.Add(new DifficultyDesc()
                {
                    LevelDifficulty = difficultyTable.GetString(i, 0),
                    SpeedID = difficultyTable.GetInt(i, 1),
                    Points = difficultyTable.GetInt(i, 2),
                });
            }

            var variablesTable = configTables.OfType<VariablesConfigTable>().FirstOrDefault();

            // Variables are found by name in column 0, among rows with at least two columns.
            // FindIndex returns -1 when the name is absent.
            var tau = variablesTable.Rows.ToList().FindIndex(x => x.Length >= 2 && x[0] == TauVariableName);
            var ppc = variablesTable.Rows.ToList().FindIndex(x => x.Length >= 2 && x[0] == PpcVariableName);
            var timeCard = variablesTable.Rows.ToList().FindIndex(x => x.Length >= 2 && x[0] == TimeCardName);
            var superkickBonus = variablesTable.Rows.ToList().FindIndex(x => x.Length >= 2 && x[0] == SuperkickBonusName);

            // Only tau is guarded. When its row is missing, _settingTau keeps its current value.
            if (tau != -1)
            {
                _settingTau = variablesTable.GetFloat(tau, 1);
            }

            GameState.BasePointsPerCell = variablesTable.GetInt(ppc, 1);
            TimeCard = variablesTable.GetFloat(timeCard, 1);
            SuperkickBonus = variablesTable.GetString(superkickBonus, 1);

            // Drops difficulties whose names the level database doesn't list and keeps the rest in
            // config order.
            _difficulties.RemoveAll(x => !LevelDatabase.Difficulties.Contains(x.LevelDifficulty));
        }

        /// <summary>
        /// Runs after injection, once the signal properties are set, to subscribe the three
        /// handlers.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            SegmentAddedSignal.AddListener(OnSegmentAdded);
            LevelSegmentEnteredSignal.AddListener(OnSegmentEntered);
            StopShowingHeadstartSignal.AddListener(OnStopShowingHeadstartSignal);
        }

        private void OnSegmentAdded(Segment segment)
        {
            // How far the segment's start lies past the point where the current setting began.
            var segmentDistanceFromStart = segment.Offset.Distance - _settingStartDistance;

            if (segmentDistanceFromStart > 0)
            {
                var endDistanceFromStart = segmentDistanceFromStart + segment.Length;
                // The accumulated probability plus tau is scaled by the ratio of the segment's end
                // distance to its start distance, then the template's DeltaTau is added. Example:
                // start 100, length 50, probability 0.2, tau 0.1, DeltaTau 0.05 gives 150 × 0.3 /
                // 100 + 0.05 = 0.5.
                _settingChangeProbability = endDistanceFromStart * (_settingChangeProbability + _settingTau) / segmentDistanceFromStart + segment.Template.DeltaTau;
            }
            else
            {
                // A segment starting at or before the setting start resets the probability. This
                // also keeps the division above from using zero.
                _settingChangeProbability = 0;
            }

            AddFormattedLogLine("{3} Added segment \"{0}\". Current tau is {1}. SegmentTemplate dtau is {2}", 
                segment.Template.Name, _settingChangeProbability, segment.Template.DeltaTau, DateTime.Now.ToString("HH:mm:ss.fff"));

            // On reaching 1, the setting switches and measuring restarts from this segment's end.
            // A segment that starts exactly there gets distance 0 and resets the probability
            // again.
            if (CanChangeSettingAndDiff && _settingChangeProbability >= 1)
            {
                ChangeSetting();

                _settingStartDistance = segment.Offset.Distance + segment.Length;
                _settingChangeProbability = 0;
            }
        }

        private void OnSegmentEntered(Segment segment)
        {
            // Applies the speed settings looked up for the entered segment.
            SpeedController.CurrentSpeedSettings = GetSpeedSettings(segment.EffectiveDifficulty);
        }

        private void ChangeDifficulty(int difficultyIndex)
        {
            // With an empty list lastIndex is -1 and Clamp yields -1, which the check below
            // guards.
            var lastIndex = _difficulties.Count - 1;

            _currentDifficultyIndex = Mathf.Clamp(difficultyIndex, 0, lastIndex);
            _nextDifficultyIndex = Mathf.Min(_currentDifficultyIndex + 1, lastIndex);

            if (_currentDifficultyIndex != -1)
            {
                AddFormattedLogLine("Changed difficulty to \"{0}\". Score is {1}", _difficulties[_currentDifficultyIndex].LevelDifficulty, GameState.RunScore);
            }
        }

        private void ChangeSetting()
        {
            LevelGenerator.ChangeSetting(!GameState.IsSuperballUsing, false);
            AddFormattedLogLine("Changed setting to \"{0}\"", LevelGenerator.CurrentSettingName);
        }

        private void AddLogLine(string line)
        {
        }

        private void AddFormattedLogLine(string format, params object[] args)
        {
        }

        private void OnStopShowingHeadstartSignal()
        {
            _isHeadstartShowing = false;
        }

        /// <summary>
        /// One config row: the level difficulty name, the speed ID used by GetSpeedSettings, and
        /// the run score Update requires before moving to it.
        /// </summary>
        private struct DifficultyDesc
        {
            public string LevelDifficulty;
            public int SpeedID;
            public int Points;
        }
    }
}
