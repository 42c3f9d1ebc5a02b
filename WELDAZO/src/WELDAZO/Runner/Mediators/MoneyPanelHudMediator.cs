/*
 * Forwards each HudChangeSignal to MoneyPanelHudView, passing the coins multiplier and coin count
 * from the HudUpdateParams.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Params;

namespace WELDAZO.Runner.Mediators
{
    public class MoneyPanelHudMediator : Mediator
    {
        #region Injections

        [Inject]
        public MoneyPanelHudView View
        {
            private get; set;
        }

        [Inject]
        public HudChangeSignal HudChangeSignal
        {
            get; set;
        }
        #endregion

        #region Overrides

        public override void OnRegister()
        {
            // This listener is removed in OnRemove.
            HudChangeSignal.AddListener(OnHudChanged);
        }

        public override void OnRemove()
        {
            HudChangeSignal.RemoveListener(OnHudChanged);
        }
        #endregion

        private void OnHudChanged(HudUpdateParams hudUpdateParrams)
        {
            // Only the multiplier and coin fields of the update params are used here.
            View.ProcessHud(hudUpdateParrams.CoinsMultiplier, hudUpdateParrams.Coins);
        }
    }
}
