/*
 * Fills one row of the rules-and-prizes list: a place range, an optional league name, and prize
 * icons. Each icon is a pooled copy of the prefab matching a reward's object id, and the UILabel
 * on its child named "Count" shows the amount. One SetData overload reads the reward lots directly
 * from a ContestLeagueInfo. The other resolves lot ids from PremierLeaguePrizes through
 * IShopController. Clear returns the icons to the pool, and Awake removes any children the prize
 * table was authored with.
 */
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class RulesAndPrizesLeagueItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel _leagueName;

        [SerializeField]
        private UILabel _securePositionToWin;

        [SerializeField]
        private UITable _prizesTable;

        [SerializeField]
        private GameObject _prizesCoins;

        [SerializeField]
        private GameObject _prizesHeadstarts;

        [SerializeField]
        private GameObject _prizesShields;

        [SerializeField]
        private GameObject _prizesSuperkicks;

        [SerializeField]
        private GameObject _prizesWhistles;

        [SerializeField]
        private GameObject _darkerPlate;

        private void Awake()
        {
            // Destroy fake kids
            while (_prizesTable.transform.childCount > 0)
            {
                // DestroyImmediate is needed because the loop tests childCount. A deferred Destroy
                // would leave the child in place, and the loop would never end.
                DestroyImmediate(_prizesTable.transform.GetChild(0).gameObject);
            }
        }

        public void SetData(ContestLeagueInfo leagueInfo, bool even)
        {
            // Icons from an earlier fill go back to the pool before new ones are added.
            Clear();

            if (leagueInfo.RewardLots != null)
            {
                foreach (ShopLot reward in leagueInfo.RewardLots)
                {
                    GameObject prefab = null;
                    // A reward whose ObjId has no matching prefab shows no icon and is skipped
                    // without an error.
                    prefab = GetPrefab(reward.ObjId);

                    if (prefab != null)
                    {
                        // The pooled instance is parented to the prize table. The prefab must have
                        // a child named "Count" that carries a UILabel.
                        GameObject instance = PoolManagerSingleton.Pop(prefab, Vector3.zero, _prizesTable.transform, true).Instance;
                        UILabel lbl = instance.FindChild("Count").GetComponent<UILabel>();
                        lbl.text = reward.Amount.ToString();
                    }
                }
            }

            // Darker plate toggle
            if (_darkerPlate != null)
            {
                // The darker plate shows only when even is false, which gives alternating shading
                // down the list.
                _darkerPlate.SetActive(!even);
            }

            // League name label
            if (_leagueName != null)
            {
                // The league name is set as a localization key, not as text, so UILocalize
                // resolves the string that is shown.
                _leagueName.GetComponent<UILocalize>().key = leagueInfo.Name;
            }

            // A single place shows one number, and a range shows "from-to". For example, 4 to 10
            // gives "4-10", and 3 to 3 gives "3".
            _securePositionToWin.text = leagueInfo.PosToWinFrom + ((leagueInfo.PosToWinTo != leagueInfo.PosToWinFrom) ? "-" + leagueInfo.PosToWinTo : string.Empty);
        }

        public void SetData(PremierLeaguePrizes prizeInfo, IShopController Shop, bool even)
        {
            foreach (int prize in prizeInfo.RewardLots)
            {
                GameObject prefab = null;
                // Each prize is a shop lot id. The lot supplies both the object id used to pick
                // the prefab and the amount shown.
                ShopLot lot = Shop.GetLot(prize);
                prefab = GetPrefab(lot.ObjId);

                if (prefab != null)
                {
                    GameObject instance = PoolManagerSingleton.Pop(prefab, Vector3.zero, _prizesTable.transform, true).Instance;
                    UILabel lbl = instance.FindChild("Count").GetComponent<UILabel>();
                    lbl.text = lot.Amount.ToString();
                }
            }

            // Darker plate toggle
            if (_darkerPlate != null)
            {
                _darkerPlate.SetActive(!even);
            }

            _securePositionToWin.text = prizeInfo.PlacesFrom + ((prizeInfo.PlacesTo != prizeInfo.PlacesFrom) ? "-" + prizeInfo.PlacesTo : string.Empty);
        }

        public void RepositionRewards()
        {
            // Lays out the icons already added to the prize table, one immediate pass.
            _prizesTable.Reposition();
        }

        public void Clear()
        {
            while (_prizesTable.transform.childCount > 0)
            {
                // The loop ends only if Push moves the child out of the prize table.
                PoolManagerSingleton.Push(_prizesTable.transform.GetChild(0).gameObject, true);
            }
        }

        public GameObject GetPrefab(string id)
        {
            GameObject prefab = null;

            // Ids are matched exactly and are case-sensitive. "Gold" maps to coins, "Toot" to
            // whistles and "Scorebonus" to headstarts. Any unlisted id returns null.
            switch (id)
            {
                case "Gold": prefab = _prizesCoins;
                    break;

                case "Toot": prefab = _prizesWhistles;
                    break;

                case "Shields": prefab = _prizesShields;
                    break;

                case "SuperKick": prefab = _prizesSuperkicks;
                    break;

                case "Scorebonus": prefab = _prizesHeadstarts;
                    break;
            }

            return prefab;
        }
    }
}
