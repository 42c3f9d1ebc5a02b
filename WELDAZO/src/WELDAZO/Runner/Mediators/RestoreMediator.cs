/*
 * Shows a snapshot of the player's progress in the restore view: score, multiplier, coins and
 * consumables, powerup grades, character progress and the cloud save time. OnRegister builds a
 * RestoreDTO from inventory, progress, characters, collections and the save controller. That
 * snapshot goes to the view once. Other popups stay disabled from registration until the view
 * hides. Showing it clears GameState.ProgressRestored, and cancelling hides it as a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Mediators {
    public class RestoreMediator : FocusableUiViewMediator<RestoreView> {
        /// <summary>
        /// Plain data handed to RestoreView.Fill; the view's layout depends on the values, not on
        /// this mediator.
        /// </summary>
        public class RestoreDTO {
            /// <summary>
            /// A character's row: either owned, or locked with item counts toward unlocking.
            /// </summary>
            public class Character {
                public string Avatar;
                public bool Owned;
                public int CollectedItems;
                public int NeededItems;
            }

            public int Score;
            public float Multiplier;
            public int Coins;
            public int Toots;
            public int Shields;
            public int ScoreBoosts;
            public int Superballs;
            public int ShieldTime;
            public int BootsTime;
            public int ScoreTime;
            public int GlovesForce;
            public int GlovesTime;
            public int SuperballTime;
            public List<Character> CharData;
            public DateTime SaveUpdateTime;
        }

        [Inject]
        public IInventory Inventory { private get; set; }
        [Inject]
        public IProgressManager Progress { private get; set; }
        [Inject]
        public ICharacters Characters { private get; set; }
        [Inject]
        public Collections Collections { private get; set; }
        [Inject]
        public CloudSaveController SaveController { private get; set; }
        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }
        [Inject]
        public DisablePopupsSignal DisablePopups { private get; set; }
        [Inject]
        public IGameState GameState { private get; set; }

        public override void OnRegister() {
            base.OnRegister();
            FillView(View);
            // Popups stay disabled until OnHidden dispatches false.
            DisablePopups.Dispatch(true);

            View.UIHidden += OnHidden;
            View.UIShown += OnShown;
        }

        public override void OnRemove() {
            // Only the view events are detached here; DisablePopups is reset through OnHidden.
            View.UIHidden -= OnHidden;
            View.UIShown -= OnShown;
        }

        private void FillView(RestoreView view) {
            var dto = new RestoreDTO();

            dto.Score = Inventory.Score;
            // The multiplier is the score-boost force grade plus one, so grade 2 gives 3.
            dto.Multiplier = Progress.GetPowerupGrade(PowerupType.StaticScoreBoost, ImprovementTarget.Force) + 1;
            dto.Coins = Inventory.Coins;
            dto.Toots = Inventory.Whistles;
            dto.Shields = Inventory.Shields;
            dto.ScoreBoosts = Inventory.ScoreBoosts;
            dto.Superballs = Inventory.Superballs;
            dto.ShieldTime = Progress.GetPowerupGrade(PowerupType.Shield, ImprovementTarget.Duration);
            dto.BootsTime = Progress.GetPowerupGrade(PowerupType.Boots, ImprovementTarget.Duration);
            dto.ScoreTime = Progress.GetPowerupGrade(PowerupType.Cup, ImprovementTarget.Duration);
            dto.GlovesTime = Progress.GetPowerupGrade(PowerupType.Gloves, ImprovementTarget.Duration);
            dto.SuperballTime = Progress.GetPowerupGrade(PowerupType.ElletraLogo, ImprovementTarget.Duration);
            dto.GlovesForce = Progress.GetPowerupGrade(PowerupType.Gloves, ImprovementTarget.Force);

            var characters = Characters.AvailableCharacters.ToList();
            dto.CharData = new List<RestoreDTO.Character>();
            foreach (var character in characters) {
                // Unlocked characters are listed as owned without item counts.
                if (Inventory.IsCharacterUnlocked(character.Name)) {
                    dto.CharData.Add(new RestoreDTO.Character { Avatar = character.Avatar, Owned = true });
                } else {
                    var collectionId = Characters.GetUnlockCollectionId(character.Name);
                    // A locked character with no unlock collection is left out.
                    if (string.IsNullOrEmpty(collectionId)) {
                        continue;
                    }
                    var collection = Collections.GetCollection(collectionId);
                    // Progress is read from the collection's first item only, with its needed
                    // count as the target.
                    var item = collection.GetItemsInfo().First();
                    var charItemsCount = Inventory.GetCollectionItemsCount(item.Id);
                    // A locked character appears only after at least one of its items has been
                    // collected.
                    if (charItemsCount > 0)
                        dto.CharData.Add(new RestoreDTO.Character { Avatar = character.Avatar, Owned = false, CollectedItems = charItemsCount, NeededItems = item.NeededCount });
                }
            }
            // Locked characters sort before owned ones, and locked ones go in ascending collected
            // count. Locked with 3 and 5 items plus one owned give 3, 5, owned. Owned entries
            // compare equal, and List.Sort is not stable, so their order is not kept.
            dto.CharData.Sort((x, y) => {
                if (x.Owned && !y.Owned)
                    return 1;
                if (!x.Owned && y.Owned)
                    return -1;
                if (x.Owned && y.Owned)
                    return 0;
                if (x.CollectedItems > y.CollectedItems)
                    return 1;
                if (x.CollectedItems < y.CollectedItems)
                    return -1;
                return 0;
            });

            dto.SaveUpdateTime = SaveController.SaveUpdateTime;

            view.Fill(dto);
        }

        protected override void OnViewCanceled() {
            ViewManager.HidePopup(View);
        }

        void OnShown(BaseUIView obj) {
            // Showing the restore view resets the restored-progress flag to false.
            GameState.ProgressRestored = false;
        }

        void OnHidden(BaseUIView view) {
            // Re-enables popups when the view hides, matching the dispatch in OnRegister.
            DisablePopups.Dispatch(false);
        }
    }
}
