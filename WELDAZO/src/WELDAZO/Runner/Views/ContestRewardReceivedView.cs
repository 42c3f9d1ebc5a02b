/*
 * Fills a grid with one pooled prize entry per recognised reward lot, shows each lot's amount on
 * its entry, and then lays the grid out again. SetValues first returns every current grid child to
 * the pool through Clear. It then maps each lot's ObjId to one of five inspector prefabs, pops an
 * instance under the grid and writes the amount into that instance's "Count" label.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Unity.ObjectPool;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class ContestRewardReceivedView : MonoBehaviour
    {
		#region Inspector variables

		[SerializeField] private UIGrid _prizesTable;
		
		[SerializeField] private GameObject _prizesCoins;
		[SerializeField] private GameObject _prizesHeadstarts;
		[SerializeField] private GameObject _prizesShields;
		[SerializeField] private GameObject _prizesSuperkicks;
		[SerializeField] private GameObject _prizesWhistles;

		#endregion

		#region Public members

        public void Clear()
        {
            // The loop always takes child 0, so it ends only because Push moves each child out
            // from under the grid transform; otherwise childCount would never drop.
            while (_prizesTable.transform.childCount > 0)
                PoolManagerSingleton.Push(_prizesTable.transform.GetChild(0).gameObject, true);
        }

        private void Reposition()
        {
            _prizesTable.Reposition();
        }

        #endregion

        internal void SetValues(List<ShopLot> lots)
        {
            Clear();
            // A null list leaves the grid empty, and no Reposition follows.
            if (lots == null) return;
            foreach (ShopLot lot in lots)
            {
                GameObject prefab = null;
                switch (lot.ObjId)
                {
                    case "Gold":
                        prefab = _prizesCoins;
                        break;
                    case "Toot":
                        prefab = _prizesWhistles;
                        break;
                    case "Shields":
                        prefab = _prizesShields;
                        break;
                    case "SuperKick":
                        prefab = _prizesSuperkicks;
                        break;
                    case "Scorebonus":
                        prefab = _prizesHeadstarts;
                        break;
                }
                // A lot whose ObjId matches none of the five cases leaves prefab null and gets no
                // entry.
                if (prefab != null)
                {
                    var boost = PoolManagerSingleton.Pop(prefab, Vector3.zero, _prizesTable.transform, true).Instance;
                    // Every prize prefab needs a child named "Count" that carries a UILabel, or
                    // this line fails.
                    var label = boost.FindChild("Count").GetComponent<UILabel>();
                    label.text = lot.Amount.ToString();
                }
            }
            // Layout runs once, after all entries exist, so the grid places them all in one pass.
            Reposition();
        }
    }
}
