/*
 * Turns each collision event from the collision signal into changes to game state and inventory,
 * plus progress, stats and signal dispatches, chosen by trigger type and by pickup or stumble
 * kind. Execute handles pickups, stumbles and protected contacts itself. It passes full
 * collisions, and stay collisions that qualify, to OnFullCollision, which chooses between a
 * superball knock, a shielded crash and a crash that ends the run. Two private fields carry state
 * between events: the last object bounced from, which gates stay collisions, and the superball
 * pickup flag, which OnSupermanSwitched clears when flying is turned off.
 */
namespace WELDAZO.Runner.Commands
{
    using System;
    using WELDAZO.Generic.Extensions;
    using WELDAZO.Runner.Controllers;
    using WELDAZO.Runner.Controllers.DailyChallenge;
    using WELDAZO.Runner.Level;
    using WELDAZO.Runner.Model;
    using WELDAZO.Runner.Model.BagGift;
    using WELDAZO.Runner.Params;
    using WELDAZO.Runner.Signals;
    using WELDAZO.Runner.Stats;
    using WELDAZO.Runner.Views;
    using UnityEngine;

    public class PlayerCollisionController
    {
        /// <summary>
        /// Must be called after the injected properties are set, because it reads CollisionSignal
        /// and SwitchToFlyingSignal to subscribe; before Init runs, no collision or flying events
        /// reach this object.
        /// </summary>
        public void Init()
        {
            this.CollisionSignal.AddListener(new Action<PlayerCollisionParams>(this.Execute));
            this.SwitchToFlyingSignal.AddListener(new Action<bool>(this.OnSupermanSwitched));
        }

        /// <summary>
        /// Handles one collision event; the superball state changes how pickups, stumbles and
        /// crashes are treated.
        /// </summary>
        private void Execute(PlayerCollisionParams collisionParams)
        {
            // Only the listed trigger types are handled; the default branch throws, so a new
            // TriggerType value has to get a case here before it is dispatched.
            switch (collisionParams.Type)
            {
                case PlayerCollisionParams.TriggerType.Pickup:
                    // While the superball is in use only the first pickup is processed; the flag
                    // is reset when flying is switched off in OnSupermanSwitched.
                    if (this.GameState.IsSuperballUsing)
                    {
                        // First pickup while the superball is active sets the flag and falls
                        // through to normal processing; a second one hits the break, which leaves
                        // the outer switch, so no pickup signal, progress or stats are sent for
                        // it.
                        if (!this._isSuperkickBonusGetted)
                        {
                            this._isSuperkickBonusGetted = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Sent for every processed pickup before the type-specific work; the inner
                    // switch has no default, so a pickup type not listed below gets only this
                    // dispatch.
                    this.PlayerPickupSignal.Dispatch(collisionParams.Pickup, collisionParams.CollidedWith);
                    switch (collisionParams.Pickup)
                    {
                        case PlayerCollisionParams.PickupType.Coin:
                            {
                                // Adds the current multiplier, not 1, and progress reports the
                                // same amount.
                                this.GameState.RunCoins += this.GameState.CoinsMultiplier;
                                // Example: with CoinsMultiplier 3, RunCoins goes from 10 to 13,
                                // and progress records 3 under the collided object's name.
                                this.ProgressSignal.DispatchWithParams<ProgressParams>(new ProgressParams(GameAction.Collect, collisionParams.CollidedWith.name, this.GameState.CoinsMultiplier));
                                this.StatsSender.OnPlayerPickedUpCoin();
                                break;                                
                            }
                        case PlayerCollisionParams.PickupType.ContestItem:
                            {
                                // Raises this class's own ContestItemEarned event instead of an
                                // injected signal.
                                this.ContestItemEarned.Dispatch();
                                // Progress amount is the contest session multiplier, or 1 when
                                // there is no session.
                                this.ProgressSignal.DispatchWithParams<ProgressParams>(new ProgressParams(GameAction.Collect, collisionParams.CollidedWith.name, (this.ContestController.Session == null) ? 1 : ((int) this.ContestController.Session.Multiplier)));
                                this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                                break;
                            }
                        case PlayerCollisionParams.PickupType.ContestCheckPoint:
                            {
                                // The total is taken before SaveContestItemsCount so it reflects
                                // the unsaved count; Session is assumed non-null here.
                                uint contestScore = (uint) this.LeaderboardController.ContestScore.Value;
                                // Example: a leaderboard contest score of 120 and 8 items in the
                                // current session give a total of 128, sent to stats below.
                                uint totalItemCount = contestScore + this.ContestController.Session.CurrItemCount;
                                this.ContestController.SaveContestItemsCount();
                                this.ContestCheckPointPassed.Dispatch();
                                this.StatsSender.OnPlayerPassedContestCheckPoint();
                                // Unsigned subtraction, so it wraps around if the session
                                // multiplier is below the start multiplier.
                                uint multiplierGain = this.ContestController.Session.Multiplier - this.ContestController.ContestStartMultiplier;
                                // The stat combines the leaderboard competition period with the
                                // session state read after SaveContestItemsCount, so
                                // SavedItemCount reflects the save that just happened.
                                this.StatsSender.SendContestCheckpointStat(this.LeaderboardController.Competition.Period, multiplierGain, this.ContestController.Session.Multiplier, this.ContestController.Session.SavedItemCount, totalItemCount, this.LevelController.GetSecondsToNextCheckpoint(), this.ContestController.ContestStartMultiplier);
                                break;
                            }
                        case PlayerCollisionParams.PickupType.Whistle:
                            this.ProgressSignal.DispatchWithParams<ProgressParams>(new ProgressParams(GameAction.Collect, collisionParams.CollidedWith.name, 1));
                            // Whistles are counted in the inventory straight away, with progress
                            // counted as one per pickup.
                            this.Inventory.Whistles++;
                            this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                            break;

                        case PlayerCollisionParams.PickupType.Bag:
                            {
                                // The bag id comes from the BagType component on the collided
                                // object and selects the gift; the gift is then stored in the game
                                // state and is not applied here.
                                string bagId = collisionParams.CollidedWith.GetComponent<BagType>().BagId;
                                BagGift gift = this.GiftGenerator.NextGift(bagId, null);
                                this.GameState.AddBagGift(gift);
                                // Progress names the pickup type rather than the collided object,
                                // unlike the coin and whistle cases.
                                this.ProgressSignal.DispatchWithParams<ProgressParams>(new ProgressParams(GameAction.Collect, collisionParams.Pickup.ToString(), 1));
                                this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                                break;
                            }
                        case PlayerCollisionParams.PickupType.Shield:
                            // Shields go into the inventory; the shield that actually protects is
                            // read from GameState.IsShieldActive in OnFullCollision.
                            this.Inventory.Shields++;
                            this.ProgressSignal.DispatchWithParams<ProgressParams>(new ProgressParams(GameAction.Collect, PlayerCollisionParams.PickupType.Shield.ToString(), 1));
                            this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                            break;

                        case PlayerCollisionParams.PickupType.Boots:
                        case PlayerCollisionParams.PickupType.Gloves:
                        case PlayerCollisionParams.PickupType.Cup:
                            // The powerup effect is left to listeners of CollectPowerupSignal;
                            // this branch only dispatches it and records progress and stats.
                            this.CollectPowerupSignal.Dispatch(collisionParams.Pickup);
                            this.ProgressSignal.DispatchWithParams<ProgressParams>(new ProgressParams(GameAction.Collect, collisionParams.Pickup.ToString(), 1));
                            this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                            break;

                        case PlayerCollisionParams.PickupType.DailyChallenge:
                            // The letter comes from the DailyChallengeCompositeObject on the
                            // collided object; no progress event is sent for daily challenge
                            // pickups.
                            this.DailyChallengeController.ProcessPickup(collisionParams.CollidedWith.GetComponent<DailyChallengeCompositeObject>().Letter);
                            this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                            break;

                        // Scooter sends no progress event, unlike the other powerups.
                        case PlayerCollisionParams.PickupType.Scooter:
                            this.CollectPowerupSignal.Dispatch(collisionParams.Pickup);
                            this.StatsSender.OnPlayerCollectedPickup(collisionParams.Pickup);
                            break;
                    }
                    // Leaves the outer switch once the pickup is handled, so pickups never reach
                    // the stumble or collision branches.
                    break;

                case PlayerCollisionParams.TriggerType.Stumble:
                    // During superball use a stumble does not update _isBouncingFrom and does not
                    // send the normal stumble signal.
                    if (!this.GameState.IsSuperballUsing)
                    {
                        // Only bounce stumbles record the object, which later lets a sustained
                        // collision with a different object count as a crash.
                        if ((collisionParams.Stumble == PlayerCollisionParams.StumbleType.LeftWithBounce) || (collisionParams.Stumble == PlayerCollisionParams.StumbleType.RightWithBounce))
                        {
                            // The field keeps this object across later events until another bounce
                            // stumble replaces it.
                            this._isBouncingFrom = collisionParams.CollidedWith;
                        }
                        this.PlayerStumbleSignal.Dispatch(collisionParams.Stumble, collisionParams.CollidedWith.name);
                    }
                    else
                    {
                        this.SuperballStumble.Dispatch(collisionParams.CollidedWith);
                    }
                    break;

                case PlayerCollisionParams.TriggerType.StayFullCollision:
                    // A stay collision counts only after a bounce and only against an object other
                    // than the one bounced from.
                    if ((this._isBouncingFrom != null) && (this._isBouncingFrom != collisionParams.CollidedWith))
                    {
                        this.OnFullCollision(collisionParams);
                    }
                    break;

                case PlayerCollisionParams.TriggerType.FullCollision:
                    // Unlike a stay collision, a full collision goes to OnFullCollision without
                    // checking any bounce.
                    this.OnFullCollision(collisionParams);
                    break;

                case PlayerCollisionParams.TriggerType.Protected:
                    // A protected contact does not check IsRunning, the superball or the shield
                    // and does not crash; example: at z 100 the track is cleared from 98.5 after
                    // the tutorial and from 99.7 during it.
                    this.FullCollisionWithGoSignal.Dispatch(collisionParams.CollidedWith);
                    // Clears track behind the player: 1.5 units once the tutorial is finished, 0.3
                    // during it.
                    this.ClearTrackSignal.Dispatch(this.GameState.PlayerPosition.z - (0.3f * (this.GameState.TutorialFinished ? 5 : 1)));
                    break;

                default:
                    // Any unhandled trigger type throws rather than being ignored.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Resolves a hard collision: superball knocks the object, a shield absorbs it, otherwise
        /// the run ends.
        /// </summary>
        private void OnFullCollision(PlayerCollisionParams collisionParams)
        {
            // Ignored once the run has stopped, so repeated contacts after a crash do not dispatch
            // again.
            if ( !this.GameState.IsRunning )
            {
                return;
            }

            // Sent for every collision handled while the run is going, before the superball,
            // shield or crash branch is chosen.
            this.FullCollisionWithGoSignal.Dispatch(collisionParams.CollidedWith);
            if (this.GameState.IsSuperballUsing)
            {
                // With the superball the object is knocked, and the run neither stops nor uses the
                // shield.
                this.SuperballStumble.Dispatch(collisionParams.CollidedWith);
            }
            else if (this.GameState.IsShieldActive)
            {
                this.ProtectedCrashSignal.Dispatch();
                // Clears the same 1.5 units behind the player as a protected contact after the
                // tutorial.
                this.ClearTrackSignal.Dispatch(this.GameState.PlayerPosition.z - 1.5f);
                // Restricted lane hits continue the game after a shielded crash.
                if ( collisionParams.CollidedWith != null && collisionParams.CollidedWith.CompareTag("RestrictedLane"))
                {
                    this.ContinueGameSignal.Dispatch();
                }
            }
            else
            {
                // Default is kept for falls, non-moving obstacles, obstacles that have finished
                // moving, and side hits.
                var crashType = PlayerCollisionParams.CrashType.Default;
                // A fall off the level is reported with no collider: a crash of the default type.
                var obstacle = collisionParams.CollidedWith != null ? collisionParams.CollidedWith.GetComponent<MovingObstacle>() : null;
                // Moving-obstacle crash types apply only to front hits while the obstacle is still
                // moving.
                if (obstacle && !obstacle.FinishedMoving && collisionParams.Stumble == PlayerCollisionParams.StumbleType.Front)
                {
                    // Any direction other than Forward maps to ObstacleMovingBackward.
                    crashType =(obstacle.MoveDirection == MoveDirection.Forward) ? PlayerCollisionParams.CrashType.ObstacleMovingForward : PlayerCollisionParams.CrashType.ObstacleMovingBackward;
                }
                // The crash type is dispatched before the run is stopped, so crash listeners run
                // before stop-run listeners.
                this.PlayerCrashSignal.Dispatch(crashType);
                this.StopRunSignal.Dispatch();
                if (collisionParams.Stumble == PlayerCollisionParams.StumbleType.Front)
                {
                    // A front hit bounces back unless the obstacle was moving forward; side hits
                    // always bounce aside.
                    if ((crashType == PlayerCollisionParams.CrashType.Default) || (crashType == PlayerCollisionParams.CrashType.ObstacleMovingBackward))
                    {
                        // Front hit outcomes: Default and ObstacleMovingBackward bounce back;
                        // ObstacleMovingForward sends neither bounce signal.
                        this.BounceBackSignal.Dispatch();
                    }
                }
                else
                {
                    this.BounceAsideSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// Turning flying off re-arms the single superball pickup allowance.
        /// </summary>
        public void OnSupermanSwitched(bool enable)
        {
            // Enabling flying leaves the flag unchanged, so an allowance used earlier stays used
            // until flying is switched off.
            if (!enable)
            {
                this._isSuperkickBonusGetted = false;
            }
        }

        /// <summary>
        /// Each injected property has a private getter, so outside code can only assign it;
        /// SwitchToFlyingSignal and LeaderboardController below also have public getters.
        /// </summary>
        [Inject]
        public ClearTrackSignal ClearTrackSignal
        {
            private get;
            set;
        }

        [Inject]
        public CollectPowerupSignal CollectPowerupSignal
        {
            private get;
            set;
        }

        [Inject]
        public PlayerCollisionSignal CollisionSignal
        {
            private get;
            set;
        }

        [Inject]
        public IDailyChallengeController DailyChallengeController
        {
            private get;
            set;
        }

        [Inject]
        public IGameState GameState
        {
            private get;
            set;
        }

        [Inject]
        public IGiftGenerator GiftGenerator
        {
            private get;
            set;
        }

        [Inject]
        public IInventory Inventory
        {
            private get;
            set;
        }

        [Inject]
        public PlayerCrashSignal PlayerCrashSignal
        {
            private get;
            set;
        }

        [Inject]
        public PlayerPickupSignal PlayerPickupSignal
        {
            private get;
            set;
        }

        [Inject]
        public PlayerStumbleSignal PlayerStumbleSignal
        {
            private get;
            set;
        }

        [Inject]
        public ProgressSignal ProgressSignal
        {
            private get;
            set;
        }

        [Inject]
        public ProtectedCrashSignal ProtectedCrashSignal
        {
            private get;
            set;
        }

        [Inject]
        public SuperballStumbleSignal SuperballStumble
        {
            private get;
            set;
        }

        [Inject]
        public StatsSender StatsSender
        {
            private get;
            set;
        }

        [Inject]
        public StopRunSignal StopRunSignal
        {
            private get;
            set;
        }

        [Inject]
        public BouncePlayerBackSignal BounceBackSignal
        {
            private get;
            set;
        }

        [Inject]
        public BouncePlayerAsideSignal BounceAsideSignal
        {
            private get;
            set;
        }

        [Inject]
        public ContestController ContestController
        {
            private get;
            set;
        }

        [Inject]
        public FullCollisionWithGOSignal FullCollisionWithGoSignal
        {
            private get;
            set;
        }

        [Inject]
        public SwitchToFlyingSignal SwitchToFlyingSignal
        {
            get;
            set;
        }

        [Inject]
        public ILeaderboardController LeaderboardController
        {
            get;
            set;
        }

        [Inject]
        public ILevelController LevelController
        {
            private get;
            set;
        }

        [Inject]
        public ContinueGameSignal ContinueGameSignal
        {
            private get;
            set;
        }

        /// <summary>
        /// Raised in the ContestItem pickup branch, after the pickup signal and before progress is
        /// reported.
        /// </summary>
        public event Action ContestItemEarned;

        /// <summary>
        /// Raised in the ContestCheckPoint branch after the contest item count is saved.
        /// </summary>
        public event Action ContestCheckPointPassed;

        /// <summary>
        /// Null until the first bounce stumble; while it stays null, StayFullCollision events are
        /// ignored.
        /// </summary>
        private GameObject _isBouncingFrom;
        /// <summary>
        /// True once the single allowed pickup has been processed during superball use; reset only
        /// by OnSupermanSwitched(false).
        /// </summary>
        private bool       _isSuperkickBonusGetted;
    }
}
