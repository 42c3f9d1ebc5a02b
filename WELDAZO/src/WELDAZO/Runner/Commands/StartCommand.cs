/*
 * Prepares game state at startup. Saved daily-challenge, inventory and progress data load first,
 * then the controllers are initialised in a fixed order and level distortion is switched on. Next,
 * the inventory's selected uniform, character and scooter are checked and replaced with defaults
 * where they are empty or invalid. Last, awards are set up, completed achievements are unlocked,
 * and the stored score is copied into the game state's high score.
 */
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Controllers.DailyChallenge;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Controllers.Social;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.DailyChallenge;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using DateTime = System;

namespace WELDAZO.Runner.Commands
{
    internal class StartCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ICharacters Characters { private get; set; }

        [Inject]
        public IDailyChallengeController DailyChallengeController { private get; set; }

        [Inject]
        public IAPController IAPController { private get; set; }

        [Inject]
        public ILeaderboardController LeaderboardController { private get; set; }

        [Inject]
        public ILevelController LevelController { private get; set; }

        [Inject]
        public IPowerUpsManager PowerUpsManager { private get; set; }

        [Inject]
        public IProgressManager ProgressManager { private get; set; }

        [Inject]
        public IScooters Scooters { private get; set; }

        [Inject]
        public IBeatingRecordController BeatingRecordController { private get; set; }

        [Inject]
        public IGameOverController GameOverController { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public PlayerCollisionController CollisionController { private get; set; }

        [Inject]
        public PlayerPositionChangedController PositionController { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public IInventory Inventory { get; set; }

        [Inject]
        public IGameState GameState { get; set; }

        [Inject]
        public IDailyChallengeModel DailyModel { private get; set; }

        [Inject]
        public AwardsController AwardsController { private get; set; }

        [Inject]
        public GameServicesController GameServicesController { private get; set; }
        
        [Inject]
        public FacebookLinkedToBratetorSignal FacebookLinkedToBratetorSignal { private get; set; }

        [Inject]
        public ConsumePurchaseController ConsumePurchaseController { private get; set; }

        public override void Execute()
        {            
            DailyModel.LoadData();
            Inventory.LoadData();
            // The default character and uniform are unlocked before the selection checks below, so
            // any fallback to them points at an unlocked item.
            Inventory.UnlockCharacter(Characters.DefaultCharacterName);
            Inventory.UnlockUniform(Characters.DefaultUniformName);
            ProgressManager.LoadData();
            PowerUpsManager.Init();
            LevelController.Init();
            ConsumePurchaseController.Init();
            IAPController.Init();
            ContestController.Init();
            LeaderboardController.Init();
            // A delegate is passed instead of a fixed time, so the controller reads the current
            // local time on each call rather than the start-up time.
            DailyChallengeController.Init(() => DateTime.DateTime.Now);
            ProgressManager.Init();
            BeatingRecordController.Init();
            GameOverController.Init();
            CollisionController.Init();
            PositionController.Init();

            LevelView.EnabledDistortion(true);

            StatsSender.Init();

            if (string.IsNullOrEmpty(Inventory.SelectedUniform) || !Inventory.IsUniformUnlocked(Inventory.SelectedUniform))
            {
                Inventory.SelectedUniform = Characters.DefaultUniformName;
            }

            if (string.IsNullOrEmpty(Inventory.SelectedCharacter))
            {
                Inventory.SelectedCharacter = Characters.DefaultCharacterName;
            }

            // The default scooter is added only when nothing is owned, and an existing list is
            // left unchanged.
            if (!Inventory.ScootersOwned.Any())
            {
                Inventory.ScootersOwned.Add(Scooters.DefaultScooterName);
            }

            if (string.IsNullOrEmpty(Inventory.SelectedScooter))
            {
                Inventory.SelectedScooter = Scooters.DefaultScooterName;
            }

            // If either the character or the uniform is missing from the available lists, both are
            // reset together so the pair stays consistent.
            if (Characters.AvailableCharacters.All(character => character.Name != (StringID)Inventory.SelectedCharacter) ||
                Characters.AvailableUniforms.All(uniform => uniform.Id != (StringID)Inventory.SelectedUniform))
            {
                Inventory.SelectedCharacter = Characters.DefaultCharacterName;
                Inventory.SelectedUniform = Characters.DefaultUniformName;
            }

            // After the reset above, the selected character is one from the available list or the
            // default.
            var selectedCharacter = Characters.AvailableCharacters.Find(character => character.Name == (StringID)Inventory.SelectedCharacter);
            // This covers a uniform that exists but belongs to another character; First requires
            // the character to list at least one uniform.
            if (selectedCharacter.Uniforms.All(id => id != (StringID)Inventory.SelectedUniform))
            {
                Inventory.SelectedUniform = (string)selectedCharacter.Uniforms.First();
            }

            // Awards must be initialised before the next line passes the controller in to unlock
            // the matching achievements.
            AwardsController.Init();
            GameServicesController.UnlockCompletedAchievements(AwardsController, Inventory);
            // This runs after Inventory.LoadData, so the high score reflects the saved score.
            GameState.HighScore = Inventory.Score;
        }
    }
}
