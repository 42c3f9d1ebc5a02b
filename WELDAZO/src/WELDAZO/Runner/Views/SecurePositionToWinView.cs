/*
 * Lists a league's reward lots as pooled prize items and shows which positions win them. SetData
 * first returns earlier items to the pool. It then takes one prefab per lot whose ObjId is known
 * and writes the lot amount into that item's "Count" label. Finally it formats the winning
 * position range. The owning bar calls Reposition to lay out the prize table and Clear to return
 * the items.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class SecurePositionToWinView : MonoBehaviour
    {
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

        public void Reposition()
        {
            _prizesTable.Reposition();
        }

        public void Clear()
        {
            // Always removes child 0 until none remain, so each Push must take the item out of the
            // table.
            while (_prizesTable.transform.childCount > 0)
            {
                PoolManagerSingleton.Push(_prizesTable.transform.GetChild(0).gameObject);
            }
        }

        public void SetData(ContestLeagueInfo leagueInfo)
        {
            // Clearing first keeps repeated SetData calls from adding a second set of items.
            Clear();

            if (leagueInfo.RewardLots != null)
            {
                foreach (ShopLot lot in leagueInfo.RewardLots)
                {
                    GameObject rewardPrefab = null;

                    // The match is exact and case-sensitive, so a lot with any other ObjId gets no
                    // prefab and is skipped. Two lots with the same ObjId produce two items.
                    switch (lot.ObjId)
                    {
                        case "Gold": rewardPrefab = _prizesCoins; break;
                        case "Toot": rewardPrefab = _prizesWhistles; break;
                        case "Shields": rewardPrefab = _prizesShields; break;
                        case "SuperKick": rewardPrefab = _prizesSuperkicks; break;
                        case "Scorebonus": rewardPrefab = _prizesHeadstarts; break;
                    }

                    if (rewardPrefab != null)
                    {
                        GameObject item = PoolManagerSingleton.Pop(rewardPrefab, Vector3.zero, _prizesTable.transform).Instance;
                        // Each prize prefab needs a child named "Count" with a UILabel.
                        UILabel amount = item.FindChild("Count").GetComponent<UILabel>();
                        amount.text = lot.Amount.ToString();
                    }
                }
            }

            // The range appears even when there are no reward lots, e.g. from 1 to 3.
            string securePositionToWinText = Localization.Format("RVL_SECURE_POSITIONS_TO_WIN", 
                                                                    leagueInfo.PosToWinFrom, 
                                                                    leagueInfo.PosToWinTo);
            _securePositionToWin.text = securePositionToWinText;
        }
    }
}
