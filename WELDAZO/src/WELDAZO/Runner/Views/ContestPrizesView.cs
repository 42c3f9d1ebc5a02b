/*
 * Builds the prize list out of pooled row objects. Clover rewards go into one table and rating
 * rewards into another, and the rating part is replaced by a login plate until the user is logged
 * in. Every row taken from the pool is recorded, so the next Initialize can return them all before
 * building again. The tables are laid out again whenever the object is enabled or rating rows are
 * added after login, and the background fitting waits one frame.
 */
namespace WELDAZO.Runner.Views
{
    using System.Collections;
    using System.Collections.Generic;

    using WELDAZO.Runner.Model.Contests;
    using WELDAZO.Runner.UI.NGUI;
    using WELDAZO.Unity.ObjectPool;

    using UnityEngine;

    internal class ContestPrizesView : MonoBehaviour
    {
        [SerializeField]
        private Transform _cloverPrizeMountpoint;

        [SerializeField]
        private Transform _ratingPrizeMountpoint;

        [SerializeField]
        private GameObject _fbPlate;

        [SerializeField]
        private UITable _mainTable;

        [SerializeField]
        private EnvelopContent _rateTableBack;

        [SerializeField]
        private EnvelopContent _cloverTableBack;

        [SerializeField]
        private UIScrollView _tableScroll;

        [SerializeField]
        private GameObject _cloverPrizeItem;

        [SerializeField]
        private GameObject _ratingPrizeItem;

        [SerializeField]
        private GameObject _uniquePrizeItem;

        private UITable _cloverTable;

        private UITable _rateTable;

        /// <summary>
        /// Holds every row popped from the pool, clover and rating alike; it is cleared only in
        /// RemoveItems, after each row has been pushed back.
        /// </summary>
        private readonly List<GameObject> _usedTableItems = new List<GameObject>();

        private void Awake()
        {
            this._cloverTable = this._cloverPrizeMountpoint.GetComponent<UITable>();
            this._rateTable = this._ratingPrizeMountpoint.GetComponent<UITable>();
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                // Releases the scroll view's press state when focus returns.
                this._tableScroll.Press(false);
            }
        }

        public void Initialize(IEnumerable<ContestCloverRewardInfo> cloverRewards, IEnumerable<ContestRatingRewardInfo> ratingRewards, bool isLoggedIn, List<string> receivedRewards)
        {
            this.RemoveItems();

            foreach (var reward in cloverRewards)
            {
                var obj = PoolManagerSingleton.Pop(this._cloverPrizeItem, Vector3.zero, this._cloverPrizeMountpoint, true);
                var item = obj.Instance.GetComponent<ContestCloverRewardListItem>();
                // A clover reward counts as received when receivedRewards holds its needed clover
                // count as text, e.g. a count of 50 matches "50".
                item.Initialize(reward.NeededCloverCount, reward.Lot, receivedRewards.Contains(reward.NeededCloverCount.ToString()));

                this._usedTableItems.Add(item.gameObject);
            }

            if (isLoggedIn)
            {
                this.ShowRatingRewards(ratingRewards);
            }
            else
            {
                // When logged out, no rating rows are built and the plate is shown instead;
                // OnLoggedIn adds the rows later.
                this._fbPlate.SetActive(true);
                this._ratingPrizeMountpoint.gameObject.SetActive(false);
            }
        }

        private void RemoveItems()
        {
            foreach (var item in this._usedTableItems)
            {
                PoolManagerSingleton.Push(item, true);
            }

            this._usedTableItems.Clear();
        }

        private void ShowRatingRewards(IEnumerable<ContestRatingRewardInfo> ratingRewards)
        {
            foreach (var reward in ratingRewards)
            {
                // A reward with a RealPrize gets the unique row prefab and the whole reward. Any
                // other reward gets the plain row with its rank range and its lot's icon and
                // amount.
                if (reward.RealPrize != null)
                {
                    var obj = PoolManagerSingleton.Pop(this._uniquePrizeItem, Vector3.zero, this._ratingPrizeMountpoint, true);
                    var item = obj.Instance.GetComponent<ContestUniqueRewardListItem>();
                    item.Initialize(reward);
                    this._usedTableItems.Add(item.gameObject);
                }
                else
                {
                    var obj = PoolManagerSingleton.Pop(this._ratingPrizeItem, Vector3.zero, this._ratingPrizeMountpoint, true);
                    var item = obj.Instance.GetComponent<ContestRatingRewardListItem>();
                    item.Initialize(reward.StartRank, reward.EndRank, reward.Lot.IconName, reward.Lot.Amount);
                    this._usedTableItems.Add(item.gameObject);
                }
            }

            this._fbPlate.SetActive(false);
            this._ratingPrizeMountpoint.gameObject.SetActive(true);
        }

        public void OnLoggedIn(IEnumerable<ContestRatingRewardInfo> ratingRewards)
        {
            this.ShowRatingRewards(ratingRewards);
            // Rows added while the view is already active need a fresh layout, since OnEnable
            // repositions only when the view is activated.
            this.StartCoroutine(this.RepositionTables());
        }

        private void OnEnable()
        {
            this.StartCoroutine(this.RepositionTables());
        }

        private IEnumerator RepositionTables()
        {
            this._cloverTable.Reposition();
            this._rateTable.Reposition();
            this._mainTable.Reposition();

            // Waits one frame after the tables reposition before the backgrounds run Execute, so
            // they work on the new layout.
            yield return null;

            this._rateTableBack.Execute();
            this._cloverTableBack.Execute();
        }
    }
}
