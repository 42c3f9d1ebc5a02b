/*
 * Fills one row of a clover-reward list: the clover threshold is always shown, then either a
 * completed marker or the lot's amount and icon.
 */
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class ContestCloverRewardListItem : MonoBehaviour
    {
        [SerializeField] private UILabel _cloverCount;
        [SerializeField] private UISprite _prizeIcon;
        [SerializeField] private UILabel _prizeCount;
        [SerializeField] private GameObject _completed;

        public void Initialize(int cloverCount, ShopLot lot, bool received)
        {
            _cloverCount.SetText(cloverCount);

            if (received)
            {
                _prizeCount.gameObject.SetActive(false);
                _completed.SetActive(true);
            }
            else
            {
                _prizeCount.gameObject.SetActive(true);
                _completed.SetActive(false);
                // Received rows skip these assignments, so the prize icon keeps whatever sprite it
                // last had.
                _prizeCount.SetText(lot.Amount);
                _prizeIcon.spriteName = lot.IconName;
            }
        }
    }
}
