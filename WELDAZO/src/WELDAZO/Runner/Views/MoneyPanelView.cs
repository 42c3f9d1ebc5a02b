/*
 * Shows the coin and toots balances and a plus button. Init and UpdateMoneyPanel pass through to
 * SetValues only while AutoUpdateValues is on, and Awake turns it on. SetValues always writes the
 * labels and the cached values. A click turns off the plus button's collider; it is turned back on
 * when the owner raises UIShown, or through HidePlus or SetTouchable.
 */
using System;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MoneyPanelView : strange.extensions.mediation.impl.View
    {
        [SerializeField]
        private UILabel TootsCount;

        [SerializeField]
        private UILabel CoinsCount;

        [SerializeField]
        private GameObject _plus;

        public event Action PlusButtonClick;


        /// <summary>
        /// Inspector override for the value Init receives; -1 and below mean no override.
        /// </summary>
        [SerializeField]
        private int InitTootsValue = -1;

        [SerializeField]
        private int InitCoinsValue = -1;

        private BaseUIView _owner;

        private bool _hidePlus;

        public int CachedWhistles
        {
            get; private set;
        }

        public int CachedCoins
        {
            get; private set;
        }

        /// <summary>
        /// Moves the UIShown subscription from the old owner to the new one, so only the current
        /// owner restores the plus button.
        /// </summary>
        public BaseUIView Owner
        {
            get
            {
                return this._owner;
            }

            set
            {
                if(this._owner != null)
                {
                    this._owner.UIShown -= this.OwnerShowFinished;
                }

                this._owner = value;

                if(this._owner != null)
                {
                    this._owner.UIShown += this.OwnerShowFinished;
                }
            }
        }

        public bool HidePlus
        {
            get
            {
                return this._hidePlus;
            }

            set
            {
                this._hidePlus = value;
                this.SetActivePlus(!this._hidePlus);
            }
        }

        public void SetTouchable(bool canClick)
        {

            this._plus.GetComponent<Collider2D>().enabled = canClick;

        }

        public bool AutoUpdateValues
        {
            get;
            set;
        }

        /// <summary>
        /// Applies the inspector overrides: with InitCoinsValue 0, the panel shows 0 coins whatever
        /// is passed, while -1 keeps the passed amount.
        /// </summary>
        public void Init(int toots, int coins)
        {
            if(!this.AutoUpdateValues)
            {
                return;
            }

            if(this.InitTootsValue > -1)
            {
                toots = this.InitTootsValue;
            }

            if(this.InitCoinsValue > -1)
            {
                coins = this.InitCoinsValue;
            }

            this.SetValues(toots, coins);
        }

        public void UpdateMoneyPanel(int toots, int coins)
        {
            if(this.AutoUpdateValues)
            {
                this.SetValues(toots, coins);
            }
        }


        public void SetValues(int toots, int coins)
        {
            this.CachedWhistles = toots;
            this.CachedCoins = coins;

            this.CoinsCount.SetText(StringDisplay.GetStringWithSeparator(coins, " "));
            this.TootsCount.SetText(StringDisplay.GetStringWithSeparator(toots, " "));
        }

        public void OnPlusButtonClick()
        {
            // The collider is turned off before the event fires, so further taps are ignored until
            // the plus is made touchable again.
            this._plus.GetComponent<Collider2D>().enabled = false;

            this.PlusButtonClick.Dispatch();
        }

        protected override void Awake()
        {
            this.AutoUpdateValues = true;
            base.Awake();
        }

        private void OwnerShowFinished(BaseUIView view)
        {
            // Reapplies the HidePlus choice each time the owner finishes showing, which also
            // re-enables the collider a click turned off.
            this.SetActivePlus(!this._hidePlus);
        }

        private void SetActivePlus(bool value)
        {
            this.SetTouchable(value);
            this._plus.SetActive(value);
        }
    }
}
