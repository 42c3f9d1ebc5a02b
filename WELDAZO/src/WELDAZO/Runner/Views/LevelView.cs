/*
 * Builds the visible track of a runner level from segment templates and tears it down again,
 * taking track objects from a pool and sending them back once the player is past them.
 * PlaceObjects walks the registered segments and yields one frame per segment. For the distance
 * window from _generatedTill up to the requested end, it spawns obstacles, triggers, environment,
 * details, coins and pickups, and files each object in a category list. The Clear and Remove
 * methods later scan those lists by world z, return the objects behind a point to the pool and
 * drop them from the lists, and report pickups that were passed without being collected. Level
 * distances become world z through a factor of 0.3, and _generatedTill is the shared bound that
 * stops successive passes from spawning the same object twice. A coroutine ramps a global shader
 * distortion vector in after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Level;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.ObjectPool;
using System;
using WELDAZO.Animation;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Utility;
using WELDAZO.Runner.Commands.Enums;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Params;
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Views {
    public class LevelView : View {
        /// <summary>
        /// Raised at the end of each PlaceObjects pass that actually places anything, after the new
        /// groups have their surfaces and batching set up.
        /// </summary>
        public event Action ObjectsPlaced;

        [Inject]
        public IPoolManager PoolManager { private get; set; }
        
        [Inject]
        public IMockPropsChanger MockChanger { private get; set; }

        [Inject]
        public DebugInfoSignal DebugSignal { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public ILevelController LevelController { private get; set; }

        [SerializeField]
        public const float VerticalRaycastDistance = 1.0f;

        [SerializeField]
        public const float VerticalRaycastOffset = 0.6f;

        [SerializeField]
        public bool PrintDiagnostics;

        [SerializeField]
        private bool _applyRandomTransform;

        [SerializeField]
        private StorableAnimationCurve _jumpingCurve;

        [SerializeField]
        public int VisibleCellsCount = 50;

        [SerializeField]
        public GameObject[] Prefabs;

        [SerializeField]
        private GameObject _errorPrefab;

		[SerializeField]
		private GameObject _coinPrefab;

        [SerializeField] 
        private GameObject _startPlacePrefab;

        [SerializeField]
        private GameObject _levelPartRootObject;

        [SerializeField]
        private float _distortionActivateDelay = 10;

        [SerializeField]
        private float _distortionActivateTime = 1;

        /// <summary>
        /// Full-strength value pushed to the global shader vector "distortionAmount".
        /// SmoothActivateDistortionCoroutine lerps from zero up to this value.
        /// </summary>
        public readonly Vector4 distortionAmount = new Vector4(0.022f, -0.007f, 0, 0);

        [SerializeField]
        private float _jumpCoinsYFactor = 1;

        /// <summary>
        /// Level-part roots filled by AddSurfaceForLevelPart. RemoveLevelPart returns those whose
        /// Distance is below its cut point.
        /// </summary>
        private readonly List<LevelPartObjectBehavior> _meshRootObjs = new List<LevelPartObjectBehavior>();
        private readonly List<GameObject> _environment = new List<GameObject>();
        private readonly List<GameObject> _obstacles = new List<GameObject>();
        private readonly List<GameObject> _triggers = new List<GameObject>();
        private readonly List<GameObject> _pickups = new List<GameObject>();

        /// <summary>
        /// Environment and detail objects that carry an ObstacleObject. They are kept apart from
        /// _obstacles until TryAddToObstacles promotes them.
        /// </summary>
        private readonly List<GameObject> _decorObstacles = new List<GameObject>();
        
        /// <summary>
        /// Moving obstacles are kept only here, not in _obstacles, so UpdateMovingObstacles can
        /// drive them each frame.
        /// </summary>
        private readonly List<GameObject> _movingObstacles = new List<GameObject>();

        private readonly List<GameObject> _statTriggers = new List<GameObject>();
        
        /// <summary>
        /// Daily challenge objects keyed by GameObject instance ID. ReturnObjectToPool removes the
        /// entry, so a pooled instance can be added again when it is reused.
        /// </summary>
        private readonly Dictionary<int, DailyChallengeCompositeObject> _dailyChallengeObjectsDict =
            new Dictionary<int, DailyChallengeCompositeObject>();

        public IEnumerable<DailyChallengeCompositeObject> DailyChallengeObjects
        {
            get { return _dailyChallengeObjectsDict.Values; }
        }
        
        private readonly List<Segment> _segments = new List<Segment>();

        /// <summary>
        /// World z values written by PlaceTriggers for Clear and Event triggers. ClearTrafficJams
        /// reads them as consecutive pairs (index 0 with 1, 2 with 3, and so on).
        /// </summary>
        private readonly List<float> _clearTriggers = new List<float>();

        /// <summary>
        /// Drained in LateUpdate, at most MaxObjectReturnedToPoolPerFrame objects per frame.
        /// </summary>
        private readonly Queue<GameObject> _returnToPoolQueue = new Queue<GameObject>(MaxObjectReturnedToPoolPerFrame);

        /// <summary>
        /// Lookup of Prefabs by GameObject name, built once in OnEnable. If two prefabs share a
        /// name, the first one wins.
        /// </summary>
        private Dictionary<string, GameObject> _prefabsDictionary;
        /// <summary>
        /// Coin prefab cache, starting empty and filled lazily by GetCoinPrefabFromArray from
        /// _prefabsDictionary.
        /// </summary>
        private Dictionary<string, GameObject> _coinsPrefabsDictionary;

        private GameObject _pickupsGroup;
        private GameObject _obstacleGroup;
        private GameObject _detailGroup;
        private GameObject _envGroup;

        private GameObject _startPlace;

        /// <summary>
        /// Level distance up to which objects have already been placed. At -1 nothing has been
        /// placed, and because NotInRange treats the start as inclusive, distance 0 falls into the
        /// first window.
        /// </summary>
        private int _generatedTill = -1;

        /// <summary>
        /// Sideways collider shift per lane for an impassable obstacle next to another impassable
        /// one: lane -1 gives +0.04, lane 0 gives 0 and lane 1 gives -0.04.
        /// </summary>
        private const float ImpassableObstaclesOffset = -0.04f;

        private const int MaxObjectReturnedToPoolPerFrame = 32;
        
        /// <summary>
        /// Guard that lets only one distortion ramp run at a time. Clearing it from elsewhere makes
        /// the running coroutine end early without applying the full amount.
        /// </summary>
        private bool _isDistortionCoroutineRunning;
        
        /// <summary>
        /// Current ramp progress from 0 to 1. It is reset to 0 by CreateStartSegment and at the
        /// start of each ramp.
        /// </summary>
        public float DistortionRate { get; private set; }

        /// <summary>
        /// Toggles the ON/OFF keyword pair together, so shaders see exactly one of the two enabled.
        /// </summary>
        public static void EnabledDistortion(bool enable)
        {
            if (enable)
            {
                Shader.EnableKeyword("DISTORTION_ON");
                Shader.DisableKeyword("DISTORTION_OFF");
            }
            else
            {
                Shader.DisableKeyword("DISTORTION_ON");
                Shader.EnableKeyword("DISTORTION_OFF");
            }
        }

        public void ApplyDistortionAmount(Vector4 value)
        {
            Shader.SetGlobalVector("distortionAmount", value);
        }
        
        /// <summary>
        /// Passes the player position to every registered moving obstacle. Entries without a
        /// MovingObstacle component are skipped.
        /// </summary>
        public void UpdateMovingObstacles(float playerPosition)
        {
            for (int i = 0, count = _movingObstacles.Count; i < count; i++)
            {
                var mOb = _movingObstacles[i].GetComponent<MovingObstacle>();
                if (mOb) mOb.UpdateMovingObstacle(playerPosition);
            }
        }

        /// <summary>
        /// Null slots in Prefabs are replaced with the error prefab before base.Awake. Without
        /// this, OnEnable would read go.name on a null entry while building the lookup.
        /// </summary>
        protected override void Awake()
        {
            for(int i = 0; i < Prefabs.Length; i++)
            {
                if(Prefabs[i] == null)
                {
                    Prefabs[i] = _errorPrefab;
                }
            }
            base.Awake();

            PrintDiagnostics = false;
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Runs on every enable, but the lookups are built only the first time, so later changes to
        /// Prefabs are not picked up.
        /// </summary>
        private void OnEnable()
        {
            if (_prefabsDictionary == null)
            {
                _prefabsDictionary = new Dictionary<string, GameObject>();
                _coinsPrefabsDictionary = new Dictionary<string, GameObject>();
                foreach(var go in Prefabs)
                {
                    if(!_prefabsDictionary.ContainsKey(go.name))
                    {
                        _prefabsDictionary.Add(go.name, go);
                    }
                }
            }
        }

        private void OnDisable()
        {
            _isDistortionCoroutineRunning = false;
        }

        /// <summary>
        /// Pool returns that were queued are finished after all Update work for the frame.
        /// </summary>
        private void LateUpdate()
        {
            ProcessReturnToPoolQueue();
        }

        /// <summary>
        /// Starts a fresh track: it spawns the start place, chooses its animator trigger by
        /// tutorial state and resets _generatedTill to -1, so the next PlaceObjects begins at
        /// distance 0. Clearing the distortion flag stops a running ramp, and the rate and shader
        /// vector return to zero.
        /// </summary>
        public void CreateStartSegment()
        {
            _isDistortionCoroutineRunning = false;
            _startPlace = Instantiate(_startPlacePrefab);
            var animator = _startPlace.GetComponent<Animator>();
            if (animator != null)
                animator.SetTrigger(GameState.TutorialFinished ? "InitialStop" : "InitialMove");
            _startPlace.transform.parent = gameObject.transform;
            _generatedTill = -1;
            DistortionRate = 0;
            ApplyDistortionAmount(Vector4.zero);
        }
        
        /// <summary>
        /// The coroutine returns at once if a ramp is already running, so repeated calls do not
        /// stack.
        /// </summary>
        public void SmoothActivateDistortion()
        {
            StartCoroutine(SmoothActivateDistortionCoroutine());
        }

        /// <summary>
        /// Registered segments are only placed on the next PlaceObjects or PlaceRegeneratedPickups
        /// call.
        /// </summary>
        public void AddSegment(Segment segment)
        {
            _segments.Add(segment);
        }

        /// <summary>
        /// Moves a decor obstacle into _obstacles, so obstacle clearing, stats and
        /// RemoveObjectFromTrack treat it as a track obstacle. Objects that are not decor obstacles
        /// are ignored.
        /// </summary>
        public void TryAddToObstacles(GameObject go)
        {
            if (!_decorObstacles.Contains(go))
                return;
            
            _decorObstacles.Remove(go);
            _obstacles.Add(go);
        }
        
        /// <summary>
        /// Places every object whose absolute distance lies in [_generatedTill, end) and then sets
        /// _generatedTill to end. The next window therefore starts exactly where this one stopped,
        /// with no overlap. A request that does not reach past _generatedTill does nothing.
        /// </summary>
        public IEnumerator PlaceObjects(int end, float runningSpeed, float animSpeed)
        {
            if (end <= _generatedTill)
                yield break;
        
            // Each pass gets its own group objects, named with the end distance, under this view.
            var pickupsGroupTmp = new GameObject("Pickups_" + end);
            pickupsGroupTmp.transform.parent = gameObject.transform;
            var obstacleGroupTmp = new GameObject("Obstacles_" + end);
            obstacleGroupTmp.transform.parent = gameObject.transform;
            var detailGroupTmp = new GameObject("Details_" + end);
            detailGroupTmp.transform.parent = gameObject.transform;
            var envGroupTmp = new GameObject("Environment_" + end);
            envGroupTmp.transform.parent = gameObject.transform;

            // Mesh objects gathered from BehaviourForBatching components of the new objects. They
            // are handed to the batching groups after placement.
            var newBachableObjectsOnStart = new List<GameObject>();
		
            // A copy: segments added while this pass waits a frame lie past its end.
            foreach (var segment in _segments.ToList())
            {
                PlaceObstacles(segment, obstacleGroupTmp, end, runningSpeed, animSpeed, newBachableObjectsOnStart);
                PlaceTriggers(segment, end);
                PlaceEnvironment(segment, envGroupTmp, end, newBachableObjectsOnStart);
                PlaceDetails(segment, detailGroupTmp, end, newBachableObjectsOnStart);
                PlaceCoins(segment, end, runningSpeed);
                PlacePickups(segment, end);

                yield return null;
            }

            // Set only after the segment loop, because every Place call above uses _generatedTill
            // as the lower bound of the window.
            _generatedTill = end;

            // The detail group gets no surface here. Only pickups, obstacles and environment are
            // registered into _meshRootObjs.
            var levelPartSurface = pickupsGroupTmp.AddSurfaceForLevelPart(_levelPartRootObject, GroupType.Pickups, _meshRootObjs);
            levelPartSurface.UpdateCollider();
            levelPartSurface = obstacleGroupTmp.AddSurfaceForLevelPart(_levelPartRootObject, GroupType.Obstacles, _meshRootObjs);
            levelPartSurface.UpdateCollider();
            levelPartSurface = envGroupTmp.AddSurfaceForLevelPart(_levelPartRootObject, GroupType.Environment, _meshRootObjs);
            levelPartSurface.UpdateCollider();

            // Every BehaviourForBatching under this view receives every collected mesh object.
            foreach (var bachableObj in newBachableObjectsOnStart)
            {
                var batchingGroups = GetComponentsInChildren<BehaviourForBatching>();
                for (var i = 0; i < batchingGroups.Length; i++)
                {
                    var batching = batchingGroups[i];
                    batching.SpawnBatchableObject(bachableObj);
                }
            }

            ObjectsPlaced.Dispatch();
        }

        /// <summary>
        /// Places only pickups, in segments that overlap the window from _generatedTill to end. A
        /// segment qualifies if it spans _generatedTill, spans end, or lies wholly between them.
        /// With _generatedTill 100 and end 150, a segment from 90 to 110 or from 120 to 130
        /// qualifies, one from 160 to 200 does not. Each pickup still passes NotInRange, and
        /// _generatedTill is not advanced.
        /// </summary>
        public void PlaceRegeneratedPickups(int end, float runningSpeed, float animSpeed)
        {
            foreach (var segment in _segments)
            {
                var segmentStart = segment.Offset.Distance;
                var segmentEnd = segment.Offset.Distance + segment.Length;
                if (segmentStart <= _generatedTill && segmentEnd >= _generatedTill ||
                    segmentStart <= end && segmentEnd >= end ||
                    segmentStart >= _generatedTill && segmentEnd <= end)
                {
                    PlacePickups(segment, end);
                }
            }
        }

        /// <summary>
        /// A prop whose named prefab has a MovingObstacle takes the moving path: its motion
        /// settings are copied from that prefab onto the pooled instance, which may be a
        /// mock-substituted prefab. Every other prop gets random transforms, an
        /// impassable-neighbour check and obstacle data, then goes into _obstacles and the batching
        /// list.
        /// </summary>
        private void PlaceObstacles(Segment segment, GameObject groupGO, int end, float runningSpeed, float animSpeed, List<GameObject> batchingObjects = null)
        {
            for (int i = 0, count = segment.Template.Props.Length; i < count; i++)
            {
                var prop = segment.Template.Props[i];
                if (NotInRange(prop.Position.Distance, segment.Offset, _generatedTill, end))
                    continue;
                
                GameObject prefab;
                GameObject obj = null;
                bool alreadyProcessed = false;
                if (_prefabsDictionary.TryGetValue(prop.Desc.Name, out prefab))
                {
                    var mOb = prefab.GetComponent<MovingObstacle>();
                    if (mOb != null)
                    {
                        prefab = GetPrefabFromArray(MockChanger.GetPrefabNameForMock(prop.Desc.Name, segment.Template.DecorName));
                        obj = GetObjectFromPool(prefab, Vector3.zero, prop.Position, segment);

                        MoveDirection moveDirection;
                        float moveSpeed;
                        float moveDistance;
                        int moveAccel;
                        List<TrajectoryPoint> moveTrajectory;
                        AnimationCurve moveCurve;
                        int fadeDistance;
                        int placeInX;
                        mOb.GetParameters(out moveDirection, out moveSpeed, out moveDistance, out moveAccel,
                            out moveTrajectory, out moveCurve, out fadeDistance, out placeInX);
                        // The pooled instance may lack the component if the mock replaced the
                        // prefab, so it is added before the copied parameters are applied.
                        mOb = obj.GetComponent<MovingObstacle>();
                        if (!mOb)
                            mOb = obj.AddComponent<MovingObstacle>();
                        mOb.SetParameters(moveDirection, moveSpeed, moveDistance, moveAccel, moveTrajectory, moveCurve,
                            fadeDistance, placeInX);
                        // Moving obstacles are not added to the batching list, since they move.
                        _movingObstacles.Add(obj);
                        mOb.InitMovingObstacle(runningSpeed, animSpeed);
                        alreadyProcessed = true;
                    }
                }
                
                if (!alreadyProcessed)
                {
                    var prefabNameForMock = MockChanger.GetPrefabNameForMock(prop.Desc.Name, segment.Template.DecorName);
                    prefab = GetPrefabFromArray(prefabNameForMock);
                    obj = GetObjectFromPool(prefab, Vector3.zero, prop.Position, segment);

                    var propPosStart = prop.Position.Distance;
                    // Prop extent in level distance units, used for the overlap test against props
                    // in neighbouring lanes.
                    var propPosEnd = propPosStart + prop.Desc.Shape.Bounds.Lenght;

                    var rands = obj.GetComponentsInChildren<RandomizeTransform>();
                    bool isBlockedImpassable = false;
                    // A prop counts as blocked when a prop in a directly adjacent lane (lane
                    // difference exactly 1) is impassable and has its start or end inside this
                    // prop's span. Example: this prop in lane 0 covers 10 to 14, a neighbour in
                    // lane 1 covers 12 to 20, so 12 lies in 10..14 and the prop is blocked. Only
                    // the neighbour's endpoints are tested.
                    for (int j = 0, cnt = segment.Template.Props.Length; j < cnt; j++)
                    {
                        var prop1 = segment.Template.Props[j];
                        var prop1PosStart = prop1.Position.Distance;
                        var prop1PosEnd = prop1PosStart + prop1.Desc.Shape.Bounds.Lenght;

                        if (Math.Abs(prop1.Position.Lane - prop.Position.Lane) == 1 && MockChanger.GetObstacleTypeForMock(prop1.Desc.Name, segment.Template.DecorName) == ObstacleType.Impassable && 
                            ((prop1PosStart >= propPosStart && prop1PosStart <= propPosEnd) || (prop1PosEnd >= propPosStart && prop1PosEnd <= propPosEnd)))
                        {
                            isBlockedImpassable = true;
                            break;
                        }
                    }

                    for (int j = 0, cnt = rands.Length; j < cnt; j++)
                    {
                        var rand = rands[j];
                        if (_applyRandomTransform && rand)
                        {
                            // Next to an impassable neighbour, the sideways shift and yaw
                            // randomization are zeroed, so only the other random ranges still
                            // apply.
                            if(isBlockedImpassable)
                            {
                                rand.Translate.MinX = 0;
                                rand.Translate.MaxX = 0;
                                rand.Rotate.MinY = 0;
                                rand.Rotate.MaxY = 0;
                            }

                            rand.ApplyRandomTransform();
                        }
                    }

                    var obstObject = obj.GetComponent<ObstacleObject>();
                    var type = MockChanger.GetObstacleTypeForMock(prop.Desc.Name, segment.Template.DecorName);
                    if (obstObject != null)
                    {
                        // The type is overwritten only when the mock substituted a different
                        // prefab. Otherwise the prefab keeps its own ObstacleType.
                        if (prefabNameForMock != prop.Desc.Name)
                        {
                            obstObject.ObstacleType = type;
                        }
                        
                        // Colliders of an impassable obstacle beside another impassable one are
                        // moved by ImpassableObstaclesOffset times the lane.
                        if (isBlockedImpassable && obstObject.ObstacleType == ObstacleType.Impassable)
                        {
                            var obstObjectColliders = obstObject.GetObjColliders();
                            for (int j = 0, count2 = obstObjectColliders.Length; j < count2; j++)
                            {
                                obstObjectColliders[j].transform.localPosition = new Vector3(ImpassableObstaclesOffset * prop.Position.Lane, 0f, 0f);
                            }
                        }

                        // ClearObstacles reads this Length to push its clearing point past the end
                        // of the obstacle.
                        obstObject.Length = prop.Desc.Shape.Bounds.Lenght;
                    }

                    _obstacles.Add(obj);
                        
                    GetBatchingObjects(obj, batchingObjects);
                }

                if (!obj)
                    continue;
            
                obj.tag = "Prop";
            }
        }

        /// <summary>
        /// True when distance plus position.Distance falls outside [start, end). Example: distance
        /// 5, offset 100, start -1, end 120 gives 105, which is in range, so the result is false
        /// and the object is placed.
        /// </summary>
        private static bool NotInRange(int distance, Position position, int start, int end)
        {
            var distanceStart = distance + position.Distance;
            return !(distanceStart >= start && distanceStart < end);
        }

        /// <summary>
        /// Sorts triggers by name and type. Scooter triggers and checkpoints become environment
        /// objects, Event and Stats triggers spawn prefabs, and Clear and Event triggers record
        /// their world z for ClearTrafficJams.
        /// </summary>
        private void PlaceTriggers(Segment segment, int end)
        {
            var prefab = GetPrefabFromArray("Trig");
            var cleartriggerStartPoints = new List<float>();
            foreach (ObjectInstance trigger in segment.Template.Triggers)
            {
                if(NotInRange(trigger.Position.Distance, segment.Offset, _generatedTill, end))
                    continue;

                // The scooter end marker spawns nothing.
                if (string.Equals(trigger.Desc.Name, "ScooterEnd"))
                    continue;
                
                if (string.Equals(trigger.Desc.Name, "ScooterTrigger"))
                {
                    var scooterTriggerPref = GetPrefabFromArray("ScooterTrigger");
                    var scooterTriggerObj = GetObjectFromPool(scooterTriggerPref, Vector3.zero, trigger.Position, segment);
                    _environment.Add(scooterTriggerObj);
                    continue;
                }
                
                //filling check point trigger
                if (trigger.IsCheckPointTrigger())
                {
                    var checkPointPref = GetPrefabFromArray("ContestCheckPoint");
                    var checkPointObj = GetObjectFromPool(checkPointPref, Vector3.zero, trigger.Position, segment);
                    _environment.Add(checkPointObj);
                    continue;
                }
                
                // The as-cast gives null for other data types. Triggers that reach this point must
                // carry TriggerObjectInstanceData, or the Type read below throws.
                var triggerData = trigger.Data as TriggerObjectInstanceData;
                // World z of the trigger. Example: distance 10 in a segment at offset 40 gives 0.3
                // × 50 = 15.
                var triggerPosition = 0.3f * (trigger.Position.Distance + segment.Offset.Distance);
                if (triggerData.Type == TriggerType.Clear)
                {
                    cleartriggerStartPoints.Add(triggerPosition);
                }
                else if (triggerData.Type == TriggerType.Event)
                {
                    var trackEventPrefab = GetPrefabFromArray("TriggerEvent");
                    cleartriggerStartPoints.Add(triggerPosition);
                    var trigObj = GetObjectFromPool(trackEventPrefab, Vector3.zero, trigger.Position, segment);
                    trigObj.GetComponent<TrackEventTrigger>().InitEventTrigger(triggerData.EventType, triggerData.Length, trigger.Position.Lane);
                    _triggers.Add(trigObj);
                }
                else if (triggerData.Type == TriggerType.Stats)
                {
                    var statsPref = GetPrefabFromArray("TriggerStats");
                    var statsObj = GetObjectFromPool(statsPref, Vector3.zero, trigger.Position, segment);
                    statsObj.name = triggerData.Name;
                    _statTriggers.Add(statsObj);
                }
            }

            // Points are appended in template order per segment, and ClearTrafficJams pairs them
            // by index.
            _clearTriggers.AddRange(cleartriggerStartPoints);
        }

        /// <summary>
        /// Places environment objects in the window. Objects with an ObstacleObject go to
        /// _decorObstacles and the rest to _environment, then mirroring or the prefab scale is
        /// applied to the pooled transform.
        /// </summary>
        private void PlaceEnvironment(Segment segment, GameObject groupGO, int end, List<GameObject> batchingObjects = null)
        {
            foreach (ObjectInstance envObj in segment.Template.Environment)
            {
                if (!NotInRange(envObj.Position.Distance, segment.Offset, _generatedTill, end))
                {
                    var prefab = GetPrefabFromArray(envObj.Desc.Name);
                
                    var envObjRef = GetObjectFromPool(prefab, Vector3.zero, envObj.Position, segment);

                    if (envObjRef.HasComponent<ObstacleObject>())
                    {
                        _decorObstacles.Add(envObjRef);   
                    }
                    else
                    {
                        _environment.Add(envObjRef);    
                    }
                
                    var isMirrored = MirrorObjectInstance(envObj, envObjRef.transform, prefab.transform.localScale);
                    // A non-unit scale counts like mirroring for the batching call.
                    isMirrored |= envObjRef.transform.localScale != Vector3.one;
                    GetBatchingObjects(envObjRef, batchingObjects, isMirrored);
                }
            }
        }

        /// <summary>
        /// Each detail prop expands into several prefab instances, each range-checked on its own.
        /// The instance z is converted back to distance units, so z 1.5 adds 1.5 / 0.3 = 5 units to
        /// the prop distance.
        /// </summary>
        private void PlaceDetails(Segment segment, GameObject groupGO, int end, List<GameObject> batchingObjects = null)
        {
            for (int i = 0, detailsCount = segment.Template.Details.Length; i < detailsCount; i++)
            {
                var detailProp = segment.Template.Details[i];
                var detailData = detailProp.Data as DetailsObjectInstanceData;
                // World origin of the detail prop. Each instance's position is added to it below.
                var baseDetailPosition = (segment.Offset + detailProp.Position).ToWorldPosition();

                for (int j = 0, detailsPrefabCount = detailData.PrefabInstances.Length; j < detailsPrefabCount; j++)
                {
                    var instance = detailData.PrefabInstances[j];

                    if (NotInRange((int) (detailProp.Position.Distance + instance.Position.z/0.3f), segment.Offset, _generatedTill, end))
                        continue;
                    
                    var prefab = GetPrefabFromArray(instance.PrefabName);

                    // The Vector3 overload is used, so the pool places the object at the instance
                    // position without the segment offset. That offset comes in through
                    // baseDetailPosition a few lines below.
                    var detailObj = GetObjectFromPool(prefab, Vector3.zero, instance.Position, segment.Name);
                    if (detailObj.HasComponent<ObstacleObject>())
                    {
                        _decorObstacles.Add(detailObj);
                    }
                    else
                    {
                        _environment.Add(detailObj);
                    }

                    var objectTransform = detailObj.transform;

                    objectTransform.localEulerAngles = instance.Angles;

                    var isMirrored = MirrorObjectInstance(detailProp, detailObj.transform, instance.Scale);
                    
                    var baseDetailPositionX = 0f;

                    // When mirrored, x is reflected about the base point: local x 0.2 with base x
                    // 1.0 gives -(0.2 - 1.0) = 0.8 instead of 1.2.
                    if (isMirrored){
                        baseDetailPositionX = -(detailObj.transform.localPosition.x - baseDetailPosition.x);
                    }
                    else
                    {
                        baseDetailPositionX = objectTransform.localPosition.x + baseDetailPosition.x;
                    }

                    var baseDetailPositionY = objectTransform.localPosition.y + baseDetailPosition.y;

                    var baseDetailPositionZ = objectTransform.localPosition.z + baseDetailPosition.z;

                    objectTransform.localPosition = new Vector3(baseDetailPositionX, baseDetailPositionY, baseDetailPositionZ);

                    isMirrored |= detailObj.transform.localScale != Vector3.one;
                    GetBatchingObjects(detailObj, batchingObjects, isMirrored);
                }
            }
        }

        /// <summary>
        /// Each coin line in range spawns one coin per child of its coin prefab. The line is then
        /// removed from segment.Coins, so it is never placed twice. The index advances only on
        /// skipped lines, because removal shifts the next line into slot i. The count placed is
        /// reported to StatsSender even when it is zero.
        /// </summary>
        private void PlaceCoins(Segment segment, int end, float runningSpeed)
        {
            var coinsPlaced = 0;
            for (int i = 0; i < segment.Coins.Count;)
            {
                var coins = segment.Coins[i];
                // Arguments are passed the other way round from the other Place methods, but the
                // sum checked is the same: segment offset plus coin distance.
                if (NotInRange(segment.Offset.Distance, coins.Position, _generatedTill, end))
                {
                    i++;
                    continue;
                }
                
                var prefab = GetCoinPrefabFromArray(coins.Name);
	            var coinChildren = new Transform[prefab.transform.childCount];
	            for (int j = 0; j < prefab.transform.childCount; j++)
	            {
		            coinChildren[j] = prefab.transform.GetChild(j);
	            }

	            var baseCoinsPosition = (segment.Offset + coins.Position).ToWorldPosition();

	            for (int j = 0; j < coinChildren.Length; j++)
	            {
		            // Height is interpolated along the line from Level toward Level + 0.3 ×
		            // Tangent. With 4 children and Tangent 2, child j = 0 gets a quarter of the
		            // 0.6 rise and child 3 gets all of it.
		            var param = (j + 1) / (float)coinChildren.Length;
		            var baseLevel = coins.Level;
		            var levelDelta = baseLevel + 0.3f * coins.Tangent;
		            var level = Mathf.Lerp(baseLevel, levelDelta, param);
                    
		            var coinOffset = baseCoinsPosition + coinChildren[j].localPosition;

		            // Coins past the end of Sizes reuse the last size.
		            var sizeIndex = Mathf.Clamp(j, 0, coins.Sizes.Length - 1);
		            var coinPref = SelectCoinPrefab(coins.Sizes[sizeIndex]);

		            var currentCoinPosition = coinOffset + Vector3.up * 0.08f;
		            currentCoinPosition += Vector3.up * level;

                    // Jump coins add a height from _jumpingCurve, sampled at the time the player
                    // needs to reach them. Example: JumpDistance 10, child 1 of 4, speed 10 gives
                    // (10 + 0.25) × 0.3 / 10 ≈ 0.31 s. No lift is added once the time passes the
                    // curve's last key.
                    if (coins.JumpDistance != null) {
                        var jumpingCurve = _jumpingCurve.Curve;
                        var distance = ((float)coins.JumpDistance.Value + (float)j / (float)coinChildren.Length) * 0.3f;
                        var time = distance / runningSpeed;
                        if (time < jumpingCurve[jumpingCurve.length - 1].time) {
                                var delta = jumpingCurve.Evaluate(time);
                                currentCoinPosition.y += delta * _jumpCoinsYFactor;
                        }
                    }
                    
                    var coinObj = GetObjectFromPool(coinPref, Vector3.zero, currentCoinPosition, segment.Name);
                        
                    // Coins are tracked in _obstacles, so obstacle clearing returns them, and
                    // ClearCoins picks them out by CoinBehaviour.
                    _obstacles.Add(coinObj);
                    coinsPlaced++;

                    var coinBeh = coinObj.GetComponent<CoinBehaviour>();
                    if (coinBeh != null) {
                        coinBeh.IsJumped = coins.JumpDistance != null;
                        // For jump coins this stores the jump distance, otherwise 20 times the
                        // world height.
                        coinBeh.GizmoHeight = coins.JumpDistance != null ? coins.JumpDistance.Value : currentCoinPosition.y * 20;
                    }
                }

                segment.Coins.Remove(coins);
            }

            StatsSender.OnCoinsSpawnedForSegment(coinsPlaced, segment);
        }

        /// <summary>
        /// Spawns every pickup of the segment whose spawn point, plus the segment offset, is in the
        /// window. SpawnPointIndex must be a valid index into the template's Pickups.
        /// </summary>
        private void PlacePickups(Segment segment, int end)
        {
            var pickups = segment.Pickups;
            foreach (var pickup in pickups)
            {
                var position = segment.Template.Pickups[pickup.SpawnPointIndex].Position;
                if (NotInRange(segment.Offset.Distance, position, _generatedTill, end))
                    continue;
                
                PlacePickup(pickup, segment, position);
            }
        }
        
        /// <summary>
        /// Spawns one pickup, shifted 0.15 in z, and returns it. The placeholder Nothing pickup
        /// returns null and spawns nothing. A positive verticalPos sets the world height directly.
        /// Otherwise the object is snapped onto whatever the downward raycast hits.
        /// </summary>
        public GameObject PlacePickup(BasePickup pickup, Segment segment, Position position, float verticalPos = 0)
        {
            if (pickup is Nothing)
            {
                return null;
            }
            
            var prefab = GetPrefabFromArray(pickup.PrefabName);
            var pickupObject = GetObjectFromPool(prefab, new Vector3(0f, 0f, 0.15f), position, segment);
            
            if (pickup is Bag)
            {
                var bob = pickupObject.GetComponent<BagType>();
                if (bob == null)
                {
                    bob = pickupObject.AddComponent<BagType>();
                }

                bob.BagId = (pickup as Bag).Contents;
            }
            else if (pickup is DailyChallengePart)
            {
                var dailyChallengeObject =
                    pickupObject.GetComponent<DailyChallengeCompositeObject>();
                // Dictionary.Add throws on a duplicate key, so a reused instance must have been
                // unregistered by ReturnObjectToPool first.
                _dailyChallengeObjectsDict.Add(pickupObject.GetInstanceID(), dailyChallengeObject);
            }

            if (verticalPos > 0f)
            {
                pickupObject.transform.SetWorldY(verticalPos);
            }
            else
            {
                SetVerticalOffset(pickupObject, VerticalRaycastOffset, VerticalRaycastDistance);
            }
            
            if (pickup is ContestItem)
            {
                //correct position hack
                if (pickupObject.transform.position.y > 0.1f)
                {
                    pickupObject.transform.position =
                        new Vector3(pickupObject.transform.position.x, 
                            pickupObject.transform.position.y + 0.04f, 
                            pickupObject.transform.position.z);
                }
            }
            
            _pickups.Add(pickupObject);

            return pickupObject;
        }

        private GameObject SelectCoinPrefab(CoinSize size)
        {
            return _coinPrefab;
        }

        /// <summary>
        /// Turns a level position plus the segment offset into a world position before popping from
        /// the pool.
        /// </summary>
        private GameObject GetObjectFromPool(GameObject prefab, Vector3 parentPos, Position position, Segment segment)
        {
            var worldPosition = (position + segment.Offset).ToWorldPosition();
            
            return GetObjectFromPool(prefab, parentPos, worldPosition, segment.Name);
        }
        
        private GameObject GetObjectFromPool(GameObject prefab, Vector3 parentPos, Vector3 objPos, string segmentName)
        {
            // Objects are popped with a null parent.
            var pool = PoolManager.Pop(prefab, objPos, null, true);
            
            var obj = pool.Instance;

            // A zero parentPos means no extra offset, so nearly all callers skip the local
            // adjustment.
            if (parentPos != Vector3.zero)
            {
                var curPos = obj.transform.localPosition;
                obj.transform.localPosition = curPos + parentPos;
            }

            return obj;
        }

        /// <summary>
        /// Null and empty ids are both looked up as the empty string. On a miss, the shared error
        /// prefab is renamed to the missing id, so objects spawned from it afterwards carry the
        /// name of the latest miss.
        /// </summary>
        private GameObject GetPrefabFromArray(string id)
        {
            if(string.IsNullOrEmpty(id))
            {
                id = string.Empty;
            }
            GameObject go;
            if (_prefabsDictionary.TryGetValue(id, out go))
            {
                return go;
            }

            _errorPrefab.name = id;
            return _errorPrefab;
        }

        /// <summary>
        /// First looks in the coin cache, then falls back to the main prefab lookup and caches the
        /// hit. Misses return the error prefab without renaming it.
        /// </summary>
        private GameObject GetCoinPrefabFromArray(string id)
        {
            GameObject go;
            if (_coinsPrefabsDictionary.TryGetValue(id, out go))
            {
                return go;
            }

            if (_prefabsDictionary.TryGetValue(id, out go))
            {
                _coinsPrefabsDictionary.Add(id, go);
                return go;
            }
            
            return _errorPrefab;
        }

        /// <summary>
        /// Waits _distortionActivateDelay seconds, then lerps the shader vector from zero to
        /// distortionAmount over _distortionActivateTime. Example: with a 1 s ramp, 0.5 s in gives
        /// rate 0.5 and half the vector. Time advances only while the game is running, so pauses
        /// stretch the ramp.
        /// </summary>
        private IEnumerator SmoothActivateDistortionCoroutine()
        {
            if (_isDistortionCoroutineRunning)
                yield break;
            
            _isDistortionCoroutineRunning = true;
            DistortionRate = 0;
            
            yield return new WaitForSeconds(_distortionActivateDelay);
            var time = 0f;
            var waitEndOfFrame = new WaitForEndOfFrame();
            while (_isDistortionCoroutineRunning && time <= _distortionActivateTime)
            {
                if (GameState.IsRunning)
                {
                    DistortionRate = Mathf.Clamp01(time / _distortionActivateTime);
                    ApplyDistortionAmount(Vector4.Lerp(Vector4.zero, distortionAmount, DistortionRate));
                    time += Time.deltaTime;
                }
                yield return waitEndOfFrame;
            }
            // The full amount is applied only if nobody cleared the flag during the ramp.
            if (_isDistortionCoroutineRunning)
                ApplyDistortionAmount(distortionAmount);
            _isDistortionCoroutineRunning = false;
        }

        /// <summary>
        /// Returns everything behind tillPoint (world z) to the pool across all category lists, and
        /// drops segments that end before it. Example: a segment at offset 100 with length 50 ends
        /// at 45, so it is dropped when tillPoint is above 45.
        /// </summary>
        public void RemoveLevelPart(float tillPoint)
        {
            var toReturn = _meshRootObjs.Where(e => e.Distance < tillPoint).ToArray();
            foreach (var part in toReturn)
            {
                ReturnObjectToPool(part.gameObject);
            }
            _segments.RemoveAll(s => (s.Offset.Distance + s.Length) * 0.3f < tillPoint);

            ClearLevel(_environment, tillPoint);
            ClearLevel(_decorObstacles, tillPoint);
            // Must run before _obstacles is cleared, because it inspects the objects still listed
            // there.
            SendNonCollectedPickupsStats(tillPoint);
            ClearLevel(_obstacles, tillPoint);
            ClearLevel(_movingObstacles, tillPoint);
            ClearLevel(_statTriggers, tillPoint);
            ClearLevel(_triggers, tillPoint);
            ClearLevel(_pickups, tillPoint);

            // Clear points at or before tillPoint can no longer start a traffic-jam clear.
            _clearTriggers.RemoveAll(t => t <= tillPoint);

            // When the controller skips start segment generation, the start place survives this
            // removal.
            if (!LevelController.SkipStartSegmentGeneration && _startPlace != null)
            {
                Destroy(_startPlace);
                _startPlace = null;
            }
        }

        public void RemovePickups(float tillPoint)
        {
            ClearLevel(_pickups, tillPoint);
        }

        /// <summary>
        /// Destroys the start place and forgets it. Calling it when there is none does nothing.
        /// </summary>
        public void RemoveStartPlace()
        {
            if (_startPlace == null)
            {
                return;
            }
            
            Destroy(_startPlace);
            _startPlace = null;
        }

        /// <summary>
        /// Runs the near-player clearing around z first, then the traffic-jam clearing for any
        /// Clear/Event pair that contains z.
        /// </summary>
        public void ClearLevelObjects(float z)
        {
            SpecialClear(z);
            ClearTrafficJams(z);
        }

        /// <summary>
        /// Tries _obstacles first and _pickups only if the object was not an obstacle. The object
        /// goes back to the pool even if neither list held it.
        /// </summary>
        public void RemoveObjectFromTrack(GameObject obj)
        {
            if (!obj)
                return;
        
            if (!RemoveFast(_obstacles, obj))
                RemoveFast(_pickups, obj);
            ReturnObjectToPool(obj);
        }

        /// <summary>
        /// Removes every object with world z below tillPoint and returns it to the pool, working
        /// from the back with swap-with-last. The slot swapped in comes from an index already
        /// visited, so nothing is skipped. The tail is then trimmed in one RemoveRange, and list
        /// order is not kept. While the tutorial is unfinished, a TutorialFinish event trigger is
        /// never removed.
        /// </summary>
        private void ClearLevel(List<GameObject> objList, float tillPoint)
        {
            var tutorialFinished = GameState.TutorialFinished;
        
            var count = objList.Count;
            for(var i = count - 1; i >= 0; --i)
            {
                var obj = objList[i];
        
                if (obj.transform.position.z < tillPoint)
                {
                    if (!tutorialFinished)
                    {
                        var tep = obj.GetComponent<TrackEventTrigger>();
                        if (tep != null && tep.EventType == TrackEventType.TutorialFinish)
                            continue;
                    }
                    objList[i] = objList[--count];
                    ReturnObjectToPool(obj);
                }
            }
        
            if (count < objList.Count)
            {
                objList.RemoveRange(count, objList.Count-count);
            }
        }

        /// <summary>
        /// Clears obstacles behind tillPoint and returns a possibly later point. For each cleared
        /// ObstacleObject, the end of the obstacle plus one unit is taken: an obstacle at z 5 with
        /// Length 4 gives 5 + 5 × 0.3 = 6.5. Callers use the largest such end to clear pickups and
        /// send stats.
        /// </summary>
        public float ClearObstacles(float tillPoint)
        {
            // The obstacles behind tillPoint are copied into a new list first. ClearLevel then
            // removes them from _obstacles and returns each matched object to the pool.
            var obstaclesToClear = _obstacles.Where(o => o.transform.position.z < tillPoint).ToList();
            
            var movedTillPoint = tillPoint;
            // remove overlapped part of impassable obstacles
            foreach (var obs in obstaclesToClear)
            {
                var ob = obs.GetComponent<ObstacleObject>();
                if (!ob)
                    continue;
                var impassableObstaclesTillPoint = obs.transform.position.z + (ob.Length + 1) * 0.3f;
		        if (movedTillPoint < impassableObstaclesTillPoint)
		            movedTillPoint = impassableObstaclesTillPoint;
            }
                
            ClearLevel(_obstacles, tillPoint);
            
            return movedTillPoint;
        }

        /// <summary>
        /// Reports passed, uncollected pickups by tag to StatsSender, for objects in _obstacles
        /// behind tillPoint. It only reads the list, so it must run before the matching ClearLevel.
        /// </summary>
        private void SendNonCollectedPickupsStats(float tillPoint)
        {
            for (int i = 0, cnt = _obstacles.Count; i < cnt; i++)
            {
                var o = _obstacles[i];
                if (o.transform.position.z < tillPoint)
                {
                    var level = o.transform.position.ToLevelPosition();
                    if (o.CompareTag("Boots"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Boots, level);
                    }
                    else if (o.CompareTag("Jump"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Jump, level);
                    }
                    else if (o.CompareTag("Gloves"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Gloves, level);
                    }
                    else if (o.CompareTag("Cup"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Cup, level);
                    }
                    else if (o.CompareTag("Whistle"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Whistle, level);
                    }
                    else if (o.CompareTag("Bag"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Bag, level);
                    }
                    else if (o.CompareTag("Shield"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Shield, level);
                    }
                    else if (o.CompareTag("DailyChallenge"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.DailyChallenge, level);
                    }
                    else if (o.CompareTag("Contest"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.ContestItem, level);
                    }
                    else if (o.CompareTag("ScooterTrigger"))
                    {
                        StatsSender.OnPlayerDidntCollectPickup(PlayerCollisionParams.PickupType.Scooter, level);
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the first segment whose offset, minus 14 distance units, lies ahead of the player,
        /// or the last segment if none does. It then removes coins in the list that sit before that
        /// segment's start. Example: offset 100 gives (100 - 14) × 0.3 = 25.8, and with playerZ 25
        /// that segment is chosen, so coins below z 30 are removed.
        /// </summary>
        private void ClearCoins(float playerZ, List<GameObject> objList)
        {
            var segment = _segments.FirstOrDefault(s => (s.Offset.Distance - 14) * 0.3f > playerZ);
            if (segment == null)
            {
                segment = _segments[_segments.Count - 1];
            }
            var count = objList.Count;
            for (var i = count - 1; i >= 0; --i)
            {
                var obj = objList[i];

                if (obj.transform.position.z < segment.Offset.Distance * 0.3f && obj.HasComponent<CoinBehaviour>())
                {
                    objList[i] = objList[--count];
                    ReturnObjectToPool(obj);
                }
            }

            if (count < objList.Count)
            {
                objList.RemoveRange(count, objList.Count - count);
            }
        }

        /// <summary>
        /// Finds the first pair in _clearTriggers that contains z. Example: points [3, 9, 12, 15]
        /// with z 13 match the pair (12, 15). Moving obstacles and obstacles up to the pair's end
        /// are cleared, and pickups up to the extended obstacle end. An odd trailing point is never
        /// read.
        /// </summary>
        private void ClearTrafficJams(float z)
        {
            for (int i = 0; i < _clearTriggers.Count - 1; i += 2)
            {
                if (_clearTriggers[i] <= z && z <= _clearTriggers[i + 1])
                {
                    ClearLevel(_movingObstacles, _clearTriggers[i + 1]);
                    var obstaclesEnd = ClearObstacles(_clearTriggers[i + 1]);
                    SendNonCollectedPickupsStats(obstaclesEnd);
                    ClearLevel(_pickups, obstaclesEnd);
                    break;
                }
            }
        }

        /// <summary>
        /// Clears a 3-unit band ahead of begin, then checks a further 1.2-unit band lane by lane.
        /// Example: begin 10 clears up to 13, then inspects 13 to 14.2.
        /// </summary>
        private void SpecialClear(float begin)
        {
            var end = 3f + begin;
            ClearLevel(_movingObstacles, end);
            var obstaclesEnd = ClearObstacles(end);
            SendNonCollectedPickupsStats(obstaclesEnd);
            ClearCoins(begin, _obstacles);
            ClearLevel(_pickups, obstaclesEnd);
            ClearTriggers(end);

            begin = end;
            end += 1.2f;
            
            var objectsInTrack = _obstacles;
            var haveObstaclesToSlide = false;
            // A lane stops the second clear if it has nothing near the band start and no
            // impassable obstacle further in. It also stops it if an Up, Jump or Slide obstacle
            // sits near the band start. One such lane is enough.
            for (int lane = -1; lane <= 1; ++lane)
            {
                var objectsToCheck = SelectObjectsInLane(objectsInTrack, begin, end, lane).ToList();
                var isEmptyLane = !objectsToCheck.Any(o => o.transform.position.z <= begin + VerticalRaycastOffset);

                var isLaneWithImpassable =
                    objectsToCheck.Any(o => o.transform.position.z >= begin + VerticalRaycastOffset &&
                                            o.GetComponent<ObstacleObject>() != null &&
                                            o.GetComponent<ObstacleObject>().ObstacleType ==
                                            ObstacleType.Impassable);
                var needToStay = objectsToCheck.Any(o => o.transform.position.z <= begin + VerticalRaycastOffset && 
                                                         o.GetComponent<ObstacleObject>() != null &&
                                                         (o.GetComponent<ObstacleObject>().ObstacleType ==
                                                          ObstacleType.Up ||
                                                          o.GetComponent<ObstacleObject>().ObstacleType ==
                                                          ObstacleType.Jump ||
                                                          o.GetComponent<ObstacleObject>().ObstacleType ==
                                                          ObstacleType.Slide));

                haveObstaclesToSlide |= isEmptyLane && !isLaneWithImpassable || needToStay;
            }
            
            if (haveObstaclesToSlide)
                return;

            // Reached only when no lane stopped it, so the whole second band is cleared the same
            // way as the first.
            ClearLevel(_movingObstacles, end);
            obstaclesEnd = ClearObstacles(end);
            SendNonCollectedPickupsStats(obstaclesEnd);
            ClearLevel(_pickups, obstaclesEnd);
            ClearTriggers(end);
        }

        /// <summary>
        /// Lets each stats trigger behind end react to the clear. The triggers themselves stay in
        /// _statTriggers.
        /// </summary>
        private void ClearTriggers(float end)
        {
            foreach(var obj in _statTriggers)
            {
                if (obj.transform.position.z < end)
                {
                    var trigger = obj.GetComponent<TrackStatsTrigger>();
                    if (trigger)
                        trigger.OnClear(end);
                }
            }
        }

        /// <summary>
        /// Drops any daily challenge registration for the object and then pushes it to the pool.
        /// </summary>
        private void ReturnObjectToPool(GameObject obj)
        {
            if (_dailyChallengeObjectsDict.ContainsKey(obj.GetInstanceID()))
            {
                _dailyChallengeObjectsDict.Remove(obj.GetInstanceID());
                PushObjectToPull(obj);
            }
            else
            {
                PushObjectToPull(obj);
            }
        }

        /// <summary>
        /// Pushes at most MaxObjectReturnedToPoolPerFrame queued objects per call. The rest wait
        /// for the following frames.
        /// </summary>
        private void ProcessReturnToPoolQueue()
        {
            for (int i = 0; i < MaxObjectReturnedToPoolPerFrame && _returnToPoolQueue.Count > 0; i++)
            {
                var obj = _returnToPoolQueue.Dequeue();
                PushObjectToPull(obj);
            }
        }

        private void PushObjectToPull(GameObject obj)
        {
            PoolManager.Push(obj, false, true);
        }

        /// <summary>
        /// Lane n covers x from 0.1n - 0.2 to 0.1n, with both ends inclusive. Lane -1 gives [-0.3,
        /// -0.1], lane 0 gives [-0.2, 0], lane 1 gives [-0.1, 0.1]. The query is deferred, so
        /// callers materialize it with ToList.
        /// </summary>
        private static IEnumerable<GameObject> SelectObjectsInLane(IEnumerable<GameObject> objects, float begin, float end, int lane)
        {
            var laneRightBound = 0.1f * lane;
            var laneLeftBound = laneRightBound - 0.2f;

            return objects.Where(obj => begin <= obj.transform.position.z && obj.transform.position.z <= end &&
                                        obj.transform.position.x <= laneRightBound && obj.transform.position.x >= laneLeftBound);
        }

        /// <summary>
        /// Casts a ray down from raycastOffset above the object for raycastDistance, against the
        /// given layer mask only. With the defaults 0.6 and 1.0, it finds surfaces down to 0.4
        /// below the object. The object ends up 0.05 above a hit tagged Ground, 0.02 above any
        /// other hit, and stays put on a miss.
        /// </summary>
        private static void SetVerticalOffset(GameObject go, float raycastOffset, float raycastDistance)
        {
            var point = go.transform.position + new Vector3(0f, raycastOffset, 0f);
            RaycastHit hit;
            if (!Physics.Raycast(point, Vector3.down, out hit, raycastDistance, 4096))
                return;
            var groundHeight = hit.transform.CompareTag("Ground") ? 0.05f : 0.02f;
            go.transform.SetWorldY(hit.point.y + groundHeight);
        }

        /// <summary>
        /// Mirror sets x scale to exactly -1 and negates all Euler angles, then reports true.
        /// Otherwise the scale is reset to prefabScale, so a pooled object never keeps the scale
        /// from its last use.
        /// </summary>
        private static bool MirrorObjectInstance(ObjectInstance objectInstance, Transform objectInstanceTransform, Vector3 prefabScale)
        {
            if ((objectInstance.Flags & ObjectInstanceFlags.Mirror) != 0)
            {
                var newScale = objectInstanceTransform.localScale;
                newScale.x = -1;
                objectInstanceTransform.localScale = newScale;
                objectInstanceTransform.localEulerAngles *= -1;
                return true;
            }
            objectInstanceTransform.localScale = prefabScale;
            return false;
        }

        /// <summary>
        /// Creates an empty child object at the parent's origin.
        /// </summary>
        private static GameObject AddSubGroup(string groupName, GameObject parent)
        {
            return new GameObject(groupName)
            {
                transform =
                {
                    parent = parent.transform,
                    localPosition = Vector3.zero,
                }
            };
        }

        /// <summary>
        /// Adds the object's batchable meshes to the list. Nothing is added when the list is null
        /// or the object has no BehaviourForBatching.
        /// </summary>
        private static void GetBatchingObjects(GameObject obj, List<GameObject> batchingObjects, bool withUnbatched = false)
        {
            if (batchingObjects == null)
                return;

            // The parameter is overwritten, so unbatched meshes are added for every object
            // whatever the caller passed.
            withUnbatched = true;

            var batching = obj.GetComponent<BehaviourForBatching>();
            if (!batching)
                return;
            batchingObjects.AddRange(batching.MeshGameObjects);
            if (withUnbatched)
            {
                batchingObjects.AddRange(batching.UnbatchedMeshGameObjects);
            }
        }

        /// <summary>
        /// Removes in constant time by moving the last element into the removed slot, so order is
        /// not kept. Returns false when the object is not in the list.
        /// </summary>
        private static bool RemoveFast(List<GameObject> list, GameObject obj)
        {
            var i = list.IndexOf(obj);
            if (i == -1)
                return false;
            var j = list.Count - 1;
            list[i] = list[j];
            list.RemoveAt(j);
            return true;
        }
    }
}
