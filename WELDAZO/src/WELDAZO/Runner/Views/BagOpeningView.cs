/*
 * Runs a full-screen sequence that opens one or more reward boxes in turn: each box is spawned
 * from a prefab picked by name, shows its prize model and title, and then counts the prize amount
 * up on a label. ShowBox is the driving coroutine. It waits on _screenTouched, which OnClick or
 * OpenAll set, and on _countFinished, which the CountItems coroutine started by ShowTitle sets.
 * OpenAll sends the loop into a different path, where the remaining prizes are merged into a
 * scrollable grid by ResolveAllBags and revealed by AnimateGridItems. A tap during counting raises
 * Time.timeScale, and every exit restores the value captured in OnEnable. Outside code hooks in
 * through GiftsReceived, which supplies extra routines to run after a box, and through events such
 * as BuyMoreBags and GiftsFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Generic.Routines;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.BagGift;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class BagOpeningView : FocusableUiView
    {
       /// <summary>
       /// ShowBox compares these values with BagGift.Prefab to choose per-box behaviour. SpawnBox
       /// uses the same Prefab string to find a _bagPrefabs entry with exactly that name.
       /// </summary>
       public const string MysteryBoxName = "MysteryBox";
       public const string MysteryBoxGoldName = "MysteryBoxGold";
       public const string MiniMysteryBoxName = "MiniMysteryBox";
       public const string CupSilverName = "CupSilver";
       public const string CupGoldName = "CupGold";
       public const string CupPremierName = "CupPremier";
       public const string NoBoxName = "NoBox";
        public const string MedalBoxName = "MedalsSlotAnim_235";

        /// <summary>
        /// Put in front of counts shown on labels, so 3 becomes "x3".
        /// </summary>
        private const string _countPrefix = "x";

        /// <summary>
        /// Records which name constant the current box matched. OnShowPrizes acts only on the first
        /// three values.
        /// </summary>
        private enum TMysteryBoxType
        {
            MysteryBox = 0,
            MysteryBoxGold = 1,
            MiniMysteryBox = 2,
            CupSilver = 3,
            CupGold = 4,
            CupPremier = 5,
            NoBox = 6,
            MedalBox = 7,
        }

        /// <summary>
        /// Selects which hide tween HideTitle plays and waits for.
        /// </summary>
        private enum TitleType
        {
            NormalTitle,
            CompleteTitle
        }
        
        [Header("Multiple boxes UI")]
        [SerializeField] private UILabel _remainingBoxesCount;
        [SerializeField] private UIScrollView _giftScrollview;

        /// <summary>
        /// Wait before the open-all popup. It is also the base offset for grid items: item i starts
        /// at _popupDelay + (i + 1) * _perItemDelay. With 0.5 and 0.2, the first item starts at 0.7
        /// s and the third at 1.1 s.
        /// </summary>
        [SerializeField] private float _popupDelay;
        [SerializeField] private float _perItemDelay;
        /// <summary>
        /// Delay before the offer panel plays when no extra GiftsReceived routine is pending.
        /// </summary>
        [SerializeField] private float _offerDelay = 1.5f;

        [SerializeField] private GameObject _boxRenderPrefab;
        [SerializeField] private GameObject _unopenedBoxes;
        [SerializeField] private UIPanel _popupPanel;
        [SerializeField] private UIPanel _offerPanel;
        [SerializeField] private UIGrid _giftGrid;
        /// <summary>
        /// SetOffers fills indexes 0 to 2, so at least three labels must be assigned. Their order
        /// matches the BuyFirst/Second/ThirdOffer indexes.
        /// </summary>
        [SerializeField] private UILabel[] _offerLabels;
        
        [Header("Multiple prizes list")]
        [SerializeField] private GameObject _bagCoins;
        [SerializeField] private GameObject _bagWhistles;
        [SerializeField] private GameObject _bagHeadstart;
        [SerializeField] private GameObject _bagShields;
        [SerializeField] private GameObject _bagSuperkick;
        [SerializeField] private GameObject _bagShirt;
        [SerializeField] private GameObject _bagCollection;
        
        [Header("Classic UI")]
        [SerializeField] private List<BagAnimatorWrapper> _bagPrefabs = new List<BagAnimatorWrapper>();
        /// <summary>
        /// GetPrefab matches by exact name against the gift name for ordinary gifts. A collection
        /// prefab matches when the item's PrefabName contains the prefab name. A medal prefab
        /// matches by case-insensitive equality.
        /// </summary>
        [SerializeField] private BoxItemPrefab[] _prefabs;
        [SerializeField] private BoxItemPrefab[] _collectionPrefabs;
        [SerializeField] private BoxItemPrefab[] _medalPrefabs;

        [SerializeField] private GameObject _viewPrizesButton;

        [SerializeField] private Transform _bagRoot;
        [SerializeField] private Camera _bagCamera;
        [SerializeField] private BoxItemSpawner _boxItemSpawner;
        [SerializeField] private float _animationSpeedUpFactor;
        /// <summary>
        /// Assigned to Time.timeScale when the player taps before counting ends. Time.time and
        /// Time.deltaTime are both scaled, so the count, the delays and the animations all finish
        /// that many times faster.
        /// </summary>
        [SerializeField] private float _tappingSpeedUpFactor = 3f;
        [SerializeField] private TweenAlpha _tapToContinueTweener;
        [SerializeField] private TweenAlpha _tapToOpenTweener;
        [SerializeField] private UIPlayTween _titleShow;
        [SerializeField] private UIPlayTween _titleHide;
        [SerializeField] private UIPlayTween _completeTitleShow;
        [SerializeField] private UIPlayTween _completeTitleHide;
        [SerializeField] private UIPlayTween _unopenedShow;
        [SerializeField] private UIPlayTween _popupShow;
        [SerializeField] private UIPlayTween _offerShow;
        [SerializeField] private UILabel _itemName;
        [SerializeField] private UILabel _itemCount;

        [SerializeField] private MoneyPanelView _moneyPanelPrefab;
        [SerializeField] private Transform _moneyPanelMountpoint;
        public MoneyPanelView MoneyPanelView { get; private set; }
        /// <summary>
        /// Money gifts use _moneySoundDelay and _moneyCountTime. Every other gift type uses
        /// _keysCountDelay and _keysCountTime (see ShowTitle).
        /// </summary>
        [SerializeField] private float _moneyCountTime;
        [SerializeField] private float _keysCountTime;
        [SerializeField] private float _moneySoundDelay;
        [SerializeField] private float _keysCountDelay;

        /// <summary>
        /// Set for each box in ShowBox and read by OnShowPrizes. When a Prefab matches no constant,
        /// it keeps the previous box's value.
        /// </summary>
        private TMysteryBoxType _mysteryBoxType;

        public event Action GiftTouched;
        /// <summary>
        /// Dispatched with true when the one-by-one loop in ShowBox completes, and with false from
        /// OnMassBuyClose.
        /// </summary>
        public Action<bool> GiftsFinished;
        /// <summary>
        /// Given a set of opened bags, returns routines that ShowBox steps to completion after the
        /// opening. The single-box path uses only the first routine, and only when this delegate is
        /// set.
        /// </summary>
        public Func<IEnumerable<BagGift>, IEnumerable<IEnumerator>> GiftsReceived;

        public event Action<int> BuyMoreBags;
        public event Action CountWhistles;
        public event Action CountCoins;
        public event Action EndCount;
        public event Action ShowMysteryBoxPrizes;
        public event Action ShowMysteryBoxGoldPrizes;
        public event Action ShowMiniBoxPrizes;
        public event Action OnOpenAll;

        /// <summary>
        /// The box instance currently on screen. It is destroyed after each box, and at the start
        /// of ShowBox if one is left over.
        /// </summary>
        private BagAnimatorWrapper _bag;
        /// <summary>
        /// Set by OnClick and OpenAll. ShowBox clears it after each use so one tap is never counted
        /// twice.
        /// </summary>
        private bool _screenTouched;
        /// <summary>
        /// Written by CountItems: false while counting, true once the target is reached or a
        /// collection item is unknown.
        /// </summary>
        private bool _countFinished;
        /// <summary>
        /// Set by OpenAll and reset at the start of ShowBox. While true, OnClick and OnShowPrizes
        /// are ignored.
        /// </summary>
        private bool _openAll;
        /// <summary>
        /// True from the moment a box opens until the tap-to-continue tween finishes (see Awake).
        /// While true, OpenAll and offer purchases are ignored.
        /// </summary>
        private bool _boxOpening;
        /// <summary>
        /// Reset for each box. Set when the popup or offer tween finishes, and required before any
        /// offer can be bought.
        /// </summary>
        private bool _showFinished;
        /// <summary>
        /// Captured in OnEnable. Every path that speeds up time restores this value.
        /// </summary>
        private float _prevTimeScale;
        /// <summary>
        /// Created once in OnEnable, then only shown or hidden.
        /// </summary>
        private GameObject _boxRender;

        /// <summary>
        /// Inventory is read for every box in ShowBox, so it must be assigned before ShowBox runs.
        /// Collections and Characters are needed for collection gifts.
        /// </summary>
        internal Collections Collections { private get; set; }
        internal ICharacters Characters { private get; set; }
        public IInventory Inventory { private get; set; }

        public override bool IsFullScreen
        {
            get { return true; }
        }
        protected override IEnumerable<UIWidgetContainer> Buttons { get { yield break; } }
        protected override bool HasStandartCameraDisablerBehavior { get { return true; } }

        /// <summary>
        /// Hides the view by setting the alpha of the UIPanel on this GameObject to zero and
        /// turning off the bag camera, without deactivating anything. Requires a UIPanel on the
        /// same GameObject.
        /// </summary>
        public void ToggleTopmost(bool value)
        {
            var temp = gameObject.GetComponent<UIPanel>();
            _bagCamera.enabled = value;
            temp.alpha = value ? 1f : 0f;
        }

        /// <summary>
        /// offers must hold at least three values. Each one is shown with the "x" prefix on the
        /// matching offer label.
        /// </summary>
        public void SetOffers(int[] offers)
        {
            _offerLabels[0].SetText(_countPrefix + offers[0]);
            _offerLabels[1].SetText(_countPrefix + offers[1]);
            _offerLabels[2].SetText(_countPrefix + offers[2]);
        }

        public IEnumerator ShowBox(IEnumerable<BagGift> bags)
        {
            // Restores normal speed in case an earlier run left Time.timeScale raised.
            Time.timeScale = _prevTimeScale;
            // Playing forward, then resetting and disabling, parks the tap-to-open hint at its
            // first frame until a box that needs a tap turns it on.
            _tapToOpenTweener.PlayForward();
            _tapToOpenTweener.ResetToBeginning();
            _tapToOpenTweener.enabled = false;
            _tapToContinueTweener.ResetToBeginning();
            _tapToContinueTweener.gameObject.SetActive(false);
            _openAll = false;
            _boxRender.SetActive(true);
            _popupShow.Stop(true);
            _offerShow.Stop(true);
            // Materialised once, so the count and indexed access below do not enumerate the source
            // again.
            var bagList = bags.ToList();
            _remainingBoxesCount.SetText(_countPrefix + bagList.Count);

            if (_bag != null)
                DestroyImmediate(_bag.gameObject);
            // The stack of unopened boxes appears only when there are more than three boxes in
            // total.
            if (bagList.Count > 3)
            {
                _unopenedBoxes.SetActive(true);
                _unopenedShow.PlayForward();
            }
            else
            {
                _unopenedBoxes.SetActive(false);
            }

            for (int i = 0; i < bagList.Count; i++)
            {
                _boxOpening = false;
                _showFinished = false;
                var bag = bagList[i];
                // The stack stays while at least four boxes remain, counting the current one. With
                // 5 boxes, i = 0 and i = 1 keep it, and i = 2 hides it.
                if (bagList.Count - i >= 4)
                    _unopenedShow.PlayForward();
                else
                    _unopenedBoxes.SetActive(false);
                // The defaults fit the mystery boxes. Cups hide the prize button and offers and
                // show their item only after the appear animation. NoBox and the medal box open
                // without waiting for a tap, and the medal box also hides the money panel.
                var showPrizes = true;
                var showOffers = true;
                var enableItemAfterAppear = false;
                var autoOpen = false;
                var showMoneyPanel = true;
                switch (bag.Prefab)
                {
                    case BagOpeningView.MysteryBoxName:
                        _mysteryBoxType = TMysteryBoxType.MysteryBox;
                        break;

                    case BagOpeningView.MysteryBoxGoldName:
                        _mysteryBoxType = TMysteryBoxType.MysteryBoxGold;
                        break;

                    case BagOpeningView.MiniMysteryBoxName:
                        _mysteryBoxType = TMysteryBoxType.MiniMysteryBox;
                        break;

                    case BagOpeningView.CupSilverName:
                        _mysteryBoxType = TMysteryBoxType.CupSilver;
                        showPrizes = false;
                        showOffers = false;
                        enableItemAfterAppear = true;
                        break;

                    case BagOpeningView.CupGoldName:
                        _mysteryBoxType = TMysteryBoxType.CupGold;
                        showPrizes = false;
                        showOffers = false;
                        enableItemAfterAppear = true;
                        break;

                    case BagOpeningView.CupPremierName:
                        _mysteryBoxType = TMysteryBoxType.CupPremier;
                        showPrizes = false;
                        showOffers = false;
                        enableItemAfterAppear = true;
                        break;

                    case BagOpeningView.NoBoxName:
                        _mysteryBoxType = TMysteryBoxType.NoBox;
                        showPrizes = false;
                        showOffers = false;
                        autoOpen = true;
                        break;

                    case BagOpeningView.MedalBoxName:
                        _mysteryBoxType = TMysteryBoxType.MedalBox;
                        showPrizes = false;
                        showOffers = false;
                        showMoneyPanel = false;
                        autoOpen = true;
                        break;
                }
                _viewPrizesButton.SetActive(showPrizes);
                MoneyPanelView.gameObject.SetActive(showMoneyPanel);

                _screenTouched = false;
                _tapToContinueTweener.gameObject.SetActive(false);
                _titleShow.gameObject.SetActive(false);
                if (!autoOpen)
                    _tapToOpenTweener.PlayForward();

                // SpawnBox must run first because MakePremium and the item spawn below both use
                // the new _bag.
                SpawnBox(bag.Prefab);
                bool isPremier = _mysteryBoxType == TMysteryBoxType.CupPremier;
                if (isPremier)
                    _bag.MakePremium();

                // Besides choosing the item prefab, ResolveBag sets the text and colour of
                // _itemName.
                BoxItemPrefab prefab = ResolveBag(bag);
                _boxItemSpawner.Spawn(prefab, _bag.ItemMountPoint);
                if (enableItemAfterAppear)
                    StartCoroutine(EnableItemAfterAppear());
                // Read before GiftsReceived is called for this box. CountItems starts its count
                // from this value.
                var startCount = Inventory.GetCollectionItemsCount(bag.Name);

                // Auto-open boxes still yield once, so the spawned box gets a frame before it
                // opens.
                if (!autoOpen)
                {
                    while (!_screenTouched)
                        yield return null;
                } else
                    yield return null;
                if (bagList.Count - i >= 4)
                    _unopenedShow.PlayReverse();
                if (isPremier)
                    _bag.DePremium();
                _screenTouched = false;
                // Open-all path. bagsLeft includes the current box: with 6 boxes and open-all
                // pressed at i = 2, GetRange(2, 4) covers boxes 2 to 5.
                if (_openAll)
                {
                    var bagsLeft = bagList.GetRange(i, bagList.Count - i);
                    _bag.Open(false);

                    var additionals = GiftsReceived(bagsLeft);
                    // Returns how many grid items were created. That count is what
                    // AnimateGridItems animates and waits for.
                    var count = ResolveAllBags(bagsLeft);

                    yield return new WaitForSeconds(_popupDelay);
                    _popupShow.PlayForward();
                    _giftScrollview.ResetPosition();

                    // Offers play on their own timer only when there are no extra routines.
                    // Otherwise they play after those routines have run.
                    if (showOffers && !additionals.Any())
                    {
                        StartCoroutine(DelayedAction(_offerDelay, () => {
                            _offerShow.PlayForward();
                        }));
                    }
                    // The flag is set from the last item's ItemShow onFinished, or at once when
                    // the grid is empty.
                    var animationFinished = false;
                    AnimateGridItems(count, () => { animationFinished = true; });
                    while (!animationFinished)
                        yield return null;

                    DestroyImmediate(_bag.gameObject);

                    yield return new WaitForSeconds(1f);
                    // Each extra routine is stepped to its end, one frame at a time, before the
                    // next one starts.
                    if (additionals.Any())
                    {
                        foreach (var additionalRoutine in additionals)
                            while (additionalRoutine.MoveNext())
                                yield return null;
                        if (showOffers)
                            _offerShow.PlayForward();
                    }
                    _screenTouched = false;
                    // Ends ShowBox entirely: the per-box loop does not continue, and GiftsFinished
                    // is not dispatched on this path.
                    yield break;
                }

                IEnumerator additional = null;
                if (GiftsReceived != null)
                    additional = GiftsReceived(new[] { bag }).FirstOrDefault();

                // From here OpenAll and offer purchases are ignored, until the tap-to-continue
                // tween finishes.
                _boxOpening = true;
                yield return null;
                // Boxes still unopened after this one. With 5 boxes, i = 0 gives 4. The label
                // changes one second later.
                var left = bagList.Count - i - 1;
                StartCoroutine(DelayedAction(1f, () => _remainingBoxesCount.SetText(_countPrefix + left)));
                if (!autoOpen)
                    _tapToOpenTweener.PlayReverse();
                _bag.Open(false);
                yield return null;
                // StartCoroutine runs CountItems up to its first yield straight away, so
                // _countFinished is already false when the loop below first reads it.
                ShowTitle(bag, startCount);

                var isLastBag = i == bagList.Count - 1;
                // For the last box with no extra routine, offers come in on a timer. With an extra
                // routine, they are shown inside the loop below.
                if (showOffers && isLastBag && additional == null)
                {
                    StartCoroutine(DelayedAction(_offerDelay, () => {
                        _offerShow.PlayForward();
                    }));
                }
                // Makes sure the finish work (extra routine, offers, hint) runs once per box.
                var once = false;

                // A tap during counting speeds time up. When counting ends, time is restored, any
                // extra routine runs and the continue hint appears. A tap after counting leaves
                // the loop.
                while (true)
                {
                    if (_screenTouched && !_countFinished)
                    {
                        // The tap is consumed here, so it does not also count as the continue tap.
                        _screenTouched = false;
                        Time.timeScale = _tappingSpeedUpFactor;
                    }

                    if (!_screenTouched && _countFinished && !once)
                    {
                        Time.timeScale = _prevTimeScale;
                        if (additional != null)
                        {
                            yield return new WaitForSeconds(1f);
                            _screenTouched = false;
                            if (showOffers && isLastBag)
                                _offerShow.PlayForward();
                            while (additional.MoveNext())
                                yield return null;

                            _screenTouched = false;
                            // For a box that is not the last, the loop is left straight after the
                            // extra routine, with no continue hint and no tap.
                            if (!isLastBag)
                                break;
                        }
                        _tapToContinueTweener.gameObject.SetActive(true);
                        _tapToContinueTweener.ResetToBeginning();
                        _tapToContinueTweener.PlayForward();
                        once = true;
                    }

                    if (_screenTouched && _countFinished)
                        break;

                    yield return null;
                }
                // Reached on every exit from the loop, so a sped-up clock never carries over to
                // the next box.
                Time.timeScale = _prevTimeScale;

                _screenTouched = false;
                GiftTouched.Dispatch();
                DestroyImmediate(_bag.gameObject);
            }
            GiftsFinished.Dispatch(true);
        }

        /// <summary>
        /// Assumes the first count children of the grid are the items just built by ResolveAllBags.
        /// Each needs an ItemShow play tween. The tweens start at staggered times, and onComplete
        /// is attached to the last one. When count is zero, onComplete is called immediately.
        /// </summary>
        private void AnimateGridItems(int count, EventDelegate.Callback onComplete)
        {
            var items = _giftGrid.GetChildList();
            if (count == 0)
                onComplete();
            for (int i = 0; i < count; i++)
            {
                var tween = GetPlayTweenByName(items[i].gameObject, "ItemShow");
                if (i == count - 1)
                    tween.onFinished.Add(new EventDelegate(onComplete));
                StartCoroutine(DelayedAction(_popupDelay + (i + 1) * _perItemDelay, () =>
                {
                    tween.PlayForward();
                }));
            }
        }

        /// <summary>
        /// Ends the sequence with GiftsFinished(false).
        /// </summary>
        public void OnMassBuyClose()
        {
            GiftsFinished.Dispatch(false);
        }

        /// <summary>
        /// Uses Time.time, so the delay stretches or shrinks with Time.timeScale. A delay of zero
        /// or less runs the action inside the StartCoroutine call itself.
        /// </summary>
        private IEnumerator DelayedAction(float delay, Action action)
        {
            var end = Time.time + delay;
            while (Time.time < end)
                yield return null;
            action();
        }

        /// <summary>
        /// Rebuilds the gift grid for open-all and returns the number of items placed in it. Gifts
        /// with the same Name are merged into copies, leaving the source counts unchanged. For
        /// example, Money 100, Money 50 and Toot 2 become Money 150 and Toot 2, giving two items.
        /// </summary>
        private int ResolveAllBags(IEnumerable<BagGift> bags)
        {
            var childs = _giftGrid.transform.childCount;
            // Always removing child 0 works because DestroyImmediate detaches it at once, so the
            // next child moves to index 0. The count was taken before the loop.
            for (int i = 0; i < childs; i++)
            {
                DestroyImmediate(_giftGrid.transform.GetChild(0).gameObject);
            }

            var linkedBags = new List<BagGift>();
            foreach (var bagGift in bags)
            {
                var existingBag = linkedBags.Find(gift => gift.Name == bagGift.Name);
                if (existingBag != null)
                    existingBag.Count += bagGift.Count;
                else
                    linkedBags.Add(new BagGift
                    {
                        Name = bagGift.Name,
                        Count = bagGift.Count,
                        Gift = bagGift.Gift,
                        BagName = bagGift.BagName,
                        CountColor = bagGift.CountColor,
                        NameColor = bagGift.NameColor
                    });
                // Called for every original gift, so the coin and whistle totals on the panel add
                // up per gift.
                UpdateMoneyPanel(bagGift);
            }
            var itemsCount = 0;
            foreach (var bagGift in linkedBags)
            {
                GameObject item = null;
                switch (bagGift.Gift)
                {
                    case BagGiftType.Money:
                        item = Instantiate(_bagCoins);
                        item.FindChild("Count_Curency").GetComponent<UILabel>().SetText(bagGift.Count);
                        break;
                    // Scorebonus and Headstart gifts, and any type without a case such as Medal,
                    // create no item and are not counted.
                    case BagGiftType.Scorebonus:
                        break;
                    case BagGiftType.Headstart:
                        break;
                    case BagGiftType.Toot:
                        item = Instantiate(_bagWhistles);
                        item.FindChild("Count_Curency").GetComponent<UILabel>().SetText(bagGift.Count);
                        break;
                    case BagGiftType.Shield:
                        item = Instantiate(_bagShields);
                        item.FindChild("Count").GetComponent<UILabel>().SetText(bagGift.Count);
                        break;
                    case BagGiftType.Collection:
                        var collectionItem = Collections.GetItem(bagGift.Name);
                        var collection = Collections.GetItemCollection(bagGift.Name);
                        var currentItems = Inventory.GetCollectionItemsCount(bagGift.Name);
                        var needed = Collections.GetNeededItemCount(bagGift.Name);
                        // Shirt items show owned and needed counts ("current/needed") instead of
                        // the gift count, plus the player number and the character name.
                        if (bagGift.Name.StartsWith("Tshirt"))
                        {
                            var name = Characters.GetNameByUniformUnlockValue(collection.Id);
                            item = Instantiate(_bagShirt);
                            item.FindChild("Count_Tshirts").GetComponent<UILabel>()
                                .SetText(string.Format("{0}/{1}", currentItems, needed));
                            item.FindChild("Tshirt").FindChild("PlayerNumber").GetComponent<UILabel>()
                                .SetText(collectionItem.AdditionalInfo);
                            item.FindChild("ItemName_Tshirts")
                                .GetComponent<UILabel>().SetText(Localization.Get(name));
                        }
                        else
                        {
                            item = Instantiate(_bagCollection);
                            item.FindChild("Count").GetComponent<UILabel>().SetText(bagGift.Count);
                            item.FindChild("ItemName").GetComponent<UILabel>().SetText(Localization.Get(collectionItem.NameKey));
                            item.FindChild("Icon").GetComponent<UISprite>().spriteName = collectionItem.SpriteName;
                        }
                        break;
                    case BagGiftType.SuperKick:
                        item = Instantiate(_bagSuperkick);
                        item.FindChild("Count").GetComponent<UILabel>().SetText(bagGift.Count);
                        break;
                    case BagGiftType.ScoreMultiplierX5:
                        item = Instantiate(_bagHeadstart);
                        item.FindChild("Count").GetComponent<UILabel>().SetText(bagGift.Count);
                        break;
                }
                // Each item is parented to the grid with its transform reset and scrolls with the
                // gift scroll view. Its ItemShow tween is stopped so that it waits for
                // AnimateGridItems.
                if (item != null)
                {
                    item.transform.parent = _giftGrid.transform;
                    item.transform.localPosition = Vector3.zero;
                    item.transform.localScale = Vector3.one;
                    item.GetComponent<UIDragScrollView>().scrollView = _giftScrollview;

                    GetPlayTweenByName(item, "ItemShow").Stop(true);
                    itemsCount++;
                }
            }
            _giftGrid.Reposition();
            _giftScrollview.ResetPosition();

            return itemsCount;
        }

        /// <summary>
        /// Returns the first UIPlayTween on the object whose group name matches, or null if none
        /// does.
        /// </summary>
        private UIPlayTween GetPlayTweenByName(GameObject item, string groupName)
        {
            return item.GetComponents<UIPlayTween>().FirstOrDefault(tween => tween.tweenGroupName == groupName);
        }

        /// <summary>
        /// Returns the prefab for the box item and sets the _itemName label as a side effect. A
        /// collection gift whose item is unknown returns GetPrefab's result and leaves the label
        /// unchanged.
        /// </summary>
        private BoxItemPrefab ResolveBag(BagGift bag)
        {
            var prefab = GetPrefab(bag);
            if (bag.Gift == BagGiftType.Collection) {
                var item = Collections.GetItem(bag.Name);
                if (item == null) {
                    return prefab;
                }
				
                prefab = GetPrefab(bag);
                var collection = Collections.GetItemCollection(item.Id);
                // On character-unlock collections, only the child renderer named "Number" plus
                // AdditionalInfo is left active. With AdditionalInfo "7", Number7 is turned on and
                // Number3 is turned off. Other renderers are not touched.
                if (collection.ForCharacterUnlock) {
                    var num = item.AdditionalInfo;
                    prefab.GetComponentsInChildren<MeshRenderer>(true).ForEach(m =>
                    {
                        if (m.name == "Number" + num)
                            m.gameObject.SetActive(true);
                        else if (m.name.StartsWith("Number"))
                            m.gameObject.SetActive(false);
                    });

                    var name = Characters.GetNameByUniformUnlockValue(collection.Id);
                    _itemName.color = bag.NameColor;
                    _itemName.SetText(Localization.Get(name));
                }
                else {
                    _itemName.color = bag.NameColor;
                    _itemName.SetText(Localization.Get(item.NameKey));
				}
			} else if (bag.Gift == BagGiftType.Medal) {
				_itemName.color = bag.NameColor;
				_itemName.SetText(Localization.Get(bag.TitleStrid));
			}
			else {
				// Gift names outside the five cases below show the literal text "Unknown".
				var name = "Unknown";
                switch (bag.Name) {
                    case "Money":
                        name = Localization.Get("GET_COINS_HEADER");
                        break;

                    case "Shield":
                        name = Localization.Get("SHIELD_USE");
                        break;

                    case "ScoreMultiplierX5":
                        name = Localization.Get("SCORE_BOOTS_STARTER");
                        break;

                    case "SuperKick":
                        name = Localization.Get("SUPERMAN_STARTER");
                        break;

                    case "Toot":
                        name = Localization.Get("GET_TOOTS_HEADER");
                        break;
                }
                _itemName.color = bag.NameColor;
                _itemName.SetText(name);
			}
			return prefab;
		}

        /// <summary>
        /// Ignored while a box is opening or open-all is already on. Setting _screenTouched
        /// releases ShowBox's wait for a tap, and _openAll then sends it into the merged-grid path.
        /// </summary>
        public void OpenAll()
        {
            if (_boxOpening || _openAll)
                return;
            OnOpenAll();
            _boxRender.SetActive(true);
            _unopenedShow.PlayReverse();
            _openAll = true;
            _screenTouched = true;
        }

        /// <summary>
        /// Each purchase needs the popup or offer tween to have finished and no box opening.
        /// Indexes 0 to 2 match the order of _offerLabels.
        /// </summary>
        public void BuyFirstOffer()
        {
            if (_boxOpening || !_showFinished)
                return;
            BuyMoreBags.Dispatch(0);
        }
        public void BuySecondOffer()
        {
            if (_boxOpening || !_showFinished)
                return;
            BuyMoreBags.Dispatch(1);
        }
        public void BuyThirdOffer()
        {
            if (_boxOpening || !_showFinished)
                return;
            BuyMoreBags.Dispatch(2);
        }

        /// <summary>
        /// Returns null when nothing matches. For collections, the first prefab in array order
        /// whose name is contained in the item's PrefabName wins.
        /// </summary>
        private BoxItemPrefab GetPrefab(BagGift bag)
        {
            if (bag.Gift == BagGiftType.Collection)
            {
                var item = Collections.GetItem(bag.Name);
                if (item == null)
                    return null;

                var result = Array.Find(_collectionPrefabs, p => item.PrefabName.Contains(p.name));
                return result == null ? null : result;
            }
            else if (bag.Gift == BagGiftType.Medal)
            {
                var result = Array.Find(_medalPrefabs, p => bag.Name.EqualsIgnoreCase(p.name));
                return result == null ? null : result;
            }
			else
				return Array.Find(_prefabs, entry => entry.name == bag.Name);
		}

        /// <summary>
        /// Hides the item mount point and checks once per frame until layer 0 of the box animator
        /// is in the "appeared" state, then shows the item.
        /// </summary>
        private IEnumerator EnableItemAfterAppear()
        {
            _bag.ItemMountPoint.gameObject.SetActive(false);
            while (!_bag.Animator.GetCurrentAnimatorStateInfo(0).IsName("appeared"))
                yield return null;
            _bag.ItemMountPoint.gameObject.SetActive(true);
        }

        /// <summary>
        /// Taps are ignored in open-all mode so they cannot disturb that path.
        /// </summary>
        public void OnClick()
        {
            if (_openAll)
                return;
            _screenTouched = true;
        }

        /// <summary>
        /// Only the three mystery box kinds dispatch an event. Cups, NoBox and medal boxes do
        /// nothing.
        /// </summary>
        public void OnShowPrizes()
        {
            if (_openAll)
                return;            
            switch (_mysteryBoxType)
            {
                case TMysteryBoxType.MysteryBox:
                    ShowMysteryBoxPrizes.Dispatch();
                    break;

                case TMysteryBoxType.MysteryBoxGold:
                    ShowMysteryBoxGoldPrizes.Dispatch();
                    break;

                case TMysteryBoxType.MiniMysteryBox:
                    ShowMiniBoxPrizes.Dispatch();
                    break;
            }
        }

        private void ShowTitle(BagGift item, int startCount)
        {
            var isMoney = item.Gift == BagGiftType.Money;
            StartCoroutine(CountItems(_itemCount, item, isMoney ? _moneySoundDelay : _keysCountDelay, isMoney ? _moneyCountTime : _keysCountTime, startCount));
        }

        /// <summary>
        /// After the delay, raises a sound event (CountCoins for money, CountWhistles for
        /// everything else) and shows the title. It then counts the label from startCount up to the
        /// target over countTime.
        /// </summary>
        private IEnumerator CountItems(UILabel label, BagGift item, float delay, float countTime, int startCount)
        {
            label.color = item.CountColor;
            _countFinished = false;
            var delayEndTime = Time.time + delay;
            while (Time.time < delayEndTime)
            {
                yield return null;
            }
            if (item.Gift == BagGiftType.Money)
                CountCoins.Dispatch();
            else
                CountWhistles.Dispatch();
            _titleShow.gameObject.SetActive(true);
            _titleShow.PlayForward();

            var curMoney = startCount;
            var maxMoney = 1;
            var targetMoney = item.Count;
            var isCollection = item.Gift == BagGiftType.Collection;
            // A collection counts owned items against the needed total. With startCount 3, Count 2
            // and needed 10, the label runs from "3 / 10" to "5 / 10". It is hidden when one item
            // or fewer is needed.
            if (isCollection)
            {
                if (!Collections.HasItem(item.Name))
                {
                    // An unknown collection item ends the count immediately, skipping the money
                    // panel update and EndCount.
                    _countFinished = true;
                    yield break;
                }
                maxMoney = Collections.GetNeededItemCount(item.Name);
                label.gameObject.SetActive(maxMoney > 1);
                targetMoney += curMoney;
            }
            else if (item.Gift == BagGiftType.Medal)
            {
                label.gameObject.SetActive(false);
            }
            else
            {
                label.gameObject.SetActive(true);
            }

            SetLabelText(label, isCollection, curMoney, maxMoney);
            
            var countEndTime = Time.time + countTime;
            while (Time.time < countEndTime)
            {
                // The per-frame step is floor(deltaTime * Count / countTime). With Count 500,
                // countTime 2 and deltaTime 0.02, that adds 5 per frame. Steps under 1 floor to
                // zero.
                curMoney += Mathf.FloorToInt(Time.deltaTime * (int) item.Count / countTime);
                if (curMoney > targetMoney)
                    curMoney = targetMoney;
                SetLabelText(label, isCollection, curMoney, maxMoney);
                yield return null;
            }
            _countFinished = true;
            // Sets the exact target after the timed loop, covering clamping and floored steps.
            SetLabelText(label, isCollection, targetMoney, maxMoney);
            UpdateMoneyPanel(item);
            EndCount.Dispatch();
        }

        /// <summary>
        /// Collections show "owned / needed". Other gifts show a single number, formatted by
        /// StringDisplay with a space as the separator.
        /// </summary>
        private void SetLabelText(UILabel label, bool isCollection, int first, int second)
        {
            label.SetText(isCollection ? string.Format("{0} / {1}", first, second) : StringDisplay.GetStringWithSeparator(first, " "));
        }

        /// <summary>
        /// Adds money or whistles to the panel's cached values. Other gift types leave both
        /// unchanged. Because Awake turns AutoUpdateValues off, calls like this are how the panel's
        /// values change during the sequence.
        /// </summary>
        private void UpdateMoneyPanel(BagGift item)
        {
            var whistles = MoneyPanelView.CachedWhistles;
            var coins = MoneyPanelView.CachedCoins;
            if (item.Gift == BagGiftType.Money)
                coins += item.Count;
            else if (item.Gift == BagGiftType.Toot)
                whistles += item.Count;
            MoneyPanelView.SetValues(whistles, coins);
        }

        /// <summary>
        /// Stops the show tweens before playing the hide tween for the chosen title, then waits
        /// until that hide tween stops playing.
        /// </summary>
        private IEnumerator HideTitle(TitleType tt)
        {
            _titleShow.Stop(false);
            if (_completeTitleShow != null)
                _completeTitleShow.Stop(false);
            switch (tt)
            {
                case TitleType.NormalTitle:
                    _titleHide.PlayForward();
                    yield return Wait.While(() => _titleHide.IsPlaying());
                    break;
                case TitleType.CompleteTitle:
                    if (_completeTitleHide != null)
                        _completeTitleHide.PlayForward();
                    yield return Wait.While(() => _completeTitleHide.IsPlaying());
                    break;
            }
        }

        private void SpawnBox(string boxPrefab)
        {
            // Passing false to SetParent keeps the prefab's local position, rotation and scale
            // under _bagRoot.
            _bag = Instantiate(_bagPrefabs.Find(bag => bag.name == boxPrefab));
            _bag.transform.SetParent(_bagRoot, false);
        }

        protected override void Awake()
        {
            MoneyPanelView =
                (GameObjectUtils.InstantiatePrefab<MoneyPanelView>(_moneyPanelPrefab, _moneyPanelMountpoint))
                .GetComponent<MoneyPanelView>();
            // AutoUpdateValues is turned off so the panel only shows what UpdateMoneyPanel sets
            // during the counting.
            MoneyPanelView.Owner = this;
            MoneyPanelView.AutoUpdateValues = false;
            MoneyPanelView.HidePlus = true;
            // The mediator registers in the base Awake and reads the money panel made above.
            base.Awake();
            _unopenedShow.Stop(true);
            // Finishing either the popup or the offer tween makes offer purchases possible.
            // Finishing the tap-to-continue tween clears _boxOpening, which re-enables OpenAll and
            // purchases.
            _popupShow.onFinished.Add(new EventDelegate(() => {
                _showFinished = true; 
            }));
            _offerShow.onFinished.Add(new EventDelegate(() => {
                _showFinished = true;
            }));
            _tapToContinueTweener.onFinished.Add(new EventDelegate(() => {
                _boxOpening = false;
            }));
        }

        protected override void EnableButtonsActions(bool enable) { }

        protected override void OnEnable()
        {
            // Captured before anything changes the time scale. OnDisable and ShowBox restore this
            // value.
            _prevTimeScale = Time.timeScale;
            LevelView.EnabledDistortion(false);
            if (_boxRender == null)
                _boxRender = Instantiate(_boxRenderPrefab);
            _boxRender.SetActive(true);
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            // Restores the time scale in case the view closes while a tap had sped it up.
            Time.timeScale = _prevTimeScale;
            base.OnDisable();
            LevelView.EnabledDistortion(true);
            if (_boxRender)
                _boxRender.SetActive(false);
        }
    }
}
