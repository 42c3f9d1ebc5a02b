/*
 * Connects level signals to LevelView. Handlers are added in OnRegister and removed with the same
 * delegates in OnRemove, and most of them forward straight to a view method. Cell indices in
 * removal signals become world Z by multiplying by 0.3, while superkick placement divides a world
 * Z by 0.3 to find its segment. Object placement runs as a view coroutine that is restarted on
 * every PlaceObjects signal, and the view's ObjectsPlaced event is relayed as ObjectsPlacedSignal.
 * Every frame, the view's daily challenge objects are pushed out through
 * DailyChallengeObjectsUpdatedSignal.
 */
using System;
using System.Linq;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Level;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class LevelMediator : Mediator
    {
        private int _levelSegmentCount;
        private bool _segmentCountChanged;

        [Inject]
        public ClearTrackSignal ClearTrackSignal { private get; set; }

        [Inject]
        public CreateStartPlaceSignal CreateStartPlaceSignal { private get; set; }

        [Inject]
        public PlaceRegeneratedPickups PlaceRegeneratedPickups { private get; set; }

        [Inject]
        public DailyChallengeObjectsUpdatedSignal DailyChallengeObjectsUpdatedSignal { private get; set; }

        [Inject]
        public ObjectsPlacedSignal ObjectsPlacedSignal { private get; set; }

        [Inject]
        public PlaceObjectsSignal PlaceObjectsSignal { private get; set; }

        [Inject]
        public PlayerPickupSignal PlayerPickupSignal { private get; set; }

        [Inject]
        public RemoveObjectsSignal RemoveObjectsSignal { private get; set; }

        [Inject]
        public RemovePickupsSignal RemovePickupsSignal { private get; set; }

        [Inject]
        public SuperballStumbleSignal SuperballStumbleSignal { private get; set; }

        [Inject]
        public SegmentAddedSignal SegmentAddedSignal { private get; set; }

        [Inject]
        public ISettings Settings { private get; set; }

        [Inject]
        public StartGameSignal StartGameSignal { private get; set; }

        [Inject]
        public UpdateMovingTriggersSignal UpdateMovingTriggersSignal { private get; set; }

        [Inject]
        public FullCollisionWithGOSignal FullCollisionWithGoSignal { private get; set; }

        [Inject]
        public LevelView View { private get; set; }

        [Inject]
        public PlaceSuperkickBonusesSignal PlaceSuperkickBonusesSignal { private get; set; }

        [Inject]
        public IBonusController BonusController { private get; set; }

        [Inject]
        public ILevelPickupsGenerator LevelPickupsGenerator { private get; set; }

        [Inject]
        public IGameplayController GameplayController { private get; set; }

        [Inject]
        public ILevelModel LevelModel { private get; set; }

        public void ClearLevel(float playerZ)
        {
            View.ClearLevelObjects(playerZ);
        }

        public override void OnRegister()
        {
            ClearTrackSignal.AddListener(ClearLevel);
            UpdateMovingTriggersSignal.AddListener(UpdateMovingTriggers);
            // View methods are subscribed as method groups. OnRemove passes the same groups on the
            // same instance, so the delegates compare equal and removal matches.
            SegmentAddedSignal.AddListener(View.AddSegment);
            RemoveObjectsSignal.AddListener(OnRemoveLevelSegments);
            RemovePickupsSignal.AddListener(OnRemovePickups);
            PlayerPickupSignal.AddListener(OnPickedUp);
            PlaceObjectsSignal.AddListener(OnPlaceObjects);
            CreateStartPlaceSignal.AddListener(OnCreateStartPlace);
            View.ObjectsPlaced += OnObjectsPlaced;
            StartGameSignal.AddListener(OnStartGamesignal);
            // Superball stumbles and player pickups both take the object off the track through the
            // same view method.
            SuperballStumbleSignal.AddListener(View.RemoveObjectFromTrack);
            FullCollisionWithGoSignal.AddListener(View.TryAddToObstacles);
            PlaceSuperkickBonusesSignal.AddListener(OnPlaceSuperkickBonuses);
            PlaceRegeneratedPickups.AddListener(OnPlaceRegeneratedPickups);
        }

        public override void OnRemove()
        {
            ClearTrackSignal.RemoveListener(ClearLevel);
            UpdateMovingTriggersSignal.RemoveListener(UpdateMovingTriggers);
            SegmentAddedSignal.RemoveListener(View.AddSegment);
            RemoveObjectsSignal.RemoveListener(OnRemoveLevelSegments);
            RemovePickupsSignal.RemoveListener(OnRemovePickups);
            PlayerPickupSignal.RemoveListener(OnPickedUp);
            PlaceObjectsSignal.RemoveListener(OnPlaceObjects);
            CreateStartPlaceSignal.RemoveListener(OnCreateStartPlace);
            View.ObjectsPlaced -= OnObjectsPlaced;
            StartGameSignal.RemoveListener(OnStartGamesignal);
            SuperballStumbleSignal.RemoveListener(View.RemoveObjectFromTrack);
            FullCollisionWithGoSignal.RemoveListener(View.TryAddToObstacles);
            PlaceSuperkickBonusesSignal.RemoveListener(OnPlaceSuperkickBonuses);
            PlaceRegeneratedPickups.RemoveListener(OnPlaceRegeneratedPickups);
        }

        private void OnStartGamesignal(bool skipParkour)
        {
            // The skipParkour flag has no effect here: distortion is activated on every game
            // start.
            View.SmoothActivateDistortion();
        }

        private void OnCreateStartPlace()
        {
            View.CreateStartSegment();
        }

        private void OnObjectsPlaced()
        {
            ObjectsPlacedSignal.Dispatch();
        }

        private void OnPickedUp(PlayerCollisionParams.PickupType pickup, GameObject go)
        {
            View.RemoveObjectFromTrack(go);
        }

        private void OnPlaceRegeneratedPickups(int end, float runningSpeed, float animSpeed)
        {
            View.PlaceRegeneratedPickups(end, runningSpeed, animSpeed);
        }

        private void OnPlaceObjects(int end, float runningSpeed, float animSpeed)
        {
            // Stops an earlier placement pass started here, so two passes never interleave. It
            // also stops any other coroutine running on this mediator.
            StopAllCoroutines();
            StartCoroutine(View.PlaceObjects(end, runningSpeed, animSpeed));
        }

        private void OnPlaceSuperkickBonuses(float end, float height)
        {
            // Segments are 0.3 units long, so for end 1.0 the row is floor(3.33) = 3.
            var segmentNum = Mathf.FloorToInt(end / 0.3f);
            var segment = LevelModel.FindSegmentAt(new Position(0, segmentNum));

            // ToArray gives a fresh array, so the shuffle below does not reorder the controller's
            // bonus list.
            var bonuses = BonusController.GetBonusGroup(GameplayController.SuperkickBonus).WeightedBonuses.ToArray();

            //shuffle array
            var n = bonuses.Length;
            // Fisher–Yates shuffle. Each step swaps slot n with a random slot from 0 to n
            // inclusive, because Unity's integer Range excludes its maximum, hence n + 1. For a
            // length of 4, the first step picks k from 0 to 3.
            while (n > 1)
            {
                n--;
                var k = UnityEngine.Random.Range(0, n + 1);
                var value = bonuses[k];
                bonuses[k] = bonuses[n];
                bonuses[n] = value;
            }

            // Lanes -1, 0 and 1 take shuffled bonuses 0, 1 and 2. The group must therefore hold at
            // least three bonuses, or the indexing throws.
            for (var xPos = -1; xPos < 2; xPos++)
            {
                var pickup = LevelPickupsGenerator.GeneratePickup(bonuses[xPos + 1].Bonus, 0);
                // The above-road prefab variant is chosen by adding a suffix to the generated
                // prefab name.
                pickup.SetPrefabName(pickup.PrefabName + "_AboveRoad");
                var pickupGo = View.PlacePickup(pickup, segment, new Position(xPos, 0), height);
                // The pickup is moved to the exact end Z. The segment came from a floored index,
                // so its own position drops the fraction.
                pickupGo.transform.SetWorldZ(end);
                // reduce collider radius
                pickupGo.GetComponent<SphereCollider>().radius = 3f / 33f;
            }
        }

        private void OnRemoveLevelSegments(int tillCell)
        {
            // Converts a cell index to world distance. For example, tillCell 10 gives 3.0.
            var pos = tillCell * 0.3f;

            View.RemoveLevelPart(pos);
        }

        private void OnRemovePickups(int tillCell)
        {
            var pos = tillCell * 0.3f;

            View.RemovePickups(pos);
        }

        private void Start()
        {
            // Copies the view's visible cell count into settings once, before the first Update.
            Settings.VisibleCellsCount = View.VisibleCellsCount;
        }

        private void Update()
        {
            // The check skips dispatch while the signal is not yet injected.
            if (DailyChallengeObjectsUpdatedSignal != null)
            {
                // Dispatched every frame, whether or not the objects have changed.
                DailyChallengeObjectsUpdatedSignal.Dispatch(View.DailyChallengeObjects);
            }
        }

        private void UpdateMovingTriggers(float currentSpeed, float playerPosition)
        {
            // Only the player position reaches the view.
            View.UpdateMovingObstacles(playerPosition);
        }
    }
}
