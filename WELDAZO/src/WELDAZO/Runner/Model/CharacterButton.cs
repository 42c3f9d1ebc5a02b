/*
 * Switches a character card's child objects between display states: selectable, buyable for coins
 * or whistles, Facebook unlock, selected, or locked behind whistles or a collection. Each public
 * method toggles the relevant GameObjects and fills labels. The two locked states share
 * SetCommonLockData, which shows the info panel and picks which lock display is visible. Cost and
 * count labels are UILabel components found on the referenced objects.
 */
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Common;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class CharacterButton : MonoBehaviour
    {
        /// <summary>
        /// Localization key whose text is a format string, filled with the condition name as {0}.
        /// </summary>
        private const string ConditionKey = "ME_STATUS_UNLOCK";
        [SerializeField] private GameObject _alreadySelected;
        [SerializeField] private UILabel _collectionAmount;
        [SerializeField] private UILabel _collectionIconNumber;
        [SerializeField] private UILabel _condition;
        [SerializeField] private GameObject _costCoins;

        [SerializeField] private GameObject _costWhistles;

        [SerializeField] private GameObject _infoPanel;
        [SerializeField] private GameObject _fbUnlock;
        [SerializeField] private GameObject _lockedCollection;

        [SerializeField] private GameObject _lockedCostWhistles;

        [SerializeField] private GameObject _select;
        [SerializeField] private GameObject _selectOptions;

        /// <summary>
        /// Shows the select button and hides every cost, info and Facebook element. The lock
        /// objects and the already-selected marker are left as they were.
        /// </summary>
        public void SetAvailable()
        {
            _selectOptions.SetActive(true);
            _select.SetActive(true);
            _costCoins.SetActive(false);
            _costWhistles.SetActive(false);
            _infoPanel.SetActive(false);
            _fbUnlock.SetActive(false);
        }

        public void SetBuy(bool coins, int amount)
        {
            _selectOptions.SetActive(true);
            _select.SetActive(false);
            _costCoins.SetActive(coins);
            _costWhistles.SetActive(!coins);
            _infoPanel.SetActive(false);
            _fbUnlock.SetActive(false);

            // The label sits on the same object whose visibility was just set, so only the shown
            // currency gets the amount.
            UILabel label = coins ? _costCoins.GetComponent<UILabel>() : _costWhistles.GetComponent<UILabel>();
            label.SetText(amount);
        }

        public void SetCollectLocked(CollectionItem item, int alreadyCollected, int total)
        {
            SetCommonLockData(false);
            // Shows progress as collected over total, for example 3 / 10.
            _collectionAmount.SetText(string.Format("{0} / {1}", alreadyCollected, total));
            _collectionIconNumber.SetText(item.AdditionalInfo);
        }

        public void SetFbUnlock()
        {
            _selectOptions.SetActive(false);
            _select.SetActive(false);
            _costCoins.SetActive(false);
            _costWhistles.SetActive(false);
            _infoPanel.SetActive(false);
            _fbUnlock.SetActive(true);
        }

        public void SetSelected()
        {
            _selectOptions.SetActive(false);
            _infoPanel.SetActive(true);

            // Shows the info panel with only the already-selected marker, hiding both lock
            // displays.
            _lockedCostWhistles.SetActive(false);
            _lockedCollection.SetActive(false);
            _alreadySelected.SetActive(true);
            _fbUnlock.SetActive(false);
        }

        public void SetWhistleLocked(string conditionName, int amount)
        {
            SetCommonLockData(true);

            UILabel whistlesCost = _lockedCostWhistles.GetComponent<UILabel>();
            UISprite[] whistleSprites = _lockedCostWhistles.GetComponentsInChildren<UISprite>(true);

            // A zero or negative amount leaves the cost text empty and hides the whistle icon
            // below.
            bool needWhistle = amount > 0;
            string whistleCost = needWhistle ? amount.ToString(CultureInfo.InvariantCulture) : string.Empty;

            whistlesCost.SetText(whistleCost);

            string conditionTemplate = Localization.Get(ConditionKey);
            // Multi-line names are flattened: each newline becomes a space and double spaces
            // collapse, so "Win\n 5 runs" becomes "Win 5 runs".
            int index = conditionName.IndexOf('\n');
            conditionName = index > -1 ? conditionName.Replace('\n', ' ').Replace("  ", " ") : conditionName;
            _condition.SetText(string.Format(conditionTemplate, conditionName));

            // Takes the first UISprite under the cost object, inactive ones included. First throws
            // if there is none.
            whistleSprites.First().gameObject.SetActive(needWhistle);
        }

        private void SetCommonLockData(bool byWhistles)
        {
            _selectOptions.SetActive(false);
            _infoPanel.SetActive(true);

            _lockedCostWhistles.SetActive(byWhistles);
            _lockedCollection.SetActive(!byWhistles);
            _alreadySelected.SetActive(false);
            _fbUnlock.SetActive(false);
        }
    }
}
