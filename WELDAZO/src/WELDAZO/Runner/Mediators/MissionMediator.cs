/*
 * Drives a MissionView: on register it hooks the close button and fills the view with the current
 * rank, the next mission multiplier, the current quests and their matching shop lots. It then
 * shows the view. Refresh runs again whenever the component is re-enabled after injection.
 * Closing, by button or by cancel, dispatches ShowMainMenuSignal with false.
 */
using System;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using System.Linq;
using WELDAZO.Generic.Monads;


namespace WELDAZO.Runner.Mediators
{
    public class MissionMediator: FocusableUiViewMediator<MissionView>
    {
        #region Injections

        [Inject]
        public IProgressManager ProgressManager
        {
            get;
            set;
        }
        [Inject("Shop")]
        public IShopController Shop
        {
            get;
            set;
        }
        [Inject]
        public IRootUIViewManager ViewManager
        {
            get;
            set;
        }

        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal
        {
            private get;
            set;
        }
        #endregion

        #region Override

        public override void OnRegister()
        {
            View.CloseClicked += this.OnCloseClicked;
            base.OnRegister();
            Refresh();
            View.Show();
        }

        protected override void OnViewCanceled()
        {
            this.OnCloseClicked();
        }

        void OnEnable()
        {
            // ProgressManager stays null until injection; the check skips Refresh until then, and
            // OnRegister does the first fill.
            if (ProgressManager != null)
                Refresh();
        }

        void Refresh()
        {
            var questLits = ProgressManager.CurrentQuests;
            var allLots = Shop.GetLots(LotType.Mission, string.Empty);
            // Keeps only Mission lots whose ObjId equals a current quest ID as text, e.g. quest 12
            // keeps the lot with ObjId "12".
            var lotList = allLots.Where(l => questLits.Any(q => string.Equals(q.ID.ToString(), l.ObjId))).ToArray();
            // Convert.ToUInt16 and Convert.ToUInt32 throw OverflowException if the rank or
            // multiplier falls outside the unsigned range.
            View.SetValues(Convert.ToUInt16(ProgressManager.CurrentRank), Convert.ToUInt32(ProgressManager.NextMissionMultiplier), lotList, questLits);
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.CloseClicked -= OnCloseClicked;
        }
        #endregion

        #region Event handlers
        private void OnCloseClicked()
        {
            ShowMainMenuSignal.Dispatch(false);
        }
        #endregion
    }
}
