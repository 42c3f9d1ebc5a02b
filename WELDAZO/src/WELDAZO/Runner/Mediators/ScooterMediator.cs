/*
 * Forwards scooter signals to the scooter view: a spawn hands the created object to the view,
 * switching on makes the rider get on, and starting a new run hides the scooter. Listeners are
 * added on registration and removed on removal so signals stop reaching a removed view.
 */
using strange.extensions.mediation.impl;

using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Signals;

using UnityEngine;

namespace WELDAZO.Runner.Mediators {
    public class ScooterMediator : Mediator {
        [Inject]
        public SpawnScooterSignal SpawnScooter { private get; set; }

        [Inject]
        public SwitchScooterSignal SwitchScooter { private get; set; }

        [Inject]
        public InitRunSignal InitRunSignal { private get; set; }

        [Inject]
        public ScooterView View { private get; set; }

        public override void OnRegister() {
            SpawnScooter.AddListener(OnSpawn);
            SwitchScooter.AddListener(OnSwitch);
            InitRunSignal.AddListener(OnInitRun);
        }

        private void OnInitRun() {
            View.SetVisible(false);
        }

        /// <summary>
        /// Only a true value acts; switching off does nothing here.
        /// </summary>
        private void OnSwitch(bool enable) {
            if(enable) {
                View.GetOn();
            }
        }

        public override void OnRemove() {
            SpawnScooter.RemoveListener(OnSpawn);
            SwitchScooter.RemoveListener(OnSwitch);
            InitRunSignal.RemoveListener(OnInitRun);
        }

        private void OnSpawn(GameObject scooter) {
            View.SpawnScooter(scooter);
        }
    }
}
