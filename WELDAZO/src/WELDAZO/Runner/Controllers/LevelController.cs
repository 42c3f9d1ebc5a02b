/*
 * Builds the runner level cell by cell ahead of the player and keeps contest checkpoint tracking
 * in step with it. The signals wired in Init drive the flow: InitLevel clears the level and
 * regenerates the opening stretch, UpdateLevel runs on each update to drop segments behind the
 * player and generate new ones ahead, and the run-start signal or a contest session change sets up
 * a checkpoint manager and a progress meter. Each new segment goes through AddSegment, which hands
 * it to the pickups generator with ball parameters built from the checkpoint fields, then adds it
 * to the level model and connects it to the previous one. When a checkpoint falls within range,
 * the generator's setting is switched so that a checkpoint segment is produced; passing that
 * checkpoint projects the next expected one. Configure must run before a contest starts, because
 * InitContest and GetBallsParams read the checkpoint table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using System.Collections.ObjectModel;
using UnityEngine;
using WELDAZO.Runner.Level;
namespace WELDAZO.Runner.Controllers {
    public class LevelController : ILevelController {
        #region Implementation of ILevelController
        
        /// <summary>
        /// Number of cells a segment's end must lie behind the player before it is removed. It is
        /// also the window before the scooter-off cell in which the scooter exit segment is added,
        /// and the fallback offset for the scooter-off point.
        /// </summary>
        private const int AdditiveCellsTillRemove = 10;

        /// <inheritdoc cref="ILevelController.ToNextContestCheckPointRateChanged" />
        public event Action<ILevelController> ToNextContestCheckPointRateChanged;

        #endregion // Implementation of ILevelController

        #region Runtime variables

        /// <summary>
        /// Cell index at which the next contest checkpoint is expected; 0 means none is known.
        /// </summary>
        private int                                     _nextCheckpointExpected;
        /// <summary>
        /// Copy of _nextCheckpointExpected taken when a checkpoint setting change was requested, so
        /// the same checkpoint is not requested twice.
        /// </summary>
        private int                                     _lastCheckpointPlaced;
        /// <summary>
        /// Expected checkpoint cell before the latest projection; it is passed to pickup generation
        /// as PrevCp.
        /// </summary>
        private int                                     _previousCheckpoint;
        /// <summary>
        /// Keeps InitContest from building the checkpoint manager more than once; InitLevel and
        /// contest teardown reset it.
        /// </summary>
        private bool                                    _contestInited;
        /// <summary>
        /// Captured in InitLevel so that ReinitializeLevelIfTutorial can rebuild a level that was
        /// generated before the tutorial ended.
        /// </summary>
        private bool                                    _thisIsTutorialLevel;
        private float                                   _toNextContestCheckPointRate;
        private Model.ContestRunProgressMeter           _contestRunProgressMeter;
        /// <summary>
        /// World distances of the checkpoint triggers placed while a progress meter exists, in
        /// placement order; the front entry is dropped when the player passes a checkpoint.
        /// </summary>
        private List<float>                             _installedCheckpoints;
        /// <summary>
        /// Furthest cell sent with PlaceObjectsSignal, which is also used as the placement limit
        /// when pickups are regenerated.
        /// </summary>
        private int                                     _lastGeneratedCell;

        private Model.Config.ContestCheckPointsTable    _checkPointsTable;
        private Model.Config.ContestBallWeightTable     _ballWeightTable;
        private Model.Config.ContentBallsDistributionTable _ballsDistributionTable;
        /// <summary>
        /// Handed to every BallsParams built by GetBallsParams and cleared on level init and on
        /// contest teardown.
        /// </summary>
        private readonly Dictionary<int, int>           _installedBalls = new Dictionary<int, int>();

        #endregion // Runtime variables

        #region Injected fields

        /// <summary>
        /// The dependencies are set by property injection and must be in place before Init or any
        /// signal handler runs.
        /// </summary>
        [Inject]
        public Model.IGameState                         GameState                       { private get; set; }
        [Inject]
        public Model.Level.ILevelModel                  LevelModel                      { private get; set; }
        [Inject]
        public Level.ILevelGenerator                    LevelGenerator                  { private get; set; }
        [Inject]
        public Level.ILevelPickupsGenerator             LevelPickupsGenerator           { private get; set; }
        [Inject]
        public Model.ISettings                          Settings                        { private get; set; }
        [Inject]
        public Model.ISpeedController                   SpeedController                 { private get; set; }
        [Inject]
        public Model.IGameplayController                GameplayController              { private get; set; }
        [Inject]
        public Model.IProgressManager                   ProgressManager                 { get; set; }
        [Inject]
        public Model.ISpeedController                   SettingsController              { private get; set; }
        [Inject]
        public ContestController                        ContestController               { private get; set; }

        #endregion // Injected fields
		
        #region Signal-injected fields
        [Inject]
        public Signals.PlaceRegeneratedPickups          PlaceRegeneratedPickups         { private get; set; }
        [Inject]
        public Signals.InitializeLevelSignal            InitializeLevelSignal           { private get; set; }
        [Inject]
        public Signals.CreateStartPlaceSignal           CreateStartPlaceSignal          { private get; set; }
        [Inject]
        public Signals.UpdateLevelSignal                UpdateLevelSignal               { private get; set; }
        [Inject]
        public Signals.RemoveObjectsSignal              RemoveObjectsSignal             { private get; set; }
        [Inject]
        public Signals.RemovePickupsSignal              RemovePickupsSignal             { private get; set; }
        [Inject]
        public Signals.PlaceObjectsSignal               PlaceObjectsSignal              { private get; set; }
        [Inject]
        public Commands.PlayerCollisionController       PlayerCollisionController       { private get; set; }
        [Inject]
        public Signals.StartRunSignal                   StartRunSignal                  { get; set; }
        [Inject]
        public Signals.ProgressRestoredSignal           ProgressRestoredSignal          { get; set; }
        [Inject]
        public Signals.InitializeCameraSignal           InitializeCameraSignal          { get; set; }
        [Inject]
        public Signals.RestrictNextActionSignal         RestrictNextActionSignal        { get; set; }

        /// <inheritdoc cref="ILevelController.ToNextContestCheckPointRate" />
        public float ToNextContestCheckPointRate {
            get {
                return _toNextContestCheckPointRate;
            }
            private set {
                // The event fires only on an actual change, so the assignment made on every update
                // in UpdateLevel does not raise it each time; floats are compared exactly.
                if (_toNextContestCheckPointRate == value) {
                    return;
                }
                _toNextContestCheckPointRate = value;
                ToNextContestCheckPointRateChanged.Dispatch(this);
            }
        }

		#region Properties
        /// <summary>
        /// Controller used for managing checkpoints in current contest.
        /// </summary>
        private Model.ContestCheckPointProcessManager ContestCheckPointManager { get; set; }

        private Model.ContestRunProgressMeter ContestRunProgressMeter {
            get { return _contestRunProgressMeter; }
            set {
                // Assigning the same meter again does nothing. Replacing it disposes the old meter
                // first, and assigning null only disposes the current one.
                if (ReferenceEquals(_contestRunProgressMeter, value)) {
                    return;
                }
                if (_contestRunProgressMeter != null) {
                    _contestRunProgressMeter.Dispose();
                }
                _contestRunProgressMeter = value;
            }
        }

        /// <summary>
        /// Whether it is time to place checkpoint or it's too late.
        /// </summary>
        private bool IsCheckpointExpected {
            get {
                // Example: an expected checkpoint at cell 500 with the level generated to cell 470
                // gives a rest of 30, under 42, so a checkpoint is due; at length 450 the rest is
                // 50 and it is not yet due. A negative rest also counts as due.
                int rest = _nextCheckpointExpected - LevelModel.CellLevelLength;

                // False once this checkpoint has been requested (the last placed value equals it)
                // or when no checkpoint is known (0 or less).
                bool pointExpected = _lastCheckpointPlaced != _nextCheckpointExpected && _nextCheckpointExpected > 0 && rest < 42;
                return pointExpected;
            }
        }

        #endregion // Properties
		
        #endregion // Signal-injected fields
		
        #region Methods
		
        #region Interface
		/// <inheritdoc cref="ILevelController.Init" />
        public void Init() {
            // Hooks up the handlers that drive the class: per-update level maintenance, level
            // initialization, contest setup on run start, and the tutorial rebuild check after
            // progress is restored.
            UpdateLevelSignal.AddListener(UpdateLevel);
            InitializeLevelSignal.AddListener(InitLevel);
            StartRunSignal.AddListener(InitContest);
            ProgressRestoredSignal.AddListener(ReinitializeLevelIfTutorial);

            // A new session can set up the contest without waiting for a run start; see
            // OnContestSessionChanged.
            ContestController.SessionChanged += OnContestSessionChanged;
        }
		
        #endregion // Interface

        /// <inheritdoc cref="IConfigurable.Configure" />
        public void Configure(params IConfigTable[] configTables) {
            // First() throws when no table of the requested type is passed, so all three tables
            // must be supplied.
            _checkPointsTable = configTables.OfType<Model.Config.ContestCheckPointsTable>().First();
            _ballWeightTable = configTables.OfType<Model.Config.ContestBallWeightTable>().First();
            _ballsDistributionTable = configTables.OfType<Model.Config.ContentBallsDistributionTable>().First();
        }

        /// <summary>
        /// Moves the expected checkpoint to allow for a superball. The time left until the
        /// checkpoint, minus the superball time, is turned into distance at the current speed,
        /// added to the superball's end distance, converted to cells and pulled back by 42.
        /// Example: 6 s left at speed 5 gives 30; with an end distance of 60.1 that makes 90.1 /
        /// 0.3, which floors to 300, and the result is 258.
        /// </summary>
        public void RecalculateNextCheckpointOnSuperball(float superballEndDistance, float superballTime) {
            // There is nothing to recalculate before a contest checkpoint manager exists.
            if (ContestCheckPointManager == null) {
                return;
            }
            var timeBeforeCheckpoint = ContestCheckPointManager.ToNextPointTime - ContestCheckPointManager.CurrentTime - superballTime;
            _nextCheckpointExpected = Mathf.FloorToInt(
                (timeBeforeCheckpoint * SpeedController.CurrentRunningSpeed + superballEndDistance) / 0.3f)
                - 42;
        }

        /// <summary>
        /// Clears pickups out to 1000 cells past the generated length, generates pickups again for
        /// every segment in the model using each segment's speed settings and freshly built ball
        /// parameters, then places them up to _lastGeneratedCell.
        /// </summary>
        public void RegeneratePickups() {
            RemovePickupsSignal.Dispatch(LevelModel.CellLevelLength + 1000);
            foreach (var segment in LevelModel.Segments) {
                var speedSettings = GameplayController.GetSpeedSettings(segment.Template.DifficultyName);
                LevelPickupsGenerator.GeneratePickups(segment, speedSettings, GetBallsParams());
            }
            PlaceRegeneratedPickups.Dispatch(_lastGeneratedCell, SpeedController.CurrentRunningSpeed, SpeedController.CurrentAnimationSpeed);
        }

        /// <summary>
        /// NextCp is the expected checkpoint cell. When it is 0 and a contest is near, it is
        /// estimated from the contest's first checkpoint time at the current running speed,
        /// converted to cells. NextTiming reads index 1, so the contest's table row needs at least
        /// two entries.
        /// </summary>
        private Level.BallsParams GetBallsParams() {
            var result = new Level.BallsParams {
                ContentBallsDistributionTable = _ballsDistributionTable,
                PrevCp = _previousCheckpoint,
                NextCp = 0,
                PlayerLevel = (int)ContestController.ContestStartMultiplier,
            };
            result.NextCp = _nextCheckpointExpected;
            if (ContestController.NearestContest != null) {
                var contestId = ContestController.NearestContest.ID;
                ReadOnlyCollection<float> checkPoints = _checkPointsTable[contestId];
                if (result.NextCp == 0) {
                    result.NextCp = Mathf.FloorToInt(checkPoints[0] * SpeedController.CurrentRunningSpeed / 0.3f);
                }
                result.NextTiming = checkPoints[1];
            }

            result.InstalledBalls = _installedBalls;
            return result;
        }

		#region Handling

		/// <summary>
		/// Resets the checkpoint and ball state, clears the objects and the level model, optionally
		/// creates the start place, then generates and places segments up to 6 cells past the
		/// visible count. The checkpoint-passed handler is detached and _contestInited is cleared,
		/// so InitContest must set the contest up again.
		/// </summary>
		private void InitLevel() {
            _thisIsTutorialLevel = !GameState.TutorialFinished;
            _installedCheckpoints = new List<float>();
            _nextCheckpointExpected = _lastCheckpointPlaced = _previousCheckpoint = 0;
            _installedBalls.Clear();

            // This runs before the model is cleared, so the removal reaches 1000 cells past the
            // old level's length.
            RemoveObjectsSignal.Dispatch(LevelModel.CellLevelLength + 1000);
			LevelModel.Clear();
            // The flag suppresses the start place for this one initialization only, because it is
            // reset right after.
            if (!SkipStartSegmentGeneration)
            {
                CreateStartPlaceSignal.Dispatch();
            }
            SkipStartSegmentGeneration = false;
			// Example: with 20 visible cells, segments are generated and objects placed up to cell
			// 26.
			_lastGeneratedCell = 6 + Settings.VisibleCellsCount;
			GenerateSegments(_lastGeneratedCell);
			PlaceObjectsSignal.Dispatch(_lastGeneratedCell, SpeedController.CurrentRunningSpeed, SpeedController.CurrentAnimationSpeed);
			PlayerCollisionController.ContestCheckPointPassed -= OnPlayerCheckPointPassed;

		    _contestInited = false;
		}

        private void OnContestSessionChanged(IContestSession oldSession, IContestSession newSession) {
            // Session ends are ignored, as are new sessions that arrive after a checkpoint manager
            // already exists.
            if (newSession == null || ContestCheckPointManager != null) { return; }
            InitContest();
        }

        /// <summary>
        /// When a contest is ready, builds the checkpoint manager from the contest's table row
        /// starting at 0, projects the first expected checkpoint, listens for checkpoint passes and
        /// wraps the manager in a progress meter, at most once per level. Otherwise it tears all of
        /// this down; the meter is disposed through the property setter.
        /// </summary>
        private void InitContest() {
			if (ContestController.ContestReady && ContestController.NearestContest != null) {
			    if (!_contestInited) {
			        var id = ContestController.NearestContest.ID;
			        ReadOnlyCollection<float> checkPoints = _checkPointsTable[id];
                    ContestCheckPointManager = new Model.ContestCheckPointProcessManager(checkPoints, 0);
                    CalculateNextCheckpoint();
                    PlayerCollisionController.ContestCheckPointPassed += OnPlayerCheckPointPassed;
                    ContestRunProgressMeter = new Model.ContestRunProgressMeter(ContestCheckPointManager);
			        _contestInited = true;
                }
			}
			else {
				PlayerCollisionController.ContestCheckPointPassed -= OnPlayerCheckPointPassed;
				ContestCheckPointManager = null;
			    ContestRunProgressMeter = null;
			    _nextCheckpointExpected = _lastCheckpointPlaced = _previousCheckpoint = 0;
                _installedBalls.Clear();
                _contestInited = false;
			}
		}

        /// <summary>
        /// Shifts the current expected cell into _previousCheckpoint, then projects the player's z
        /// forward by the manager's time to the next point at the current speed and converts the
        /// result to cells. Example: z at 30.1, 10 s, speed 6 gives 90.1 / 0.3, which floors to
        /// 300.
        /// </summary>
        private void CalculateNextCheckpoint() {
            _previousCheckpoint = _nextCheckpointExpected;
            _nextCheckpointExpected = Mathf.FloorToInt(
                (GameState.PlayerPosition.z + ContestCheckPointManager.ToNextPointTime * SpeedController.CurrentRunningSpeed) / 0.3f);
        }

        /// <summary>
        /// The checkpoint timer and progress meter advance only while the game is running. Segment
        /// removal and generation run on every call, keeping segments generated 6 cells past the
        /// visible range.
        /// </summary>
        private void UpdateLevel() {
            if (GameState.IsRunning) {
                if (ContestCheckPointManager != null) {
                    ContestCheckPointManager.Update(Time.deltaTime);
                }

                if (ContestRunProgressMeter != null) {
                    var currentPos = GameState.PlayerPosition.z;
                    ContestRunProgressMeter.Update(Time.deltaTime, currentPos);
                    ToNextContestCheckPointRate = ContestRunProgressMeter.Rate;
                }
            }
          
            // Dividing by 0.3 converts the player's z position into a cell index, the same scale
            // used for every cell conversion in this class.
            var currentCellIndex = Mathf.CeilToInt(GameState.PlayerPosition.z / 0.3f);
            RemovePassedSegments(currentCellIndex);
            var desiredLength = currentCellIndex + Settings.VisibleCellsCount + 6;
            GenerateSegments(desiredLength);
            // Objects are placed in batches: only when the placed frontier falls below the visible
            // edge, and then it jumps 6 cells further. Example: at cell 100 with 20 visible cells,
            // a frontier of 119 becomes 126 and objects are placed; at 120 nothing is placed.
            if (_lastGeneratedCell < currentCellIndex + Settings.VisibleCellsCount) {
				_lastGeneratedCell = currentCellIndex + Settings.VisibleCellsCount + 6;
			    PlaceObjectsSignal.Dispatch(_lastGeneratedCell, SpeedController.CurrentRunningSpeed, SpeedController.CurrentAnimationSpeed);
			}
        }

        /// <summary>
        /// Examines segments by index, never reaching the last one in the list. A segment whose end
        /// plus 10 cells is below the player's cell is removed from the model, and the first
        /// segment that fails this test ends the walk. Example: with the player at cell 100, a
        /// segment ending at cell 89 is removed, while one ending at cell 90 stops the walk.
        /// </summary>
        private void RemovePassedSegments(int currentCellIndex) {
            var removedSegmentsList = new List<Level.Segment>();
            int distance = 0;
            for (var i = 0; i < LevelModel.Segments.Count - 1; i++) {
                var segment = LevelModel.Segments[i];
                var endCell = segment.Offset.Distance + segment.Length;
                if (endCell + AdditiveCellsTillRemove >= currentCellIndex) {
                    break;
                }
                removedSegmentsList.Add(segment);
                LevelModel.RemoveSegment(segment);
                distance = endCell;
            }
            // distance stays 0 when nothing was removed, so no removal signal is sent.
            if (distance > 0) {
                RemoveObjectsSignal.Dispatch(distance);
            }
        }

        /// <summary>
        /// Passes the superball state and the checkpoint request to the generator. A checkpoint
        /// request marks the expected cell as placed, so IsCheckpointExpected stays false until
        /// CalculateNextCheckpoint moves the expected cell.
        /// </summary>
        private void ChangeSetting(bool witchCheckpoint) {
            LevelGenerator.ChangeSetting(!GameState.IsSuperballUsing, witchCheckpoint);
            if (!witchCheckpoint) { return; }
            _lastCheckpointPlaced = _nextCheckpointExpected;
        }

	    /// <summary>
	    /// Does nothing once the level is long enough. Otherwise it extends from each segment
	    /// returned by GetNonConnectedSegments(true, true), or from scratch when that list is
	    /// empty. Scooter segments are allowed only while no superball is in use.
	    /// </summary>
	    private void GenerateSegments(int desiredDistance) {
            if (LevelModel.CellLevelLength >= desiredDistance) { return; }

            var connectedSegments = LevelModel.GetNonConnectedSegments(true, true).ToList();
            if (connectedSegments.Any()) {
                connectedSegments.ForEach(
                    x => {
                        GenerateMoreSegments(x, desiredDistance, !GameState.IsSuperballUsing);
                    });
            }
            else {
                GenerateMoreSegments(null, desiredDistance, !GameState.IsSuperballUsing);
            }
        }

        /// <summary>
        /// Adds segments until the level length reaches desiredDistance, switching to checkpoint
        /// mode first whenever a checkpoint is due and setting changes are allowed. A segment with
        /// scooter capability starts a scooter run: setting changes are blocked, the scooter-off
        /// cell is worked out from the powerup duration and speed, and segments with the same
        /// transition setting are added until within 10 cells of that cell, where an exit segment
        /// is added.
        /// </summary>
        private void GenerateMoreSegments(Level.Segment startSegment, int desiredDistance, bool includeScooterSegments) {
            // Continue from the end of the start segment if there is one.
            if (startSegment != null) {
                // The level length is set to this segment's end, so generation continues from
                // where this segment stops.
                LevelModel.CellLevelLength = startSegment.Offset.Distance + startSegment.Length;
            }
            var prevSegment = startSegment;
            // GENERATE REGULAR SEGMENTS.
            while (LevelModel.CellLevelLength < desiredDistance) {
                if (GameplayController.CanChangeSettingAndDiff && IsCheckpointExpected) {
                    ChangeSetting(true);
                    GameplayController.ResetSettingChangeProbability();
                }
                AddSegment(ref prevSegment, includeScooterSegments);
                // If we got segment with scooter end. Generate scooter segments until we reach scooter off point.
                if (prevSegment.Template.CheckForScooterCapability()) {
                    string setting = prevSegment.Template.TransitionType;

                    //скутер
                    GameplayController.CanChangeSettingAndDiff = false;

                    var scooterDuration = ProgressManager.GetPowerupDuration(Level.PowerupType.Scooter);
                    int scooterPowerupPlace = 0;
                    var scooterTrigger = prevSegment.Template.Triggers.FirstOrDefault(t => string.Equals(t.Desc.Name, "ScooterTrigger"));
                    // Without a matching ScooterTrigger (Desc is null), the powerup place stays at
                    // cell 0.
                    if (scooterTrigger.Desc != null) {
                        scooterPowerupPlace = prevSegment.Offset.Distance + scooterTrigger.Position.Distance;
                    }
                    var speedSettings = GameplayController.GetSpeedSettings(prevSegment.Template.DifficultyName);
                    // Example: a 5 s scooter at speed 6 covers a distance of 30, which is 100
                    // cells (CeilToInt rounds any fraction up); with the trigger at cell 400, the
                    // scooter ends at cell 500.
                    var scooterDurationInCells = Mathf.CeilToInt(scooterDuration * speedSettings.RunningSpeed / 0.3f);
                    var scooterOffCell = scooterDurationInCells + scooterPowerupPlace;

                    // Generate ALLSCOOT segments.
                    while (LevelModel.CellLevelLength < scooterOffCell) {
                        AddSegment(ref prevSegment, true, setting);
                        // Get additive segment length.
                        const int cellsCount = AdditiveCellsTillRemove;

                        // SIMPLE SCOOTER. Generate to scooter off point.
                        if (scooterOffCell - LevelModel.CellLevelLength < cellsCount) {

                            // Generate scooter exit segment
                            ChangeSetting(IsCheckpointExpected);
                            AddSegment(ref prevSegment, true);
                            var scooterEndTrigger = prevSegment.Template.Triggers.FirstOrDefault(t => string.Equals(t.Desc.Name, "ScooterEnd"));
                            // The off point is in world units: the segment start plus the
                            // ScooterEnd trigger's cell, or plus 10 cells when there is no such
                            // trigger, multiplied by 0.3.
                            var scooterOff = 0.3f * (prevSegment.Offset.Distance + (scooterEndTrigger.Desc != null ? scooterEndTrigger.Position.Distance : cellsCount));

                            GameState.ScooterOffPoints.Add(scooterOff);

                            break;
                        }
                    }
                    // Setting changes are enabled again and the change probability is reset once
                    // the scooter run is finished.
                    GameplayController.CanChangeSettingAndDiff = true;
                    GameplayController.ResetSettingChangeProbability();
                }
            }
        }

        /// <summary>
        /// Generates a segment at the current level length, passing the optional setting to the
        /// generator. Checkpoint segments go to AddCheckPointSegment. Other segments get pickups,
        /// are added to the model and are connected to prevSegment. prevSegment is advanced by ref
        /// so the caller's loop keeps chaining segments.
        /// </summary>
        private void AddSegment(ref Level.Segment prevSegment, bool includeScooterSegments, string setting = null) {
            var newSegment = LevelGenerator.GenerateSegment(new Level.Position(0, LevelModel.CellLevelLength), includeScooterSegments, setting);
            if (newSegment.Template.IsCheckPointSegment) {
                AddCheckPointSegment(ref prevSegment, newSegment);
            } else {
                var speedSettings = GameplayController.GetSpeedSettings(newSegment.Template.DifficultyName);
                LevelPickupsGenerator.GeneratePickups(newSegment, speedSettings, GetBallsParams());
                LevelModel.AddSegment(newSegment);
                if (prevSegment != null) {
                    LevelModel.ConnectSegment(prevSegment, newSegment);
                }
                prevSegment = newSegment;
            }
        }

        /// <summary>
        /// The checkpoint cell is the segment offset plus the first checkpoint trigger's position,
        /// or the segment start when no valid trigger exists. While a progress meter exists, the
        /// world distance is recorded and reported to the meter. Pickups are generated with NextCp
        /// set to this cell in place of the expected one.
        /// </summary>
        private void AddCheckPointSegment(ref Level.Segment prevSegment, Level.Segment newSegment) {
            var speedSettings = GameplayController.GetSpeedSettings(newSegment.Template.DifficultyName);

            var firstCheckPoint = newSegment.Template.Triggers.FirstOrDefault(t => t.IsCheckPointTrigger());

            var checkpointCell = firstCheckPoint.IsValid() ? (newSegment.Offset + firstCheckPoint.Position).Distance : newSegment.Offset.Distance;
            // Example: checkpoint cell 500 becomes a distance of about 150.
            var distance = checkpointCell * 0.3f;
            if (ContestRunProgressMeter != null) {
                _installedCheckpoints.Add(distance);
                ContestRunProgressMeter.TriggerInstantiated(distance);
            }
            var ballsParams = GetBallsParams();
            ballsParams.NextCp = checkpointCell;
            LevelPickupsGenerator.GeneratePickups(newSegment, speedSettings, ballsParams);
            LevelModel.AddSegment(newSegment);
            if (prevSegment != null) {
                LevelModel.ConnectSegment(prevSegment, newSegment);
            }
            prevSegment = newSegment;
        }

        /// <summary>
        /// Acts only while a progress meter exists: it drops the oldest recorded checkpoint
        /// distance, notifies the meter, refreshes the rate, and projects the next expected
        /// checkpoint from the player's current position.
        /// </summary>
        private void OnPlayerCheckPointPassed() {
            if (ContestRunProgressMeter != null) {
                _installedCheckpoints.RemoveAt(0);
                ContestRunProgressMeter.PlayerTriggered();
                ToNextContestCheckPointRate = ContestRunProgressMeter.Rate;
                CalculateNextCheckpoint();
            }
        }
		
        #endregion // Handling

        #region Implementation of ILevelController

        public float GetLeftSecondsToNextCheckpoint() {
            // The meter exists only between contest setup and teardown in InitContest.
            return _contestRunProgressMeter.GetLeftSecondsToNextCheckpoint();
        }
		
        /// <summary>
        /// InitLevel reads this flag to skip the start place once and then sets it back to false.
        /// </summary>
        public bool SkipStartSegmentGeneration {
            get;
            set;
        }

	    #endregion // Implementation of ILevelController
		
        /// <summary>
        /// Returns time (in seconds) from beginning of the current level to the nearest checkpoint in when
        /// contest becomes ready.
        /// </summary>
        public float GetSecondsToNextCheckpoint() {
            // Reads the manager that InitContest creates; it is null outside a contest.
            return ContestCheckPointManager.ToNextPointTime;
        }

        private void ReinitializeLevelIfTutorial() {
            // Rebuilds only a level that was generated as a tutorial, once the tutorial is
            // finished and the game is neither running nor waiting for a save. The camera is reset
            // before the level, and player actions are then unrestricted.
            if (_thisIsTutorialLevel && GameState.TutorialFinished && !GameState.IsRunning && !GameState.IsWaitingForSave) {
                InitializeCameraSignal.Dispatch();
                InitializeLevelSignal.Dispatch();
                RestrictNextActionSignal.Dispatch(Mediators.PlayerMediator.PlayerAction.Unrestricted);
            }
        }
		
        #endregion // Methods
    }
}
