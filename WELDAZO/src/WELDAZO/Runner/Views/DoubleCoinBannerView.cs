using System;
using System.Collections.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// Modal banner offering the bundle that doubles the coins of every run. Buying goes through
    /// the store; closing hides the banner and tells whoever opened it.
    /// </summary>
    internal class DoubleCoinBannerView : FocusableUiView
    {
        private const string DoubleCoinsLotName = "DoubleCoins";

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject("Shop")]
        public IShopController Shop { private get; set; }

        [Inject]
        public IAPController IAPController { private get; set; }

        public event Action<BaseUIView> Closed;

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            get { return GetComponentsInChildren<UIButton>(true); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }

        public void OnBuy()
        {
            IAPController.TryBuyLot(Shop.GetLotByName(DoubleCoinsLotName), "GameOver");
        }

        public void OnClose()
        {
            ViewManager.HideModal<DoubleCoinBannerView>();
            Closed.Dispatch(this);
        }

        public override void OnCancel()
        {
            base.OnCancel();
            OnClose();
        }
    }
}
