/*
 * Prepares a new run. It unpauses and enables running, clears the contest flag, lets daily
 * challenges rotate and resets gameplay. If no player is spawned yet, it creates the character and
 * scooter, then dispatches player, camera and level initialization. Per-run statistics are cleared
 * afterwards and the base melody starts.
 */
using WELDAZO.Runner.Controllers.DailyChallenge;
using UnityEngine;
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Sound;
using WELDAZO.Runner.Signals;

namespace WELDAZO.Runner.Commands
{
	internal class InitRunCommand : Command
	{
		[Inject]
		public IGameState GameState {get;set;}

        [Inject]
        public IGameplayController GameplayController {get;set;}

		[Inject]
		public IRunnerSounds RunnerSounds {get;set;}
        
        [Inject]
        public IDailyChallengeController DailyChallengeController {get;set;}

		[Inject]
		public CreateCharacterSignal CreateCharacterSignal { get; set;}
        
        [Inject]
        public CreateScooterSignal CreateScooter { get; set;}
        
		[Inject]
		public InitializeCameraSignal InitCameraSignal { get; set;}

		[Inject]
		public InitializePlayerSignal InitPlayerSignal { get; set;}

        [Inject]
		public InitializeLevelSignal InitLevelSignal { get; set;}

		public override void Execute ()
		{
		    GameState.IsPaused = false;
		    GameState.CanRun = true;
            GameState.IsRunContestActive = false;
            DailyChallengeController.TryToRotateDailies();
			
            GameplayController.Reset();
		    
            if (!GameState.PlayerIsSpawned)
			{
				CreateCharacterSignal.Dispatch();
			    CreateScooter.Dispatch();
			}
		     
			InitPlayerSignal.Dispatch();
			InitCameraSignal.Dispatch();
			InitLevelSignal.Dispatch();

			CleanStatistics();
			
			RunnerSounds.BaseMelody();
		}

		private void CleanStatistics() 
		{
			GameState.RunScore = 0;
			GameState.RunTime = 0;
			// Meters are seeded from the player's current z position times 0.3, so a player at z =
			// 100 starts the run with 30 meters rather than zero.
			GameState.RunMeters = GameState.PlayerPosition.z * 0.3f;
		    GameState.ClearBagGifts();
			GameState.Retries = 0;
		}
	}
    
    
}
