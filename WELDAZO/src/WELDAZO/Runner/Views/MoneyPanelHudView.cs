/*
 * Shows the HUD coin count and coin multiplier; the multiplier label is visible only when the
 * multiplier exceeds 1.
 */
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Utility;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class MoneyPanelHudView : View
    {
        [SerializeField]
        private UILabel _coinsCount;

        [SerializeField]
        private UILabel _coinsMultiplier;

        public void ProcessHud(int coinsMultiplier, int coinsCount)
        {
            this._coinsMultiplier.SetText(coinsMultiplier);
            this._coinsCount.SetText(coinsCount);

            this._coinsMultiplier.gameObject.SetActive(coinsMultiplier > 1);
        }
    }
}
