/*
 * Instantiates a contest rewards poster from a resource path and installs it in the container
 * view, hiding the container instead when no poster can be made. The early return keeps a second
 * registration from creating another poster, and the poster's own close event and the view's
 * cancel both end in hiding the container.
 */
using UnityEngine;

using strange.extensions.mediation.impl;

using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Mediators {
    public class RulesAndPrizesMediator : FocusableUiViewMediator<RulesAndPrizesContainerView> {
        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject("Shop")]
        public IShopController Shop { private get; set; }
        
        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        private RulesAndPrizesView _poster;
        
        protected override void OnViewCanceled() {
            OnClose();
        }

        public override void OnRegister() {
			if(_poster != null) {
				return;
			}

            // The path comes from the nearest contest; a missing resource leaves posterGo null
            // rather than throwing.
            Object rewardsPrefab = Resources.Load(ContestController.NearestContest.RewardsPrefab);
            GameObject posterGo = rewardsPrefab != null ? Instantiate(rewardsPrefab) as GameObject : null;

            if(posterGo) {
                _poster = posterGo.GetComponent<RulesAndPrizesView>();
            }
            
            // Reached with null also when the prefab exists but has no RulesAndPrizesView
            // component, so a poster without one is treated like a missing one.
            if(_poster == null) {
                View.Hide();
            }
            else {
                // The poster must be initialised with league and prize data before it is handed to
                // the container.
                _poster.Init(ContestController.LeaguesInfo, ContestController.GetPremierLeaguePrizesInfo(), Shop);
                _poster.Close += OnClose;
				View.Init(_poster);
				
				View.ViewCancelled += OnClose;
            }
        }

        private void OnClose() {
            View.Hide();
        }
    }
}
