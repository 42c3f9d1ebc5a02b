/*
 * Declares the typed messages that parts of the runner game send to each other through StrangeIoC
 * signals, plus a small progress record and a dispatch helper. Each signal class derives from
 * Signal or Signal<...> and adds no members. Its only job is to be a distinct type whose generic
 * arguments fix what Dispatch sends and what a listener receives. Signals with no type argument
 * carry no data. ProgressParams describes one progress event, and several of them travel together
 * as the array payload of ProgressSignal, which the DispatchWithParams extension can send from a
 * plain argument list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;

using WELDAZO;
using WELDAZO.Generic;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Runner.Model.Enums;

namespace WELDAZO.Runner.Signals
{
	/// <summary>
	/// Signals with the same signature stay separate because each is its own class, so a listener
	/// on StartSignal never receives a ConfigureSignal dispatch.
	/// </summary>
	public class StartSignal : Signal{}
	public class ConfigureSignal : Signal{}
	
	//NEW
	public class NewSceneLoadedSignal : Signal<Consts.Scene>{}
	public class UpdatePlayerCameraSignal : Signal<float>{}
	public class QuitGameSignal : Signal {}
	/// <summary>
	/// Multi-argument signals pass their values by position, so a listener's parameter types and
	/// order must match the generic arguments, here two floats.
	/// </summary>
	public class UpdateMovingTriggersSignal : Signal<float, float>{}



	public class UpdatePlayerSignal : Signal<UpdatePlayerParams>{}
	//NEW END


    public class StartGameSignal: Signal<bool> { }
	public class StopRunSignal : Signal {}
    public class GameOverSignal : Signal {}
	public class NextAfterRunViewSignal : Signal {}

	public class QuickBuySignal : Signal<QuickBuyEventType> {}
	
    public class GiftRecievedSignal : Signal<BagGift> {}
    
    public class EndRunSignal : Signal {}
	public class ActivatePowerupSignal : Signal<PowerupType> {}
    public class TryActivateShieldSignal : Signal	{}
	public class CrashShieldSignal : Signal {}
	
	public class PauseGameSignal : Signal<bool> {}
	public class CancelPauseCountdownSignal : Signal {}
	
	public class SpawnCharacterSignal : Signal<GameObject> {}
	public class CreateCharacterSignal : Signal {}
	
	//scooter
	public class SpawnScooterSignal : Signal<GameObject> {}
	public class CreateScooterSignal : Signal {}
	public class SwitchScooterSignal : Signal<bool> {}
	
	//VR
	public class SwitchToFlyingSignal : Signal<bool> {}
	
	//gloves
	public class SwitchGlovesSignal : Signal<bool>{}
	
	//boots
	public class SwitchBootsSignal : Signal<bool, int>{}
	
	public class PowerupPickedUpSignal : Signal<PowerupType> {}
	public class PowerupIsOverSignal : Signal<PowerupType> {}
	
	#region START PLACE SIGNALS
	public class CreateStartPlaceSignal : Signal {}
	
	#endregion
	
	#region GAMEPLAY SIGNALS
	
	#region HUD

	public class HudChangeSignal : Signal<HudUpdateParams> {}
	public class DebugInfoSignal : Signal<string> {}
	public class HudCloseSignal : Signal {}
	public class StopShowingHeadstartSignal : Signal {}
    public class MainMenuUpdateSignal : Signal { }
    public class ShowShopSignal : Signal { }
    public class ShowShopInBankModeSignal : Signal { }
    public class ShowGameCenterSignal : Signal { }
    public class ShowSettingsSignal : Signal { }
    public class ShowAccountWindowSignal : Signal<AccountInfo> { }
	public class GameCenterGetUniformSignal : Signal<Character, Uniform> {}

    public class InitRunSignal : Signal { }
    public class StartRunSignal : Signal { }

    public class GameCenterUpdateSignal : Signal { }
	


	public class JumpOverObjectSignal : Signal<string, int> {}

	public class TrackEventSignal : Signal<TrackEventTrigger> {}

    public class TutorialFinished : Signal<bool> {}
	/// <summary>
	/// The payload type is nested in PlayerMediator, so this signal and PlayerActionSignal depend
	/// on that mediator's definition.
	/// </summary>
	public class RestrictNextActionSignal : Signal<PlayerMediator.PlayerAction>{}
	public class ShowTutorialHintSignal : Signal<TutorialHint>{}

	#endregion
	
	#region SHOP SIGNALS

	public class BuyCurrencySignal : Signal {}
	public class BuyCurrencyCancelSignal : Signal {}
	
	public class ShopLotPurchased : Signal<ShopLot>{}
	public class ShopLotPurchaseCancelled : Signal<ShopLot>{}
	public class ShopLotPurchaseFailed : Signal<ShopLot>{}

	#endregion
	
	#region LEVEL SIGNALS
	
	/// <summary>
	/// Shares the int, float, float signature with PlaceObjectsSignal, but as a different type it
	/// reaches only its own listeners.
	/// </summary>
	public class PlaceRegeneratedPickups : Signal<int, float, float>{}
    
	public class CollectPowerupSignal : Signal<PlayerCollisionParams.PickupType> {}

	public class InitializeCameraSignal : Signal {}
	public class InitializePlayerSignal : Signal {}
	/// <summary>
	/// Both vectors travel as one Tuple argument, so a listener takes a single parameter and reads
	/// the two parts from it.
	/// </summary>
	public class PlayerPositionChangedSignal : Signal<Tuple<Vector3, Vector3>> {}	
	public class PlayerCollisionSignal : Signal<PlayerCollisionParams> {}
	public class CameraCollisionSignal : Signal<CameraCollisionParams> {}
	
	public class PlayerActionSignal : Signal<PlayerMediator.PlayerAction> {}
	public class SwitchShieldSignal : Signal<bool> {}
	
	//Signals FROM player
	public class PlayerPickupSignal : Signal<PlayerCollisionParams.PickupType, GameObject> {}
	public class PlayerStumbleSignal : Signal<PlayerCollisionParams.StumbleType, string> {}
	public class PlayerCrashSignal : Signal<PlayerCollisionParams.CrashType> {}
	public class ProtectedCrashSignal : Signal {}
	public class ContinueGameSignal : Signal {}
	
	//Camera collisions
	public class CameraTunnelSignal : Signal<CameraCollisionParams> {}
	public class CameraSuperballSignal : Signal<CameraCollisionParams> {}

	//progress
	public class ProgressSignal : Signal<ProgressParams[]> {}
    public class SaveDataSignal : Signal { }
    public class ResetProgressSignal : Signal { }
	
	//LevelSpeed
	public class SpeedChangedSignal : Signal {}

	#endregion

	#region LEVEL (TRACK) SIGNALS
	
	public class InitializeLevelSignal : Signal {}
	public class UpdateLevelSignal : Signal {}
	public class ClearTrackSignal : Signal<float> {}
	public class SegmentAddedSignal : Signal<Segment> {}
	public class PlaceObjectsSignal : Signal<int, float, float> {}
	public class ObjectsPlacedSignal : Signal {}
	public class DailyChallengeObjectsUpdatedSignal : Signal<IEnumerable<DailyChallengeCompositeObject>> { }
	public class PlaceSuperkickBonusesSignal : Signal<float, float> {}
	public class RemoveObjectsSignal : Signal<int> {}
	public class RemovePickupsSignal : Signal<int> {}
	
	public class SuperballStumbleSignal : Signal<GameObject> {}
	
	public class LevelSegmentEnteredSignal : Signal<Segment> {}
	
	//daily challenge

	public class DailyChallengeStateChangedSignal : Signal<IDailyChallengeInfo>{}
	
	//beating records
	public class AddBeatingStateSignal : Signal<HUDBeatingState, RalneVan.Leaderboards.IScore> {}
	public class UpdateBeatingRecordSignal : Signal<float> {}

	//tap to run
	public class TapToRunSignal : Signal<bool> {}

	
	#endregion
	
	#region PASSENGERS SIGNALS

	public class BusDoorStartOpeningSignal : Signal {}
	
	#endregion
	
	#region CONTESTS SIGNALS
	
	public class ContestInitializedSignal : Signal {}
	/// <summary>
	/// Views.HUDCardsView is a partly qualified name, looked up outward through the enclosing
	/// namespaces starting from WELDAZO.Runner.Signals.
	/// </summary>
	public class StumbleStatusChangedSignal : Signal<Views.HUDCardsView.StumbleStatus, float> {}
	public class RateGameRequiredSignal : Signal {}

	public class ContestMediatorReadySignal : Signal{}
	public class ShowContestSignal : Signal {}
	
	#endregion
	
	#region COLISION SIGNALS
	
	
	public class BouncePlayerBackSignal : Signal {}
	public class BouncePlayerAsideSignal : Signal {}
	
	#endregion
	
	#region NEW CHARACTER SIGNALS
	
	public class SetupNewCharacterSignal : Signal<string, string> {}
	public class ShowNewCharacterSignal :  Signal<string, string> {}
	public class ClearNewCharactersQueue : Signal {}
	public class NewCharacterHiddenSignal : Signal {}
	
	#endregion
			
	#region EXTERNAL SIGNALS
	
	public class SpecialOfferFacebookRequested : Signal<bool>{}
    public class StashGameCenterSignal : Signal<bool> { }
    public class AppPauseOrFocusChangedSignal : Signal<bool> { }
    public class AppQuitSignal : Signal { }
    public class CeilingReachedSignal : Signal { }
    public class ContestTriggerPassedSignal : Signal { }
    public class BusMenNotVisibleSignal : Signal { }
	public class FullCollisionWithGOSignal : Signal<GameObject> {}
	public class ShowAwardsSignal : Signal {}
	/// <summary>
	/// The Action is only carried to listeners, and whether and when it is invoked is up to whoever
	/// handles the signal.
	/// </summary>
	public class AwardCompleatedSignal : Signal<string, int, Action> {}
	public class AwardCollectionCompletedSignal : Signal<string[], int, Action> {}
	public class MainMenuAdStateChanged : Signal<TAdState> {}
	public class GetEarnCoinsAwardSignal : Signal {}
	public class AwardDoubleCoinsSignal : Signal {}
	public class LeaguesChangeSignal : Signal<LeaguesChangeInfo> {}
	public class DisableMessageQueueShowing : Signal<bool> {}
	public class MessageQueueShowing : Signal<bool> {}
	public class DisablePopupsSignal : Signal<bool> {}
	public class MainMenuShownSignal : Signal {}
	public class AccountWindowSubmitSignal : Signal <AccountInfo, bool>{}
	public class FacebookLinkedToBratetorSignal : Signal {}
	public class SocialPlatformLinkedToBratetorSignal : Signal {}
	public class BratetorAccountChangedSignal : Signal {}
	public class LanguageSwitchedSignal : Signal {}

	public class ProgressRestoredSignal : Signal {}
	#endregion
	
	
	#endregion

	/// <summary>
	/// Immutable record of one progress event: all three fields are readonly and set only in the
	/// constructor. Several records are sent together as the array payload of ProgressSignal.
	/// </summary>
	public class ProgressParams
	{
		public readonly GameAction Action;
		public readonly string Name;
		public readonly int Count;

		/// <summary>
		/// Name defaults to null and Count to 1, so new ProgressParams(action) records a single
		/// unnamed occurrence. Count is stored unchecked, so zero or negative values pass through
		/// as given.
		/// </summary>
		public ProgressParams(GameAction action, string name = null, int count = 1)
		{
			Action = action;
			Name = name;
			Count = count;
		}
	}
}

namespace WELDAZO.Runner.Signals
{
	public static class SignalsExtensions
	{
		/// <summary>
		/// Works for any Signal whose single argument is an array, such as ProgressSignal. The
		/// params keyword lets callers list elements directly: DispatchWithParams(p1, p2) builds a
		/// two-element array and dispatches it, and a call with no arguments dispatches an empty
		/// array rather than null.
		/// </summary>
		public static void DispatchWithParams<T>(this Signal<T[]> signal, params T[] arr)
		{
			// When the caller passes an existing array instead of separate elements, that same
			// array instance is dispatched as the payload.
			signal.Dispatch(arr);
		}
	}
}
