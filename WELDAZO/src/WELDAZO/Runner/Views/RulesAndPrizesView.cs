/*
 * Builds the rules-and-prizes screen. Init clears both tables, then walks the league keys from the
 * highest down to 0. Each key above 0 adds one low-league row, and key 0 adds one premier row per
 * PremierLeaguePrizes entry and copies the first-place top reward into _firstPrize.
 * RepositionSequence hides the panel, lays out the nested tables and their envelopes, waits two
 * frames, then lays out the outer table, resets the scroll and shows the panel. Awake caches the
 * panel and the scroll view, so it has to run before Init or OnShow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Contests;
using WELDAZO.Unity.Extensions;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class RulesAndPrizesView : MonoBehaviour
    {
        [SerializeField]
        private UITable _mainTable;

        [SerializeField]
        private UITable _premierLeagueTable;

        [SerializeField]
        private UITable _lowLeagueTable;

        [SerializeField]
        private RulesAndPrizesLeagueItem _premierLeagueFirstItem;

        [SerializeField]
        private RulesAndPrizesLeagueItem _premierLeagueItem;

        [SerializeField]
        private RulesAndPrizesLeagueItem _lowLeagueItem;

        [SerializeField]
        private Transform _firstPrize;
        
        private UIPanel _panel;

        private UIScrollView _scroll;

        public event Action Close;

        public void Init(SortedDictionary<int, ContestLeagueInfo> leaguesInfo, List<PremierLeaguePrizes> premierLeaguePrizes, IShopController shop)
        {
            // clear prev items
            ClearTables();

            // Low leagues
            for (int i = leaguesInfo.Last().Key; i >= 0; i--)
            {
                // Every key from the largest one down to 0 is looked up. The dictionary therefore
                // needs a contiguous run of keys from 0: a gap throws KeyNotFoundException, and an
                // empty dictionary makes Last throw.
                ContestLeagueInfo info = leaguesInfo[i];

                ContestLeagueInfo leagueInfo = info;
                UITable table = _lowLeagueTable;
                RulesAndPrizesLeagueItem item = _lowLeagueItem;

                // Premier league
                if (i == 0)
                {
                    // Key 0 is the premier league. Its rows come from premierLeaguePrizes, not
                    // from the ContestLeagueInfo.
                    table = _premierLeagueTable;
                    for (int ii = 0; ii < premierLeaguePrizes.Count; ii++)
                    {
                        PremierLeaguePrizes prizeInfo = premierLeaguePrizes[ii];
                        // The entry that starts at place 1 uses the first-place row prefab. Every
                        // other entry uses the regular premier row.
                        item = prizeInfo.PlacesFrom == 1 ? _premierLeagueFirstItem : _premierLeagueItem;
                        RulesAndPrizesLeagueItem itemInstance = Instantiate(item);
                        itemInstance.transform.SetParent(table.transform);
                        // Indices 0, 2, 4 pass false, so those rows show the darker plate, while
                        // odd indices pass true.
                        itemInstance.SetData(prizeInfo, shop, ii % 2 == 0 ? false : true);

                        // First prize region
                        if (_firstPrize != null && prizeInfo.PlacesFrom == 1)
                        {
                            // The first lot of the place-1 entry is shown, and First throws if
                            // that entry has no lots.
                            int firstLotIndex = prizeInfo.RewardLots.First();
                            ShopLot firstLot = shop.GetLot(firstLotIndex);
                            GameObject prefab = itemInstance.GetPrefab(firstLot.ObjId);
                            // If no prefab matches, the first-prize area keeps its previous
                            // contents and the loop moves on to the next premier entry.
                            if (prefab == null)
                            {
                                continue;
                            }
                            
                            // The old icon is destroyed immediately so the loop that tests
                            // childCount can end.
                            while (_firstPrize.childCount > 0)
                            {
                                DestroyImmediate(_firstPrize.GetChild(0).gameObject);
                            }

                            GameObject instance = PoolManagerSingleton.Pop(prefab, Vector3.zero, _firstPrize, true).Instance;
                            UILabel lbl = instance.FindChild("Count").GetComponent<UILabel>();
                            lbl.text = firstLot.Amount.ToString();
                        }                        
                    }
                }
                else
                {               
                    RulesAndPrizesLeagueItem itemInstance = Instantiate(item);
                    itemInstance.transform.SetParent(table.transform);
                    // Shading alternates by league key here, not by row index.
                    itemInstance.SetData(leagueInfo, i % 2 == 0 ? false : true);
                }

                // The coroutine starts once per league key, so several layout passes run, and each
                // one hides the panel and shows it again.
                StartCoroutine(RepositionSequence());
            }
        }

        private IEnumerator RepositionSequence()
        {
            // The panel stays fully transparent until layout is done, so rows are never seen in
            // their intermediate positions.
            _panel.alpha = 0;
            _mainTable.gameObject.SetActive(false);
            _mainTable.gameObject.SetActive(true);
            _premierLeagueTable.Reposition();
            _lowLeagueTable.Reposition();
            // Each nested table's parent EnvelopContent is resized to fit its newly positioned
            // rows, and a missing component throws here.
            _premierLeagueTable.GetComponentInParent<EnvelopContent>().Execute();
            _lowLeagueTable.GetComponentInParent<EnvelopContent>().Execute();
            // Two frames pass before the outer table is laid out, so it uses the nested sizes only
            // after they have settled.
            yield return null;
            yield return null;

            _mainTable.Reposition();
            // The scroll returns to its start, so the list opens at the top after being rebuilt.
            _scroll.ResetPosition();
            _panel.alpha = 1;
        }

        private void Awake()
        {
            _panel = GetComponent<UIPanel>();
            // The scroll view must sit on the main table's direct parent.
            _scroll = _mainTable.transform.parent.gameObject.GetComponent<UIScrollView>();
            // The screen starts hidden, and RepositionSequence makes it visible after layout.
            _panel.alpha = 0;
        }

        public void OnShow()
        {
            StartCoroutine(RepositionSequence());
        }

        public void OnClose()
        {
            _panel.alpha = 0;
            Close.Dispatch();   
        }

        public void OnTermsClick()
        {
            // The terms address comes from the localization table under a fixed key.
            Application.OpenURL(Localization.Get("SETTINGS_TERMS_URL"));
        }
        private void ClearTables()
        {
            // Destroy takes effect at the end of the frame, so childCount stays the same and the
            // index loop visits every child. Old rows still exist alongside the new ones until
            // then.
            for (int i = 0; i < _premierLeagueTable.transform.childCount; i++)
            {
                Destroy(_premierLeagueTable.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < _lowLeagueTable.transform.childCount; i++)
            {
                Destroy(_lowLeagueTable.transform.GetChild(i).gameObject);
            }
        }
    }
}
