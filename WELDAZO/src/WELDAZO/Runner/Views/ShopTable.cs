/*
 * Builds and maintains the scrolling list of lots for one shop tab, reusing pooled row objects
 * keyed by each lot's NameKey. Fill is the entry point. It drops rows whose lots are gone, then
 * adds or re-sets up ordinary lots, then adds the next grade of each powerup improvement, and
 * finally reapplies owned quantities, the ad state and the expanded row. Headers and rows are
 * named from a running counter so that an ordinal sort by name in BuildModeCoroutine restores
 * group order. ReexpandAll then stacks every child downward by its height, because positions are
 * set by hand here. Clicks on rows are ignored while that rebuild runs.
 */
namespace WELDAZO.Runner.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Enums;
    using Generic.Monads;
    using Level;
    using Model;
    using Model.Enums;
    using Params;
    using Unity.Extensions;
    using Unity.ObjectPool;
    using UnityEngine;

    /// <summary>
    /// Это таблица в магазине которая представлют из себя список лотов для покупки.
    /// </summary>
    public class ShopTable : MonoBehaviour
    {
        /// <summary>
        /// Name key of the expanded row. Fill with reset false re-expands it, and null means every
        /// row is collapsed.
        /// </summary>
        [SerializeField]
        private string _currentToggleName;

        /// <summary>
        /// Extra vertical offset given only to the first header's label in ReexpandAll. The same
        /// amount is taken off that header's cell height.
        /// </summary>
        [SerializeField]
        private float _firstHeaderDisplacement;

        /// <summary>
        /// Height of every header cell after the first, used by ReexpandAll.
        /// </summary>
        [SerializeField]
        private float _headerCellHeight;

        /// <summary>
        /// While true, OnSlotPressed ignores clicks. BuildModeCoroutine sets it and clears it two
        /// frames later.
        /// </summary>
        [SerializeField]
        private bool _isBuildMode = true;

        [SerializeField]
        private UIScrollBar _scrollBar;

        /// <summary>
        /// Its enabled flag gates scrolling in SetTouchable, and its bounds are recomputed at the
        /// end of each rebuild.
        /// </summary>
        [SerializeField]
        private UIScrollView _scrollView;

        public float ItemPackCellHeight;
        public float ItemUnwrappedCellHeight;
        public float ItemWrappedCellHeight;
        public float SimpleItemCellHeight;
        /// <summary>
        /// Header type for each package group, indexed by the group's position in the list passed
        /// to Fill.
        /// </summary>
        private HeaderType[] _headers;
        /// <summary>
        /// Every ImprovementTarget value. AddImprovements visits each pairing with every
        /// PowerupType.
        /// </summary>
        private ImprovementTarget[] _improvementTargets;
        /// <summary>
        /// Original local Y of the first header label, captured once. Zero means it has not been
        /// captured yet.
        /// </summary>
        private float _initialHeaderYDisplacement;
        /// <summary>
        /// Number used as the GameObject name of the next header or row. Sibling order is later
        /// derived by sorting these names.
        /// </summary>
        private int _counter;
        private PowerupType[] _powerupTypes;
        /// <summary>
        /// Becomes true after the first Fill. Headers are only created before that, so later fills
        /// reuse the existing headers.
        /// </summary>
        private bool _initiallyFilled;
        /// <summary>
        /// Last params given to SetOwnedQuantities, reapplied to every row on each Fill.
        /// </summary>
        private ShopChangeParams _ownedQuantities;
        /// <summary>
        /// Last ad state, pushed into the earn-coins row whenever Fill or ChangeEarnCoinsState
        /// runs.
        /// </summary>
        private EarnCoinsVideoState _state;
        /// <summary>
        /// Live rows keyed by lot NameKey, so each key has at most one row.
        /// </summary>
        private readonly Dictionary<string, ShopItem> _items = new Dictionary<string, ShopItem>();

        public ShopEventType EventType { get; private set; }

        public ShopView Owner { get; private set; }

        public void Clear()
        {
            _counter = 0;
            // Handlers are detached before rows go back to the pool, so a reused object cannot
            // call into this table.
            _items.ForEach(i => i.Value.Click -= OnSlotPressed);
            _items.ForEach(e => PoolManagerSingleton.Push(e.Value.gameObject, true));
            _items.Clear();
        }

        public void Fill(IList<ICollection<ShopLot>> package, bool reset)
        {
            // Fill may run before Awake has filled the enum arrays, so they are filled on demand
            // here.
            if (_powerupTypes == null) FillPowerupArrays();
            //  В первую очередь убираем из пачки лоты которых больше не существует или недоступны
            var isChanged = ClearLostLots(package);
            // Добавляем все лоты
            isChanged |= AddLotsExceptImprvments(package);
            // Добавляем лоты прокачек
            isChanged |= AddImprovements(package);
            // Обновляем состояние видео-кнопки "Заработать больше монет"
            UpdateEarnCoinsState();
            // The table is forced active for the refresh, and its previous active state is
            // restored at the end.
            var isActive = NGUITools.GetActive(gameObject);
            NGUITools.SetActive(gameObject, true);
            RefillOwnedQuantities(_ownedQuantities);
            // A reset collapses every row and scrolls to the top. Otherwise the previously
            // expanded row is expanded again.
            if (reset)
            {
                SetCurrentToggle(null);
                _scrollView.ResetPosition();
            }
            else
            {
                SetCurrentToggle(_currentToggleName);
            }

            SetTouchable(true);
            NGUITools.SetActive(gameObject, isActive);
            // The sort coroutine runs only when rows were added or removed and the component is
            // active. A table that is inactive gets sorted by OnEnable when it is shown.
            if (isActiveAndEnabled && isChanged)
            {
                StartCoroutine(BuildModeCoroutine());
            }

            _initiallyFilled = true;
        }

        public void SetOwnedQuantities(ShopChangeParams changeParams)
        {
            // The params are stored even when null, and null is skipped by RefillOwnedQuantities.
            _ownedQuantities = changeParams;
            RefillOwnedQuantities(changeParams);
        }

        private void RefillOwnedQuantities(ShopChangeParams changeParams)
        {
            if (changeParams == null) return;
            _items.ForEach(i => i.Value.ResetText(changeParams));
        }

        /// <summary>
        /// Gathers every NameKey across all groups, including Boost3 lots, and returns to the pool
        /// each row whose key is absent. Returns true only if at least one row was removed.
        /// </summary>
        private bool ClearLostLots(IEnumerable<ICollection<ShopLot>> package)
        {
            var hasChanged = false;
            var lotIds = package.SelectMany(pack => pack, (pack, lot) => lot.NameKey).ToList();
            var deleteItems = _items.Keys
                                    .Where(k => !lotIds.Contains(k))
                                    .ToArray();

            foreach (var key in deleteItems)
            {
                PoolManagerSingleton.Push(_items[key].gameObject, true);
                _items.Remove(key);
                hasChanged = true;
            }

            return hasChanged;
        }

        // Сбрасывает прокрутку на начало при переключении вкладки
        public void OnPreviousTabHidden()
        {
            _scrollBar.value = 0;
        }

        /// <summary>
        /// Locks scrolling and buttons after a purchase click. The next Fill unlocks them again.
        /// </summary>
        public void OnShopButtonClicked()
        {
            SetTouchable(false);
        }

        /// <summary>
        /// A click expands the clicked row and collapses the others, unless a rebuild is in
        /// progress.
        /// </summary>
        private void OnSlotPressed(string lotName)
        {
            if (_isBuildMode)
            {
                return;
            }

            SetCurrentToggle(lotName);
        }

        public void SetTouchable(bool value)
        {
            _scrollView.enabled = value;
            // Inactive children are included, so hidden buttons are switched too.
            var buttons = GetComponentsInChildren<UIButton>(true);
            foreach (var button in buttons)
            {
                button.enabled = value;
            }
        }

        public void Setup(ShopView owner, ShopEventType eventType, params HeaderType[] headers)
        {
            Owner = owner;
            EventType = eventType;
            // The order of the headers must match the order of the package groups, because
            // AddLotsExceptImprvments reads _headers[i] for group i.
            _headers = headers;
        }

        /// <summary>
        /// The pooled header is named by its position so that the name sort puts it ahead of its
        /// group's lots. Its localization key is the enum name, and the prefab must have a child
        /// named HeaderLabel.
        /// </summary>
        private void AddHeader(HeaderType type, int position)
        {
            var header = PoolManagerSingleton.Pop(Owner.HeaderPrefab, Vector3.zero, transform, true);
            var generalObj = header.Instance;
            generalObj.name = position.ToString();
            var descriptionTransform = generalObj.transform.Find("HeaderLabel");
            var localize = descriptionTransform.GetComponent<UILocalize>();
            localize.key = type.ToString();
        }

        /// <summary>
        /// For each powerup and target pair, looks for the Boost3 lot one grade above the current
        /// one, capped at the maximum grade. Pairs without such a lot in the package get no row.
        /// Returns true only when a new row was added.
        /// </summary>
        private bool AddImprovements(IList<ICollection<ShopLot>> package)
        {
            var isChanged = false;
            foreach (var powerup in _powerupTypes)
            {
                foreach (var target in _improvementTargets)
                {
                    var powerupGrade = 0;
                    var grade = Owner.ProgressManager.PowerupGrades.FirstOrDefault(k => k.Powerup == powerup && k.Target == target);
                    // A pair with no grade record counts as grade 0.
                    if (grade != null) powerupGrade = grade.Grade;
                    var maxGrade = Owner.PowerupsSettings.GetMaxGrade(powerup, target);
                    // For example, at grade 2 with a maximum of 5 it looks for the grade 3 lot,
                    // and at grade 5 it keeps looking for the grade 5 lot.
                    var nextPowGrade = Mathf.Min(powerupGrade + 1, maxGrade);
                    var searchLotObjId = Owner.PowerupsSettings.GetId(powerup, target, nextPowGrade);
                    ShopLot shopLot = null;
                    foreach (var pack in package)
                    {
                        // The break leaves only this inner loop. If several packs hold a match,
                        // the first match in the last such pack is used.
                        foreach (var lot in pack.Where(l => l.Section == ShopSection.Boost3 && l.ObjId == searchLotObjId))
                        {
                            shopLot = lot;
                            break;
                        }
                    }

                    if (shopLot == null) continue;
                    if (_items.ContainsKey(shopLot.NameKey))
                    {
                        _items[shopLot.NameKey].Setup(Owner, this, shopLot, Owner.PackLots, powerupGrade, maxGrade);
                        // Existing rows keep their earlier names, but the counter still advances.
                        _counter++;
                    }
                    else
                    {
                        // Добавляем новый бустер Boost3 или прокачку
                        var pool = PoolManagerSingleton.Pop(Owner.ItemWrappablePrefab, Vector3.zero, transform, true);
                        var generalObj = pool.Instance;
                        generalObj.name = (_counter++).ToString();
                        var item = generalObj.GetComponent<ShopItem>();
                        item.Setup(Owner, this, shopLot, Owner.PackLots, powerupGrade, maxGrade);
                        item.Click += OnSlotPressed;
                        _items.Add(shopLot.NameKey, item);
                        isChanged = true;
                    }
                }
            }

            return isChanged;
        }

        /// <summary>
        /// Each non-empty group i uses the numbers from (i+1)*100 upward. The header takes the
        /// first number, or that number is skipped once the headers exist, so lots keep the same
        /// names across fills. For example, group 1 gives header 200 and lots 201, 202. Empty
        /// groups are skipped, and Boost3 lots are left to AddImprovements. Returns true only when
        /// a new row was added.
        /// </summary>
        private bool AddLotsExceptImprvments(IList<ICollection<ShopLot>> package)
        {
            var isChanged = false;
            if (package.Count == 0) return false;
            for (int i = 0; i < package.Count; i++)
            {
                if (package[i].Count == 0) continue;
                _counter = (i + 1) * 100;
                // Если таблица только начала формироваться, добавляем заголовок
                if (!_initiallyFilled)
                {
                    var headerType = _headers[i];
                    AddHeader(headerType, _counter++);
                }
                else
                {
                    _counter++;
                }

                foreach (ShopLot lot in package[i])
                {
                    // Лоты Boost3 добавляются отдельно, как прокачки
                    if (lot.Section == ShopSection.Boost3)
                    {
                        continue;
                    }

                    // Если это не прокачка, не Boost3, то просто и понятно добавляем
                    if (_items.ContainsKey(lot.NameKey))
                    {
                        // Ordinary lots get grade 0 and a maximum grade of -1.
                        _items[lot.NameKey].Setup(Owner, this, lot, Owner.PackLots, 0, -1);
                        _counter++;
                    }
                    else
                    {
                        // A lot's special prefab wins, the wrappable prefab is used in the
                        // GetItems tab, and the simple prefab is used otherwise.
                        var prefab = Owner.ItemSimplePrefab;
                        if (!string.IsNullOrEmpty(lot.SpecialPrefab))
                        {
                            prefab = Owner.GetCustomPrefab(lot.SpecialPrefab);
                        }
                        else if (EventType == ShopEventType.GetItems)
                        {
                            prefab = Owner.ItemWrappablePrefab;
                        }

                        var pool = PoolManagerSingleton.Pop(prefab, Vector3.zero, transform, true);
                        var generalObj = pool.Instance;
                        generalObj.name = (_counter++).ToString();
                        var item = generalObj.GetComponent<ShopItem>();
                        item.Setup(Owner, this, lot, Owner.PackLots, 0, -1);

                        // Boost1 lots outside the GetItems tab get no click handler, so clicking
                        // them never expands them.
                        if (EventType == ShopEventType.GetItems || lot.Section != ShopSection.Boost1)
                        {
                            item.Click += OnSlotPressed;
                        }

                        _items.Add(lot.NameKey, item);
                        isChanged = true;
                    }
                }
            }

            return isChanged;

        }

        private void Awake()
        {
            FillPowerupArrays();
        }

        /// <summary>
        /// Snapshots the children, sorts them by ordinal name order and moves only those whose
        /// position differs. It re-lays them out only if something moved. Scroll bounds are
        /// recomputed two frames later, and then clicks are allowed again.
        /// </summary>
        private IEnumerator BuildModeCoroutine()
        {
            _isBuildMode = true;
            var myTrans = transform;
            var list = new List<Transform>();

            for (var i = 0; i < myTrans.childCount; i++)
            {
                var t = myTrans.GetChild(i);
                list.Add(t);
            }

            // The unsorted copy is taken before sorting so that each slot can be compared against
            // the old order.
            var unsorted = list.ToList();
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            var changed = false;
            for (var i = 0; i < list.Count; i++)
            {
                if (unsorted[i] == list[i])
                {
                    continue;
                }

                list[i].SetSiblingIndex(i);
                changed = true;
            }

            if (changed)
            {
                ReexpandAll();
            }
            yield return null;
            yield return null;
            _scrollView.InvalidateBounds();
            _isBuildMode = false;
        }

        private void FillPowerupArrays()
        {
            _powerupTypes = (PowerupType[])System.Enum.GetValues(typeof(PowerupType));
            _improvementTargets = (ImprovementTarget[])System.Enum.GetValues(typeof(ImprovementTarget));
        }

        /// <summary>
        /// Every time the table is shown, the order is checked and the layout is rebuilt.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(BuildModeCoroutine());
        }

        // NGUI has a bug, that UIToggle or even UIButton inside UITable does not do their work. 
        // They just don't get clicked.
        // UITable on each reposition resets their local position. 
        // That way we can't used plenty of NGUIs techniques.
        // We can only have our own toggle functionality.
        private void ReexpandAll()
        {
            // Stays true only until the first header is met, so only that header gets the extra
            // displacement.
            var headerHasChanged = true;
            var pos = Vector3.zero;
            // Children are visited in sibling order. Any child without a ShopItem is treated as a
            // header whose label is child 0.
            foreach (Transform myTrans in transform)
            {
                float height = 0;
                var shopItem = myTrans.GetComponent<ShopItem>();
                if (shopItem == null)
                {
                    if (headerHasChanged)
                    {
                        if (_initialHeaderYDisplacement == 0)
                        {
                            _initialHeaderYDisplacement = myTrans.GetChild(0).localPosition.y;
                        }

                        // For example, with a header height of 60 and a displacement of 20, the
                        // first header cell is 40 high and its label sits 20 above its original Y.
                        height = (int)(_headerCellHeight - _firstHeaderDisplacement);
                        var headerObjRect = myTrans.GetChild(0);
                        headerObjRect.localPosition = headerObjRect.localPosition.SetY(_initialHeaderYDisplacement + _firstHeaderDisplacement);
                        headerHasChanged = false;
                    }
                    else
                    {
                        height = _headerCellHeight;
                        var headerObjRect = myTrans.GetChild(0);
                        headerObjRect.localPosition = headerObjRect.localPosition.SetY(_initialHeaderYDisplacement);
                    }

                    var panel = myTrans.GetComponent<UIWidget>();
                    panel.height = (int)height;
                }

                if (shopItem != null)
                {
                    // Each row reports its own height after applying its Expanded flag.
                    height = shopItem.Reexpand();
                }

                // Each child sits at the running offset, and the offset then moves down by the
                // child's height. A 40 header and a 100 row end up at 0 and -40, and the next
                // child goes to -140.
                myTrans.localPosition = pos;
                pos += Vector3.down * height;
            }
        }

        private void SetCurrentToggle(string itemName)
        {
            foreach (var slot in _items)
            {
                // A null name leaves every row collapsed.
                slot.Value.Expanded = itemName != null && slot.Key == itemName;
            }

            _currentToggleName = itemName;
            ReexpandAll();
        }

        public void ChangeEarnCoinsState(EarnCoinsVideoState state)
        {
            // The state is stored so that later Fill calls apply it to a row created after this
            // call.
            _state = state;
            UpdateEarnCoinsState();
        }

        private void UpdateEarnCoinsState()
        {
            // Only the first EarnCoinsAdItem among the rows is updated. The bool test uses Unity's
            // check for a missing object.
            var earnCoinsAdItem = _items.Values.OfType<EarnCoinsAdItem>().FirstOrDefault();
            if (!earnCoinsAdItem)
            {
                return;
            }

            earnCoinsAdItem.AdState = _state;
        }

    }
}
