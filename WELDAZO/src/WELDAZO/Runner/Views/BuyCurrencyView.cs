/*
 * Shows the prompt offered when the player lacks coins or toots. ChangePlayerItems sets the icon,
 * the title and the texts from a ShopLot and the missing amount. Show rewinds the show tweens, and
 * OnShowFinished moves the view to the topmost GUI layer.
 */
using System.Collections.Generic;
using WELDAZO.Unity;
using UnityEngine;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;

namespace WELDAZO.Runner.Views {
    public class BuyCurrencyView : FocusableUiView {
        [SerializeField] private GameObject _moneyPanelPrefab;
        [SerializeField] private Transform _moneyPanelMountpoint;
        [SerializeField] private UISprite _icon;
        [SerializeField] private UIButton[] _buttons;
        [SerializeField] private UILocalize _youNeedLocalize;
        [SerializeField] private UILocalize _buyForLocalize;
        [SerializeField] private GameObject _titleCoins;
        [SerializeField] private GameObject _titleToots;

        public ShopLot LotToBuy { get; private set; }

        protected override IEnumerable<UIWidgetContainer> Buttons {
            get { return this._buttons; }
        }

        public override void Show() {
            foreach (var tweener in this.TweenersOnShow) {
                // Rewinding first makes every opening replay the show tweens from their start.
                tweener.Tweener.ResetToBeginning();
            }
            base.Show();
        }

        protected override void EnableButtonsActions(bool enable) {
        }

        public void ChangePlayerItems(ShopLot lotToBuy, int needMore) {
            LotToBuy = lotToBuy;

            _icon.SetSprite(lotToBuy.IconName);
            // Only the lot id Toot selects the toots wording and title; any other id uses the
            // coins ones.
            if (lotToBuy.ObjId == "Toot") {
                _youNeedLocalize.key = "YOU_NEED_MORE_TOOTS";
                _titleCoins.SetActive(false);
                _titleToots.SetActive(true);
            } else {
                _youNeedLocalize.key = "YOU_NEED_MORE_COINS";
                _titleCoins.SetActive(true);
                _titleToots.SetActive(false);
            }
            _youNeedLocalize.OnLocalize();
            // The text is localized first and then formatted: with needMore = 150, the {0} slot of
            // the localized text becomes 150. Disabling the component keeps NGUI from localizing
            // again over the formatted text.
            _youNeedLocalize.value = string.Format(_youNeedLocalize.value, needMore);
            _youNeedLocalize.enabled = false;

            _buyForLocalize.OnLocalize();
            // {0} receives the lot amount and {1} its localized price.
            _buyForLocalize.value = string.Format(_buyForLocalize.value, lotToBuy.Amount, lotToBuy.LocalizedPrice);
            _buyForLocalize.enabled = false;
        }

        public void SetVisible(bool visible) {
            // Needs a UIPanel on this same object.
            this.gameObject.GetComponent<UIPanel>().enabled = visible;
        }

        protected override void OnShowFinished() {
            NGUITools.SetLayer(this.gameObject, LayerMask.NameToLayer("GUI_Topmost"));
            base.OnShowFinished();
        }

        protected override void Awake() {
            // The money panel is instantiated under its mount point before the base Awake runs.
            _moneyPanelPrefab.InstantiatePrefab(_moneyPanelMountpoint);
            base.Awake();
        }
    }
}
