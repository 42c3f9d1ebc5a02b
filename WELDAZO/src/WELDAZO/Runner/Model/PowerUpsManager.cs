/*
 * Manages power-ups during a run. Pickups, activation requests and run start, stop, continue and
 * end signals all route into ActivatePowerup and DeactivatePowerup. These methods update inventory
 * and game-state flags and switch a power-up's effect set on or off through ToggleEffects. Effect
 * sets map to arrays of toggle delegates that Init registers, so Init has to run before any signal
 * is handled. Timed power-ups get a PowerupTimer that OnFixedUpdate advances by frame time, or by
 * player z position for the scooter. When a timer finishes, its effects are reversed and
 * PowerupIsOverSignal is dispatched. _activePowerups makes sure effects are applied and reversed
 * only once per activation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using RSG;
using strange.extensions.injector.api;
using WELDAZO.Generic;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity;
using WELDAZO.Unity.DebugUtils;

namespace WELDAZO.Runner.Model
{
	public class PowerUpsManager : IPowerUpsManager
	{
		#region Constants

		/// <summary>
		/// Item names sent with GameAction.Use progress events when the Medal or ElletraLogo
		/// headstart is consumed.
		/// </summary>
		public const string HeadstartPointsName = "H_x5";
		public const string HeadstartDistanceName = "H_SuperMan";

		#endregion

		#region Injection

		[Inject]
		public IPowerUpsSettings PowerUpsSettings
		{
			private get;
			set;
		}

		[Inject]
		public IProgressManager ProgressManager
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
		public IRunnerSounds RunnerSounds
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
		public StatsSender StatsSender
		{
			private get;
			set;
		}

		[Inject]
		public StartRunSignal StartRunSignal
		{
			get;
			set;
		}

		[Inject]
		public CollectPowerupSignal CollectPowerupSignal
		{
			get;
			set;
		}

		[Inject]
		public UpdatePlayerSignal UpdatePlayerSignal
		{
			get;
			set;
		}

		[Inject]
		public ActivatePowerupSignal ActivatePowerupSignal
		{
			get;
			set;
		}

		[Inject]
		public StopRunSignal StopRunSignal
		{
			get;
			set;
		}

		[Inject]
		public EndRunSignal EndRunSignal
		{
			private get;
			set;
		}

		[Inject]
		public ContinueGameSignal ContinueGameSignal
		{
			get;
			set;
		}

		[Inject]
		public TryActivateShieldSignal TryActivateShieldSignal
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
		public PowerupPickedUpSignal PowerupPickedUpSignal
		{
			get;
			set;
		}

		[Inject]
		public PowerupIsOverSignal PowerupIsOverSignal
		{
			get;
			set;
		}

		[Inject]
		public SwitchGlovesSignal SwitchGlovesSignal
		{
			get;
			set;
		}

		[Inject]
		public SwitchBootsSignal SwitchBoots
		{
			get;
			set;
		}

		[Inject]
		public SwitchShieldSignal SwithShieldSignal
		{
			get;
			set;
		}

		[Inject]
		public CrashShieldSignal CrashShieldSignal
		{
			get;
			set;
		}

		[Inject]
		public SwitchToFlyingSignal SwitchToFlying
		{
			get;
			set;
		}

		[Inject]
		public SwitchScooterSignal SwitchScooterSignal
		{
			get;
			set;
		}

		[Inject]
		public ProgressSignal ProgressSignal
		{
			get;
			set;
		}

		[Inject]
		public SaveDataSignal SaveDataSignal
		{
			private get;
			set;
		}

		#endregion

		#region Fields and Properties

		/// <summary>
		/// Indexed by (int)EffectSet and sized to the largest enum value plus one. Entries stay
		/// null for sets with no registered actions; EffectSets skips them and ToggleEffects
		/// ignores them.
		/// </summary>
		private readonly PowerUpAction[][] _actions = new PowerUpAction[EnumUtils.GetMaxValue<EffectSet>() + 1][];
		/// <summary>
		/// One flag per PowerupType, set when its effects are applied. It stops a second activation
		/// from applying effects again and stops deactivation of an inactive power-up from
		/// reversing effects.
		/// </summary>
		private readonly bool[] _activePowerups = new bool[EnumUtils.GetMaxValue<PowerupType>() + 1];
		private readonly List<PowerupTimer> _powerupTimers = new List<PowerupTimer>();
		private readonly ScoreMultiplierContainer _scoreMultiplierContainer = new ScoreMultiplierContainer();

		/// <summary>
		/// Set by StopRunSignal and cleared on continue or a new run. While it is set,
		/// OnFixedUpdate does not advance timers.
		/// </summary>
		private bool _isCrashed;
		/// <summary>
		/// True while the ActivateScooter coroutine waits. A second scooter pickup during the wait
		/// skips the coroutine and goes straight to ActivateCollectedPowerup. Clearing the flag
		/// makes the waiting coroutine skip activation when its wait ends.
		/// </summary>
		private bool _activatingScooter;

		public IEnumerable<EffectSet> EffectSets
		{
			get
			{
				// Yields, in enum order, the effect sets that have registered actions.
				return
					Enumerable.Range(0, _actions.Length)
						.Where(i => _actions[i] != null)
						.Select(i => (EffectSet)i);
			}
		}

		public IEnumerable<PowerupTimer> PowerupTimers
		{
			get { return _powerupTimers; }
		}

		#endregion

		#region Public Methods

		public void Init()
		{
			if (Application.isPlaying)
			{
				// Debug keys that simulate pickups; they are registered only in play mode.
				InputCapture.AddHandler(KeyCode.Z, () => OnCollected(PlayerCollisionParams.PickupType.Gloves));
				InputCapture.AddHandler(KeyCode.X, () => OnCollected(PlayerCollisionParams.PickupType.Cup));
				InputCapture.AddHandler(KeyCode.C, () => OnCollected(PlayerCollisionParams.PickupType.Boots));
			}

			StartRunSignal.AddListener(OnStartRun);
			CollectPowerupSignal.AddListener(OnCollected);
			UpdatePlayerSignal.AddListener(OnFixedUpdate);
			ActivatePowerupSignal.AddListener(OnActivatePowerup);
			StopRunSignal.AddListener(OnStopRun);
			EndRunSignal.AddListener(OnEndRun);
			ContinueGameSignal.AddListener(OnContinue);
			TryActivateShieldSignal.AddListener(TryActivateShield);
			ProtectedCrashSignal.AddListener(OnProtectedCrash);

			// Each set gets one action. The three score boost sets share ModifyScoreBoost and
			// differ only in which multiplier slot they write.
			AddEffectSet(EffectSet.Gloves, ToggleMagnet);
			AddEffectSet(EffectSet.Boots, ToggleBoots);
			AddEffectSet(EffectSet.Shield, ToggleShield);
			AddEffectSet(EffectSet.Superman, ToggleSuperman);
			AddEffectSet(EffectSet.ScorePack, ScoreAdd);
			AddEffectSet(EffectSet.CoinsBoost, ToggleCoinsBoost);
			AddEffectSet(EffectSet.CoinsPack, CoinsAdd);
			AddEffectSet(EffectSet.NothingChance, SetNothingChanceModifier);
			AddEffectSet(EffectSet.Scooter, ToggleScooter);
			AddEffectSet(
				EffectSet.HeadstartScoreBoost,
				(b, f) => ModifyScoreBoost(b, f, ScoreMultiplierContainer.ModifierType.Headstart)
			);
			AddEffectSet(
				EffectSet.CollectableScoreBoost,
				(b, f) => ModifyScoreBoost(b, f, ScoreMultiplierContainer.ModifierType.PickupMultiplier)
			);
			AddEffectSet(
				EffectSet.MissionScoreBoost,
				(b, f) => ModifyScoreBoost(b, f, ScoreMultiplierContainer.ModifierType.MissionMultiplier)
			);
		}

		/// <summary>
		/// Calls every non-null action of the set with the same enable flag and param; callers pass
		/// the power-up's force as param. A set with no registered array does nothing.
		/// </summary>
		public void ToggleEffects(EffectSet effectSet, bool enable, float param = 0)
		{
			PowerUpAction[] actions = _actions[(int)effectSet];

			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					PowerUpAction action = actions[i];

					if (action != null)
					{
						action(enable, param);
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Removing existing timers first means a repeat activation restarts timing, since callers
		/// add a fresh timer afterwards. Effects are applied only when the power-up is not already
		/// active. For example, gloves with force 2 take CoinsMultiplier from 1 to 2, and a second
		/// pickup refreshes the timer but leaves it at 2.
		/// </summary>
		private void ActivatePowerup(PowerupType powerup)
		{
			float force = ProgressManager.GetPowerupForce(powerup);

			RemoveAllTimers(powerup);
			SendStatsPowerupUsed(powerup, force);

			switch (powerup)
			{
				case PowerupType.Medal:
					Inventory.ScoreBoosts--;
					GameState.IsScoreMutiplierUsing = true;

					ProgressSignal.DispatchWithParams(
						new ProgressParams(GameAction.Use, HeadstartPointsName, 1)
					);

					SaveDataSignal.Dispatch();
					break;

				case PowerupType.Cup:
					GameState.IsCupUsing = true;
					break;

				case PowerupType.ElletraLogo:
					Inventory.Superballs--;
					GameState.IsSuperballUsing = true;

					ProgressSignal.DispatchWithParams(
						new ProgressParams(GameAction.Use, HeadstartDistanceName, 1)
					);

					SaveDataSignal.Dispatch();
					break;

				case PowerupType.Gloves:
					GameState.IsGlovesUsing = true;
					break;

				case PowerupType.Boots:
					GameState.IsBootsUsing = true;
					break;

				case PowerupType.Shield:
					Inventory.Shields--;
					GameState.IsShieldActive = true;
					// The force is truncated into a crash count; a force of 2.9 allows 2 protected
					// crashes, which OnProtectedCrash counts down.
					GameState.AllowedCrashes = (int)force;

					ProgressSignal.DispatchWithParams(
						new ProgressParams(GameAction.Use, "Shield", 1)
					);

					SaveDataSignal.Dispatch();
					break;
			}

			if (!IsPowerupActive(powerup))
			{
				EffectSet effectSet = PowerUpsSettings.GetEffectSet(powerup);
				ToggleEffects(effectSet, true, force);
				SetPowerupActive(powerup, true);
			}
		}

		private void AddEffectSet(EffectSet effectSet, params PowerUpAction[] actions)
		{
			_actions[(int)effectSet] = actions;
		}

		private void SendStatsPowerupUsed(PowerupType powerup, float force)
		{
			// Static score and coin boosts are reported only when force is at least 2; a force of
			// 1.5 returns without sending stats.
			if (powerup == PowerupType.StaticScoreBoost || powerup == PowerupType.StaticCoinsBoost)
			{
				if (force < 2)
				{
					return;
				}
			}

			StatsSender.OnPowerupUsed(powerup);
		}

		private void CoinsAdd(bool enable, float param)
		{
			if (enable)
			{
				GameState.RunCoins += (int)param;
			}
		}

		/// <summary>
		/// Returns at once for inactive power-ups, so calling it for every type is harmless. For
		/// the scooter it drops the first off point, the one that ActivateCollectedPowerup measured
		/// the scooter timer against. The active flag is cleared last, after effects, signal and
		/// sound.
		/// </summary>
		private void DeactivatePowerup(PowerupType powerup, bool playSound, bool toggleEffects)
		{
			if (!IsPowerupActive(powerup))
			{
				return;
			}

			RemoveAllTimers(powerup);

			switch (powerup)
			{
				case PowerupType.Medal:
					GameState.IsScoreMutiplierUsing = false;
					break;
				case PowerupType.Cup:
					GameState.IsCupUsing = false;
					break;
				case PowerupType.ElletraLogo:
					GameState.IsSuperballUsing = false;
					break;
				case PowerupType.Gloves:
					GameState.IsGlovesUsing = false;
					break;
				case PowerupType.Boots:
					GameState.IsBootsUsing = false;
					break;
				case PowerupType.Shield:
					GameState.IsShieldActive = false;
					break;
				case PowerupType.Scooter:
					if (GameState.ScooterOffPoints.Count > 0)
					{
						GameState.ScooterOffPoints.RemoveAt(0);
					}
					break;
			}

			if (toggleEffects)
			{
				EffectSet es = PowerUpsSettings.GetEffectSet(powerup);
				// The force is looked up again here. Multiplicative toggles such as ToggleMagnet
				// divide by it, so they restore the earlier multiplier only if the force is
				// unchanged since activation.
				ToggleEffects(es, false, ProgressManager.GetPowerupForce(powerup));
			}

			PowerupIsOverSignal.Dispatch(powerup);

			if (playSound)
			{
				RunnerSounds.EndBoost();
			}

			SetPowerupActive(powerup, false);
		}

		private bool IsPowerupActive(PowerupType pt)
		{
			return _activePowerups[(int)pt];
		}

		private void SetPowerupActive(PowerupType pt, bool active)
		{
			_activePowerups[(int)pt] = active;
		}

		/// <summary>
		/// Stores or resets one multiplier slot, then writes the combined result to
		/// GameState.ScoreMultiplier.
		/// </summary>
		private void ModifyScoreBoost(bool add, float param, ScoreMultiplierContainer.ModifierType modifierType)
		{
			if (add)
			{
				_scoreMultiplierContainer.Add(modifierType, (int)param);
			}
			else
			{
				_scoreMultiplierContainer.Remove(modifierType);
			}

			GameState.ScoreMultiplier = _scoreMultiplierContainer.Multiplier;
		}

		/// <summary>
		/// Handles only Activatable and HeadStart power-ups. Headstarts never get a timer. An
		/// Activatable with a positive duration gets a 0-to-duration timer and a picked-up signal.
		/// With duration 0 it stays active until something else deactivates it.
		/// </summary>
		private void OnActivatePowerup(PowerupType powerup)
		{
			PowerupLifeTime lifeTime = PowerUpsSettings.GetLifeTime(powerup);

			if (lifeTime != PowerupLifeTime.Activatable && lifeTime != PowerupLifeTime.HeadStart)
			{
				return;
			}

			float duration = ProgressManager.GetPowerupDuration(powerup);

			ActivatePowerup(powerup);

			if (lifeTime != PowerupLifeTime.HeadStart && duration > 0)
			{
				AddTimer(powerup, lifeTime, 0, duration);
				PowerupPickedUpSignal.Dispatch(powerup);
			}
		}

		/// <summary>
		/// Handles only Temporal and Instant power-ups. Unmapped pickup types resolve to None, and
		/// the lifetime configured for None decides whether anything happens.
		/// </summary>
		private void OnCollected(PlayerCollisionParams.PickupType pickup)
		{
			PowerupType powerup = ResolvePowerupByPickup(pickup);
			PowerupLifeTime lifeTime = PowerUpsSettings.GetLifeTime(powerup);

			if (lifeTime != PowerupLifeTime.Temporal && lifeTime != PowerupLifeTime.Instant)
			{
				return;
			}

			if (powerup == PowerupType.Scooter && !_activatingScooter)
			{
				_activatingScooter = true;
				RunnerContext.MonoInstance.StartCoroutine(ActivateScooter());
			}
			else
			{
				ActivateCollectedPowerup(powerup, lifeTime);
			}
		}

		/// <summary>
		/// Checks once per frame until the player is both grounded and running. It activates only
		/// if running is still allowed and the flag was not cleared meanwhile.
		/// </summary>
		private IEnumerator ActivateScooter()
		{
			while (!GameState.IsGrounded || !GameState.IsRunning)
			{
				yield return null;
			}

			if (GameState.CanRun && _activatingScooter)
			{
				ActivateCollectedPowerup(
					PowerupType.Scooter,
					PowerUpsSettings.GetLifeTime(PowerupType.Scooter)
				);
				_activatingScooter = false;
			}
		}

		/// <summary>
		/// Only Temporal power-ups get a timer. For the scooter, from is the current z and to is
		/// the distance to the first off point: at z 100 with an off point at 250, the values are
		/// 100 and 150. With no off points, to stays 0. Other power-ups count from 0 to their
		/// duration.
		/// </summary>
		private void ActivateCollectedPowerup(PowerupType powerup, PowerupLifeTime lifeTime)
		{
			ActivatePowerup(powerup);
			PowerupPickedUpSignal.Dispatch(powerup);

			if (lifeTime == PowerupLifeTime.Temporal)
			{
				float toValue = 0;

				if (powerup == PowerupType.Scooter)
				{
					if (GameState.ScooterOffPoints.Count > 0)
					{
						toValue = GameState.ScooterOffPoints[0] - GameState.PlayerPosition.z;
					}
				}
				else
				{
					toValue = ProgressManager.GetPowerupDuration(powerup);
				}

				float fromValue = powerup == PowerupType.Scooter ? GameState.PlayerPosition.z : 0;

				AddTimer(powerup, lifeTime, fromValue, toValue);
			}
		}

		private void OnContinue()
		{
			_isCrashed = false;
		}

		private void OnFixedUpdate(UpdatePlayerParams updateParams)
		{
			if (GameState.IsPaused || _isCrashed)
			{
				return;
			}

			for (int i = 0; i < _powerupTimers.Count; i++)
			{
				PowerupTimer timer = _powerupTimers[i];

				// The scooter timer is fed the player's z position each update, while the others
				// use elapsed frame time.
				bool powerupIsOver = timer.Type == PowerupType.Scooter
					? timer.DecreaseByVal(GameState.PlayerPosition.z)
					: timer.DecreaseByDelta(updateParams.DeltaTime);

				if (!powerupIsOver)
				{
					continue;
				}

				DeactivatePowerup(timer.Type, true, true);
				// DeactivatePowerup removes this timer from the list, so the index steps back to
				// visit the element that shifted into its slot. With timers [A, B], A finishing at
				// i = 0 leaves [B], and i returns to 0.
				i--;
			}
		}

		/// <summary>
		/// Walks every PowerupType index without sound; inactive types return immediately.
		/// </summary>
		public void DeactivateAll()
		{
			_activatingScooter = false;

			for (int i = 0; i < _activePowerups.Length; i++)
			{
				DeactivatePowerup((PowerupType)i, false, true);
			}
		}

		/// <summary>
		/// Each protected crash uses up one allowed crash. With 2 allowed, the second crash reaches
		/// 0, dispatches CrashShieldSignal and ends the shield without toggling its effects.
		/// </summary>
		private void OnProtectedCrash()
		{
			if (--GameState.AllowedCrashes <= 0)
			{
				CrashShieldSignal.Dispatch();

				DeactivatePowerup(PowerupType.Shield, true, false);
			}
		}

		/// <summary>
		/// Multipliers reset to 1 before DuringRun power-ups activate, so their effects start from
		/// the base values. Flags and timers are cleared without reversing effects, and each index
		/// from 0 to the value count minus one is cast to PowerupType.
		/// </summary>
		private void OnStartRun()
		{
			GameState.CoinsMultiplier = 1;
			GameState.ScoreMultiplier = 1;

			Array.Clear(_activePowerups, 0, _activePowerups.Length);
			_powerupTimers.Clear();
			_isCrashed = false;
			_activatingScooter = false;

			for (int i = 0, n = EnumUtils.GetValuesCount<PowerupType>(); i < n; i++)
			{
				var powerup = (PowerupType)i;
				PowerupLifeTime lifeTim = PowerUpsSettings.GetLifeTime(powerup);

				if (lifeTim == PowerupLifeTime.DuringRun)
				{
					ActivatePowerup(powerup);
				}
			}
		}

		private void OnStopRun()
		{
			_isCrashed = true;
		}

		/// <summary>
		/// DeactivateAll drops at most the first scooter off point, so the rest are cleared here.
		/// </summary>
		private void OnEndRun()
		{
			DeactivateAll();
			GameState.ScooterOffPoints.Clear();
		}

		private void RemoveAllTimers(PowerupType powerup)
		{
			_powerupTimers.RemoveAll(r => r.Type == powerup);
		}

		private static PowerupType ResolvePowerupByPickup(PlayerCollisionParams.PickupType pickupType)
		{
			switch (pickupType)
			{
				case PlayerCollisionParams.PickupType.Boots:
					return PowerupType.Boots;

				case PlayerCollisionParams.PickupType.Gloves:
					return PowerupType.Gloves;

				case PlayerCollisionParams.PickupType.Cup:
					return PowerupType.Cup;

				case PlayerCollisionParams.PickupType.Scooter:
					return PowerupType.Scooter;

				default:
					return PowerupType.None;
			}
		}

		#endregion

		#region Modifiers

		/// <summary>
		/// Uses the force as the modifier while enabled and falls back to 1 when disabled.
		/// </summary>
		private void SetNothingChanceModifier(bool enable, float param)
		{
			GameState.NothingChanceModifier = enable ? param : 1f;
		}

		/// <summary>
		/// Adds the truncated force once on enable; disabling does not take the added score back.
		/// </summary>
		private void ScoreAdd(bool enable, float param)
		{
			if (enable)
			{
				GameState.RunScore += (int)param;
			}
		}

		private void ToggleBoots(bool enable, float param)
		{
			SwitchBoots.Dispatch(enable, (int)param);
		}

		/// <summary>
		/// Multiplies or divides by the truncated force: with a multiplier of 1 and force 3,
		/// enabling gives 3 and disabling gives 1 again.
		/// </summary>
		private void ToggleCoinsBoost(bool enable, float param)
		{
			if (enable)
			{
				GameState.CoinsMultiplier *= (int)param;
			}
			else
			{
				GameState.CoinsMultiplier /= (int)param;
			}
		}

		private void ToggleMagnet(bool enable, float param)
		{
			if (enable)
			{
				GameState.CoinsMultiplier *= (int)param;
			}
			else
			{
				GameState.CoinsMultiplier /= (int)param;
			}

			SwitchGlovesSignal.Dispatch(enable);
		}

		private void ToggleShield(bool enable, float param)
		{
			SwithShieldSignal.Dispatch(enable);
		}

		/// <summary>
		/// On enable it ends every Temporal power-up and the shield, without sound and with their
		/// effects reversed.
		/// </summary>
		private void ToggleSuperman(bool enable, float param)
		{
			SwitchToFlying.Dispatch(enable);

			if (!enable)
			{
				return;
			}

			for (int i = 0; i < _activePowerups.Length; i++)
			{
				PowerupType pwr = (PowerupType)i;

				if (PowerUpsSettings.GetLifeTime(pwr) == PowerupLifeTime.Temporal)
				{
					DeactivatePowerup(pwr, false, true);
				}
			}

			DeactivatePowerup(PowerupType.Shield, false, true);
		}

		/// <summary>
		/// A shield is activated only while running, with at least one in inventory and no
		/// Superball active.
		/// </summary>
		private void TryActivateShield()
		{
			if (GameState.IsRunning && Inventory.Shields > 0 && !GameState.IsSuperballUsing)
			{
				OnActivatePowerup(PowerupType.Shield);
			}
		}

		private void ToggleScooter(bool enable, float param)
		{
			GameState.IsOnScooter = enable;
			SwitchScooterSignal.Dispatch(enable);
		}

		#endregion

		#region Timer

		/// <summary>
		/// Keeps at most one timer per power-up by replacing any existing timer.
		/// </summary>
		private void AddTimer(PowerupType powerup, PowerupLifeTime lifeTime, float from, float to)
		{
			_powerupTimers.RemoveAll(r => r.Type == powerup);
			_powerupTimers.Add(new PowerupTimer(powerup, lifeTime, from, to));
		}

		#endregion

		#region Other Classes

		/// <summary>
		/// Class to collect multiplier modifiers and resolve the resulting score multiplier
		/// </summary>
		private class ScoreMultiplierContainer
		{
			/// <summary>
			/// Mission and headstart values add together and the pickup value multiplies their sum.
			/// Defaults are 0, 0 and 1, and Multiplier reads 0 until the first Add or Remove.
			/// </summary>
			private int _mission;
			private int _headstart;
			private int _pickup = 1;

			public int Multiplier { get; private set; }

			public void Add(ModifierType type, int value)
			{
				switch (type)
				{
					case ModifierType.MissionMultiplier:
						_mission = value;
						break;

					case ModifierType.Headstart:
						_headstart = value;
						break;

					case ModifierType.PickupMultiplier:
						_pickup = value;
						break;
				}

				ReevaluateModifiers();
			}

			public void Remove(ModifierType type)
			{
				switch (type)
				{
					case ModifierType.MissionMultiplier:
						_mission = 0;
						break;

					case ModifierType.Headstart:
						_headstart = 0;
						break;

					case ModifierType.PickupMultiplier:
						_pickup = 1;
						break;
				}

				ReevaluateModifiers();
			}

			private void ReevaluateModifiers()
			{
				// Mission 2 and headstart 5 with pickup 2 give (2 + 5) × 2 = 14. With everything
				// removed, (0 + 0) × 1 is clamped up to 1.
				Multiplier = Mathf.Max((_mission + _headstart) * _pickup, 1);
			}

			public enum ModifierType
			{
				Headstart,
				MissionMultiplier,
				PickupMultiplier
			}
		}

		#endregion
	}
}
