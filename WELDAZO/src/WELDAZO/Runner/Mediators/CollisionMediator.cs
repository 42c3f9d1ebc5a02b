/*
 * Sorts the player's physics trigger contacts into pickups, track triggers and obstacle hits, and
 * turns them into game signals. Pickup and trigger tags are matched first. Any other contact is
 * classified geometrically against the view's capsule collider and becomes a seam stumble, a
 * stumble or a crash. Stumbles follow a small state machine held in _stumbleStatus and
 * _stumbleTime: a first stumble shows a yellow card for a release window, a second one inside it
 * gives a red card, and Update clears the card when the window runs out. Game-flow signals reset
 * the card.
 */
using System;
using System.Collections;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Utils;
using WELDAZO.Runner.Utils.CollisionDetection;
using WELDAZO.Runner.Views;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Mediators
{
    public class CollisionMediator : strange.extensions.mediation.impl.Mediator
    {
        /// <summary>
        /// Window in seconds after an obstacle hit during which a further hit on the same side
        /// counts as the same object (a seam) rather than a new stumble.
        /// </summary>
        private const float OneObjectCollisionGap = 0.12f;

        /// <summary>
        /// Counts down from OneObjectCollisionGap in Update; while positive, OnTriggerEnterHandler
        /// treats new hits as possible repeats of the last one.
        /// </summary>
        private float _lastCollisionTimer;
        /// <summary>
        /// Side of the last classified obstacle hit; Update sets it back to Straight once
        /// _lastCollisionTimer is no longer positive.
        /// </summary>
        private XCollisionType _lastXCollisionType;

        /// <summary>
        /// Backing field for StumbleStatus; write it through the property so listeners are
        /// notified.
        /// </summary>
        private HUDCardsView.StumbleStatus _stumbleStatus;
        /// <summary>
        /// Seconds left in the stumble release window. A negative value means no window is running,
        /// zero means it has just expired, and a positive value is counting down.
        /// </summary>
        private float _stumbleTime;

        [Inject]
        public CameraCollisionSignal CameraCollisionSignal
        {
            set; get;
        }

        [Inject]
        public ContinueGameSignal ContinueGame
        {
            private get; set;
        }

        [Inject]
        public GameOverSignal GameOver
        {
            private get; set;
        }

        [Inject]
        public InitRunSignal InitRunSignal
        {
            private get; set;
        }

        [Inject]
        public IGameplayController GamePlayController
        {
            private get; set;
        }

        [Inject]
        public IGameState GameState
        {
            get; set;
        }

        [Inject]
        public JumpOverObjectSignal JumpOverObjectSignal
        {
            get;
            set;
        }

        [Inject]
        public PlayerCollisionSignal PlayerCollisionSignal
        {
            set; get;
        }

        [Inject]
        public ProgressSignal ProgressSignal
        {
            get; set;
        }

        [Inject]
        public ProtectedCrashSignal ProtectedCrash
        {
            private get; set;
        }

        [Inject]
        public StumbleStatusChangedSignal StumbleStatusChanged
        {
            private get; set;
        }

        [Inject]
        public SwitchToFlyingSignal SwitchToFlyingSignal
        {
            private get;
            set;
        }

        [Inject]
        public TrackEventSignal TrackEventSignal
        {
            get;
            set;
        }

        [Inject]
        public CeilingReachedSignal CeilingReachedSignal
        {
            get;
            set;
        }

        [Inject]
        public CollisionView View
        {
            set; get;
        }

        /// <summary>
        /// Dropping coroutines here cancels any pending delayed stumble progress signals when the
        /// object is deactivated.
        /// </summary>
        public void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Also cleared on enable, so a reactivated mediator starts with no leftover coroutines.
        /// </summary>
        public void OnEnable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Subscribes to the view's trigger events and to the signals that reset the stumble card;
        /// OnRemove undoes each of these subscriptions.
        /// </summary>
        public override void OnRegister()
        {
            View.TriggerEnter += OnTriggerEnterHandler;
            View.TriggerStay += OnTriggerStayHandler;
            View.TriggerExit += OnTriggerExitHandler;

            // Game over, continue and a new run all put the card into the hard reset state
            // (noneHard).
            GameOver.AddListener(ResetStumbleStatusHard);
            ContinueGame.AddListener(ResetStumbleStatusHard);
            InitRunSignal.AddListener(ResetStumbleStatusHard);
            View.Init(GamePlayController.TimeCard);

            ProtectedCrash.AddListener(ResetStumbleStatusSoft);
            SwitchToFlyingSignal.AddListener(OnSupermanSwitched);
        }

        public override void OnRemove()
        {
            GameOver.RemoveListener(ResetStumbleStatusHard);
            ContinueGame.RemoveListener(ResetStumbleStatusHard);
            InitRunSignal.RemoveListener(ResetStumbleStatusHard);
            ProtectedCrash.RemoveListener(ResetStumbleStatusSoft);

            StopAllCoroutines();
            View.TriggerEnter -= OnTriggerEnterHandler;
            View.TriggerStay -= OnTriggerStayHandler;
            View.TriggerExit -= OnTriggerExitHandler;

            SwitchToFlyingSignal.RemoveListener(OnSupermanSwitched);
        }

        /// <summary>
        /// Runs the stumble release countdown and expires the seam-detection window. Because
        /// _stumbleTime starts at 0, the first Update runs the expiry branch once and leaves it at
        /// -1.
        /// </summary>
        public void Update()
        {
            // Negative means no stumble window is active, so there is nothing to count.
            if (_stumbleTime < 0f)
            {
            }
            else if (_stumbleTime == 0f)
            {
                // Set to -1 before the status changes, so StumbleStatusChanged listeners receive
                // -1 as the remaining time.
                _stumbleTime = -1f;
                ResetStumbleStatusSoft();
                StumbleStatus = HUDCardsView.StumbleStatus.none;
            }
            else
            {
                // Clamping the step to the remaining time makes the timer land exactly on 0
                // instead of going negative. That lets the == 0 branch fire on the next frame. For
                // example, 0.01 left with a deltaTime of 0.016 subtracts only 0.01.
                _stumbleTime -= Mathf.Min(Time.deltaTime, _stumbleTime);
            }

            if (_lastCollisionTimer > 0f)
            {
                _lastCollisionTimer -= Time.deltaTime;
            }
            else
            {
                // Once the gap has elapsed, the next hit is compared against Straight, so an
                // earlier side hit cannot turn it into a seam stumble.
                _lastXCollisionType = XCollisionType.Straight;
            }
        }

        /// <summary>
        /// Dispatches StumbleStatusChanged only when the value really changes, passing the current
        /// _stumbleTime. Callers therefore set _stumbleTime before assigning the status.
        /// </summary>
        private HUDCardsView.StumbleStatus StumbleStatus
        {
            set
            {
                if (_stumbleStatus == value)
                {
                    return;
                }

                _stumbleStatus = value;
                StumbleStatusChanged.Dispatch(value, _stumbleTime);
            }
            get { return _stumbleStatus; }
        }

        /// <summary>
        /// Handles a full collision. The card changes by priority: superball leaves it as is, an
        /// active shield clears it softly, the Die flag gives red, and the RedCard flag gives
        /// yellow2; any other action leaves it unchanged. Whatever the branch, it then reports
        /// progress and a FullCollision to listeners, so the shield and superball branches still
        /// dispatch the collision.
        /// </summary>
        private void Crash(GameObject go, GameAction gameAction, PlayerCollisionParams.StumbleType type)
        {
            if (GameState.IsSuperballUsing)
            {
            }
            else if (GameState.IsShieldActive)
            {
                _stumbleTime = -1f;
                ResetStumbleStatusSoft();
            }
            else if ((gameAction & GameAction.Die) == GameAction.Die)
            {
                _stumbleTime = -1f;
                StumbleStatus = HUDCardsView.StumbleStatus.red;
            }
            else if ((gameAction & GameAction.RedCard) == GameAction.RedCard)
            {
                _stumbleTime = -1f;
                StumbleStatus = HUDCardsView.StumbleStatus.yellow2;
            }

            ProgressSignal.DispatchWithParams(new ProgressParams(gameAction, go.name, 1));
            PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go, PlayerCollisionParams.TriggerType.FullCollision,
                PlayerCollisionParams.PickupType.None, type));
        }

        /// <summary>
        /// Reports the stumble as progress 0.3 seconds later, and only if the run is still going at
        /// that moment. Coroutines stopped on disable or removal drop the report.
        /// </summary>
        private IEnumerator DispatchDelayedSignal(string gameobjectName)
        {
            yield return new WaitForSeconds(0.3f);
            if (GameState.IsRunning)
            {
                ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.Stumble, gameobjectName, 1));
            }
        }

        /// <summary>
        /// Only switching flying on clears the card; switching it off leaves the card as it is.
        /// </summary>
        private void OnSupermanSwitched(bool on)
        {
            if (on)
            {
                ResetStumbleStatusSoft();
            }
        }

        /// <summary>
        /// Handles the first contact with any trigger. The first matching branch wins, so the order
        /// of the tag tests decides priority.
        /// </summary>
        private void OnTriggerEnterHandler(Collider col)
        {
            // Pickups are tagged on the rigidbody's object when there is one; otherwise the
            // collider's own object is used.
            GameObject go = (col.attachedRigidbody != null)
                ? col.attachedRigidbody.gameObject
                : col.gameObject;

            // Track triggers are tagged on the exact collider touched, which can be a child of go.
            GameObject colliderGo = col.gameObject;

            if (go.CompareTag("Coin"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Coin,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Boots"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Boots,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Jump"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Jump,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Gloves"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Gloves,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Cup"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Cup,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Whistle"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Whistle,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Bag"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Bag,
                    PlayerCollisionParams.StumbleType.None));
            }           
            else if (go.CompareTag("Shield"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Shield,
                    PlayerCollisionParams.StumbleType.None));
            }           
            else if (go.CompareTag("DailyChallenge"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.DailyChallenge,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (go.CompareTag("Contest"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.ContestItem,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (colliderGo.CompareTag("TunnelCollision"))
            {
                CameraCollisionSignal.Dispatch(new CameraCollisionParams(true));
            }
            else if (colliderGo.CompareTag("Stumble"))
            {
                StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.Front);
            }
            else if (go.CompareTag("Ground") ||
                     go.CompareTag("Player") ||
                     colliderGo.CompareTag("MissionSlideUnder"))
            {
            }
            else if (colliderGo.CompareTag("MissionJumpOver"))
            {
                JumpOverObjectSignal.Dispatch(go.name, go.GetInstanceID());
            }
            else if (colliderGo.CompareTag("EventTrigger"))
            {
                var trigger = colliderGo.GetComponent<TrackEventTrigger>();
                TrackEventSignal.Dispatch(trigger);
            }
            else if (colliderGo.CompareTag("StatsTrigger"))
            {
            }
            else if (colliderGo.CompareTag("ScooterTrigger"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.Scooter,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (colliderGo.CompareTag("ContestTrigger"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Pickup, PlayerCollisionParams.PickupType.ContestCheckPoint,
                    PlayerCollisionParams.StumbleType.None));
            }
            else if (colliderGo.CompareTag("Ceiling"))
            {
                CeilingReachedSignal.Dispatch();
            }
            else 
            {
                // Untagged objects are treated as obstacles and classified by where they hit the
                // player's capsule on each axis, using the view's stumble tolerance.
                CollisionType data = CollisionDetectionHelper.GetCollisionType(View.GetComponent<Collider>() as CapsuleCollider, col,
                    View.StubmleTolerance);

                XCollisionType xType = data.XType;
                YCollisionType yType = data.YType;
                ZCollisionType zType = data.ZType;

                // Inside the gap window, repeated hits are filtered. Two straight hits in a row
                // are dropped. A second hit on the same side that is not at the bottom becomes a
                // seam stumble and returns before the timer is refreshed, so it never reaches
                // StumbleOrCrash or moves the card. Example: two left wall pieces touched 0.05 s
                // apart give Left and then LeftOnSeam, not a red card.
                if (_lastCollisionTimer > 0f)
                {
                    if (xType == XCollisionType.Straight && _lastXCollisionType == XCollisionType.Straight)
                    {
                        return;
                    }

                    if (xType == _lastXCollisionType && yType != YCollisionType.Bottom)
                    {
                        // LeftHit maps to LeftOnSeam; any other matching side maps to RightOnSeam.
                        if (xType == XCollisionType.LeftHit)
                        {
                            PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                                PlayerCollisionParams.TriggerType.Stumble, PlayerCollisionParams.PickupType.None,
                                PlayerCollisionParams.StumbleType.LeftOnSeam));
                        }
                        else
                        {
                            PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                                PlayerCollisionParams.TriggerType.Stumble, PlayerCollisionParams.PickupType.None,
                                PlayerCollisionParams.StumbleType.RightOnSeam));
                        }

                        return;
                    }
                }

                // A hit that passes the filter starts a new gap window and becomes the reference
                // for the next hit.
                _lastCollisionTimer = OneObjectCollisionGap;
                _lastXCollisionType = xType;

                // Picks the outcome from the hit's depth position, then height, then side.
                // Combinations not listed here produce no signal, for example a bottom hit in the
                // Normal or Behind zone, or a straight top hit in the Normal zone.
                switch (zType)
                {
                    case ZCollisionType.Ahead:
                    {
                        // A low obstacle ahead is a stumble even when it is straight on.
                        if (yType == YCollisionType.Bottom)
                        {
                            StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.Front);
                        }
                        else
                        {
                            switch (xType)
                            {
                                case XCollisionType.Straight:
                                    {
                                        // A straight hit ahead above the bottom kills outright,
                                        // bypassing the stumble card.
                                        Crash(go, GameAction.Die, PlayerCollisionParams.StumbleType.Front);
                                        break;
                                    }

                                case XCollisionType.LeftHit:
                                    {
                                        StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.Left);
                                        break;
                                    }

                                case XCollisionType.RightHit:
                                    {
                                        StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.Right);
                                        break;
                                    }
                            }
                        }

                        break;
                    }

                    case ZCollisionType.Normal:
                    {
                        // Hitting dead centre at mid height in the Normal zone is a crash; side
                        // hits above the bottom are bounce stumbles.
                        if (yType == YCollisionType.Middle && xType == XCollisionType.Straight)
                        {
                            Crash(go, GameAction.Die, PlayerCollisionParams.StumbleType.Front);
                        }
                        else if (yType != YCollisionType.Bottom)
                        {
                            if (xType == XCollisionType.LeftHit)
                            {
                                StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.LeftWithBounce);
                            }

                            if (xType == XCollisionType.RightHit)
                            {
                                StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.RightWithBounce);
                            }
                        }

                        break;
                    }

                    case ZCollisionType.Behind:
                    {
                        // From behind only side hits count, as back stumbles; straight hits from
                        // behind are ignored.
                        if (yType != YCollisionType.Bottom)
                        {
                            if (xType == XCollisionType.LeftHit)
                            {
                                StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.BackLeft);
                            }

                            if (xType == XCollisionType.RightHit)
                            {
                                StumbleOrCrash(go, colliderGo, PlayerCollisionParams.StumbleType.BackRight);
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The two checks are independent, so a collider carrying both tags would produce both
        /// signals.
        /// </summary>
        private void OnTriggerExitHandler(Collider col)
        {
            GameObject colliderGo = col.gameObject;

            if (colliderGo.CompareTag("TunnelCollision"))
            {
                CameraCollisionSignal.Dispatch(new CameraCollisionParams(false));
            }

            if (colliderGo.CompareTag("MissionSlideUnder"))
            {
                // Slide-under progress is counted when the player leaves the zone, that is, after
                // passing fully under it.
                ProgressSignal.DispatchWithParams(new ProgressParams(GameAction.SlideUnder, colliderGo.name, 1));
            }
        }

        /// <summary>
        /// Keeps reporting contact with an untagged obstacle the player is still inside, while the
        /// run is going. Every tag handled on entry is skipped here, plus CanSkipOver.
        /// </summary>
        private void OnTriggerStayHandler(Collider col)
        {
            if (!GameState.IsRunning)
            {
                return;
            }

            GameObject go = (col.attachedRigidbody != null)
                ? col.attachedRigidbody.gameObject
                : col.gameObject;

            GameObject colliderGo = col.gameObject;

            if (go.CompareTag("Coin") ||
                go.CompareTag("Boots") ||
                go.CompareTag("Jump") ||
                go.CompareTag("Gloves") ||
                go.CompareTag("Cup") ||
                go.CompareTag("Whistle") ||
                go.CompareTag("Bag") ||
                go.CompareTag("Shield") ||
                go.CompareTag("DailyChallenge") ||
                go.CompareTag("Contest") ||
                colliderGo.CompareTag("TunnelCollision") ||
                colliderGo.CompareTag("Stumble") ||
                go.CompareTag("Ground") ||
                go.CompareTag("Player") ||
                colliderGo.CompareTag("MissionSlideUnder") ||
                colliderGo.CompareTag("MissionJumpOver") ||
                colliderGo.CompareTag("EventTrigger") ||
                colliderGo.CompareTag("StatsTrigger") || 
                colliderGo.CompareTag("ScooterTrigger") ||
                colliderGo.CompareTag("ContestTrigger") ||
                colliderGo.CompareTag("Ceiling") ||
                colliderGo.CompareTag("CanSkipOver"))
            {
                return;
            }

            // Contact from behind does not count as a lingering collision.
            if (CollisionDetectionHelper.GetCollisionType(View.GetComponent<Collider>() as CapsuleCollider, col, View.StubmleTolerance).ZType == ZCollisionType.Behind)
            {
                return;
            }

            // Sent on every stay callback that passes the filters, not just once per obstacle.
            PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                PlayerCollisionParams.TriggerType.StayFullCollision, PlayerCollisionParams.PickupType.None,
                PlayerCollisionParams.StumbleType.Front));
        }

        /// <summary>
        /// Hard reset, used at run start, continue and game over.
        /// </summary>
        private void ResetStumbleStatusHard()
        {
            StumbleStatus = HUDCardsView.StumbleStatus.noneHard;
        }

        /// <summary>
        /// Soft reset, used when the stumble window expires, on a protected crash, with a shield
        /// and when flying starts.
        /// </summary>
        private void ResetStumbleStatusSoft()
        {
            StumbleStatus = HUDCardsView.StumbleStatus.none;
        }

        /// <summary>
        /// Decides between a stumble and a crash. A CanSkipOver obstacle is always a harmless
        /// SkipOver stumble, whatever side was hit. Under superball every stumble becomes a Die
        /// crash; Crash then leaves the card alone but still reports the collision. With
        /// EndlessStumbles the player only stumbles, and the card never changes.
        /// </summary>
        private void StumbleOrCrash(GameObject go, GameObject colliderGo, PlayerCollisionParams.StumbleType type)
        {
            if (colliderGo.CompareTag("CanSkipOver"))
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                PlayerCollisionParams.TriggerType.Stumble, PlayerCollisionParams.PickupType.None,
                PlayerCollisionParams.StumbleType.SkipOver));
            }
            else if (GameState.IsSuperballUsing)
            {
                Crash(go, GameAction.Die, type);
            }
            else if (View.EndlessStumbles)
            {
                PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                    PlayerCollisionParams.TriggerType.Stumble, PlayerCollisionParams.PickupType.None, type));
                StartCoroutine(DispatchDelayedSignal(go.name));
            }
            else
            {
                // The first stumble from a cleared card opens the release window and shows
                // yellow1. The window is set before the status so listeners receive its length. A
                // second stumble while still yellow1 escalates to a RedCard crash. In yellow2 or
                // red nothing further happens.
                if (StumbleStatus == HUDCardsView.StumbleStatus.none ||
                    StumbleStatus == HUDCardsView.StumbleStatus.noneHard)
                {
                    _stumbleTime = View.StumbleReleaseTime;
                    StumbleStatus = HUDCardsView.StumbleStatus.yellow1;
                    PlayerCollisionSignal.Dispatch(new PlayerCollisionParams(go,
                        PlayerCollisionParams.TriggerType.Stumble, PlayerCollisionParams.PickupType.None, type));
                    StartCoroutine(DispatchDelayedSignal(go.name));
                }
                else if (StumbleStatus == HUDCardsView.StumbleStatus.yellow1)
                {
                    Crash(go, GameAction.RedCard, type);
                }
            }
        }
    }
}
