/*
 * Runs a full-screen shop with three tabs: boosts, earn-coins offers and the bank store. Each tab
 * has its own ShopTable grid, and only one grid is shown at a time. A tab change from ShopTabs
 * arrives in OnTabChanged, which records the tab, refills that tab's grid from the last
 * ShopInitParams, swaps the grid in and resets scrolling; Fill then reapplies the last owned
 * quantities. Item clicks come back through OnShopButtonClick and leave as ShopButtonClicked, with
 * the event type chosen by the current tab. Bank-only mode hides the tab bar and, on close,
 * returns to the tab remembered by SwitchToTab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views.Enums;
using WELDAZO.Runner.Views.Params;
using WELDAZO.Unity;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public class ShopView : FocusableUiView
  {
    [SerializeField]
    private GameObject _moneyPanelPrefab;

    [SerializeField]
    private Transform _moneyPanelMountpoint;

    [SerializeField]
    private GameObject _scrollPanel;

    [SerializeField]
    private GameObject _itemSimplePrefab;

    [SerializeField]
    private GameObject _itemWrappablePrefab;

    [SerializeField]
    private GameObject _headerPrefab;

    [SerializeField]
    private ShopTabs _shopTabs;

    [SerializeField]
    private ShopTable _gridBoosts;

    [SerializeField]
    private ShopTable _gridEarnItems;

    [SerializeField]
    private ShopTable _gridStore;

    [SerializeField]
    private UIButton[] _buttons;

    [SerializeField]
    private List<GameObject> _customItems;

    [SerializeField]
    private GameObject _earnCoinsMark;

    private MoneyPanelView _moneyPanel;

    /// <summary>
    /// The last init params are kept so that a tab change can refill its grid without new data from
    /// outside.
    /// </summary>
    private ShopInitParams _shopInitParams;

    /// <summary>
    /// The last owned-quantity data, which Fill reapplies after every refill.
    /// </summary>
    private ShopChangeParams _shopChangeParams;

    private TabState _tab;

    /// <summary>
    /// The tab whose grid SwapGrids last made visible; choosing the same tab again skips the swap.
    /// </summary>
    private TabState _oldTab;

    private ShopTable _currentGrid;

    private UIScrollView _scrollView;

    /// <summary>
    /// The tab that was open when SwitchToTab ran in bank-only mode; OnClose navigates back to it.
    /// </summary>
    private TabState _oldHistoryTab;

    private EarnCoinsVideoState _earnCoinState;

    /// <summary>
    /// While false, OnCancel and OnClose return at once; it is set through CanClose.
    /// </summary>
    private bool _canClose = true;

    public event Action<ShopEventType, int> ShopButtonClicked;

    public event Action ShowFinished;

    public event Action ShowPrizes;

    public event Action ShopTabActivated;

    public event Action BankTabActivated;

    public event Action EarnCoinsTabActivated;

    public override bool IsFullScreen
    {
      get
      {
        return true;
      }
    }

    protected override bool HasStandartCameraDisablerBehavior
    {
      get
      {
        return true;
      }
    }

    protected override IEnumerable<UIWidgetContainer> Buttons
    {
      get
      {
        return _buttons;
      }
    }

    public bool BankOnlyMode { get; set; }

    public TabState Tab
    {
      get
      {
        return _tab;
      }
    }

    public bool EarnCoinsEnabled
    {
      get
      {
        return _shopTabs.EarnCoinsEnabled;
      }
    }

    [Inject]
    public IPowerUpsSettings PowerupsSettings { get; set; }

    [Inject]
    public IProgressManager ProgressManager { get; set; }

    public EarnCoinsVideoState EarnCoinsState
    {
      get
      {
        return _earnCoinState;
      }
      set
      {
        _earnCoinState = value;
        // The setter pushes the state to the earn grid even when that tab is not open;
        // OnTabChanged pushes it again each time the tab opens.
        _gridEarnItems.ChangeEarnCoinsState(_earnCoinState);
      }
    }

    public GameObject ItemSimplePrefab { get { return _itemSimplePrefab; } }
    
    public GameObject ItemWrappablePrefab {  get { return _itemWrappablePrefab; } }

    public GameObject GetCustomPrefab(string prefabName)
    {
      // Matches by GameObject name and returns null, after logging an error, when nothing matches.
      var result = _customItems.FirstOrDefault(go => go.name == prefabName);
      if (result == null)
      {
        Debug.LogError("CustomItem not found = " + prefabName);
      }
      return result;
    }

    public GameObject HeaderPrefab { get { return _headerPrefab; } }

    public IEnumerable<ShopLot> PackLots { get; private set; }

    protected override void Awake()
    {
      // Each grid is set up with the event type it reports and its section headers. The headers
      // are listed in the same order as the lot collections that Fill passes to that grid, for
      // example specials, single-use and then upgrades for boosts.
      _moneyPanel = GameObjectUtils.InstantiatePrefab(_moneyPanelPrefab, _moneyPanelMountpoint)
                                                                  .GetComponent<MoneyPanelView>();

      if (_moneyPanel != null)
      {
        _moneyPanel.Owner = this;
      }

      _gridBoosts.Setup(this, ShopEventType.GetItems, HeaderType.SPECIALS_HEADER, HeaderType.SINGLE_USE_HEADER, HeaderType.UPGRADES_HEADER);
      _gridEarnItems.Setup(this, ShopEventType.EarnItems, HeaderType.EARN_COINS);
      _gridStore.Setup(this, ShopEventType.Store, HeaderType.GET_COINS_HEADER, HeaderType.GET_TOOTS_HEADER);
      _scrollView = _scrollPanel.GetComponent<UIScrollView>();

      base.Awake();
    }

    protected override void Start()
    {
      // The handlers are attached in Start, after Awake has prepared the grids and the scroll view
      // that OnTabChanged uses.
      _shopTabs.TabChanged += OnTabChanged;
      _shopTabs.TabButtonClicked += OnTabButtonClicked;
      base.Start();
    }

    protected override void OnShowFinished()
    {
      _shopTabs.gameObject.SetActive(!BankOnlyMode);
      _moneyPanel.HidePlus = _tab == TabState.Store;
      // The coroutine waits one frame before making the scroll panel visible again and raising
      // ShowFinished.
      StartCoroutine(LazyShowFinished());
      base.OnShowFinished();
    }

    protected override void EnableButtonsActions(bool value)
    {
      // The money panel's plus button is hidden whenever input is off, and always on the Store
      // tab.
      _moneyPanel.HidePlus = !value || _tab == TabState.Store;
      _shopTabs.SetTouchable(value);
      _gridEarnItems.SetTouchable(value);
      _gridBoosts.SetTouchable(value);
      _gridStore.SetTouchable(value);
    }

    public override void OnCancel()
    {
      if (!_canClose)
      {
        return;
      }
      base.OnCancel();
      OnClose();
    }

    IEnumerator LazyShowFinished()
    {
      // OnClose sets the panel alpha to 0, so the panel stays invisible until one frame after the
      // next show finishes.
      yield return null;
      _scrollView.panel.alpha = 1;
      ShowFinished.Dispatch();
    }

    public void OnClose()
    {
      if (!_canClose)
      {
        return;
      }
      ShopButtonClicked.Dispatch(ShopEventType.Close, 0);
      _scrollView.panel.alpha = 0;
      // In bank-only mode the tab bar is moved back to the remembered tab. OnTabChanged is then
      // called directly, so that the grid and _tab match that tab before the mode is cleared.
      if (BankOnlyMode)
      {
        _shopTabs.NavigateTo((int) _oldHistoryTab);
        OnTabChanged((int) _oldHistoryTab);
        _shopTabs.OnToggleComplete();
      }
      _scrollView.ResetPosition();
      BankOnlyMode = false;
    }

    public void OnShopButtonClick(int itemId)
    {
      // With _tab None the event goes out as None and no grid is told. The EarnItems tab also
      // tells no grid.
      var eventType = ShopEventType.None;
      switch (_tab)
      {
        case TabState.GetItems:
          eventType = ShopEventType.GetItems;
          _gridBoosts.OnShopButtonClicked();
          break;

        case TabState.EarnItems:
          eventType = ShopEventType.EarnItems;
	        break;

        case TabState.Store:
          eventType = ShopEventType.Store;
          _gridStore.OnShopButtonClicked();
          break;
      }

      ShopButtonClicked.Dispatch(eventType,itemId);
    }

    public void OnShowPrizes()
    {
      ShowPrizes.Dispatch();
    }

    public void Fill(ShopInitParams initParams, bool reset)
    {
      // With null params, for example when a tab change comes before the first Fill, the grids are
      // left untouched.
      if (initParams == null)
      {
        return;
      }

      PackLots = initParams.PackLots;
      _shopInitParams = initParams;

      // The view is activated while the grids are filled, and its earlier active state is restored
      // at the end.
      var active = NGUITools.GetActive(gameObject);
      NGUITools.SetActive(gameObject, true);

      // Only the current tab's grid is filled, with one collection per section; the other grids
      // keep their contents until their tab is chosen.
      switch (_tab)
      {
        case TabState.EarnItems:
          _gridEarnItems.Fill(new List<ICollection<ShopLot>> { initParams.Offers }, reset);
          break;

        case TabState.GetItems:
          _gridBoosts.Fill(new List<ICollection<ShopLot>> { initParams.BoostSpecs, initParams.BoostSingles, initParams.BoostUpgrades }, reset);
          break;

        case TabState.Store:
          _gridStore.Fill(new List<ICollection<ShopLot>> { initParams.BankGold, initParams.BankToot }, reset);
          break;
      }

      // Passes the stored change params as they are, which is null if SetOwnedQuantities has not
      // been called yet.
      RefillOwnedQuantities(_shopChangeParams);

      if (_tab != TabState.None)
      {
        _shopTabs.OnToggleComplete();
      }

      NGUITools.SetActive(gameObject, active);
    }

    public void SetOwnedQuantities(ShopChangeParams changeParams)
    {
      _shopChangeParams = changeParams;
      RefillOwnedQuantities(changeParams);
    }

    void RefillOwnedQuantities(ShopChangeParams changeParams)
    {
      ShopTable grid = null;
      switch (_tab)
      {
        case TabState.EarnItems:
          grid = _gridEarnItems;
          break;

        case TabState.GetItems:
          grid = _gridBoosts;
          break;

        case TabState.Store:
          grid = _gridStore;
          break;
      }

      // With _tab None the grid stays null. The Unity bool conversion also treats a destroyed grid
      // as missing.
      if (!grid)
      {
        return;
      }

      grid.SetOwnedQuantities(changeParams);
    }

    public void SwitchToTab(int tabNumber)
    {
      // The current tab is remembered only in bank-only mode, for OnClose to return to.
      if (BankOnlyMode)
      {
        _oldHistoryTab = (TabState) _shopTabs.CurrentTab;
      }
      _shopTabs.NavigateTo(tabNumber);
    }

    public void OnTabChanged(int clickedTab)
    {
      // Indices 0, 1 and 2 select GetItems, EarnItems and Store. Any other index leaves _tab as it
      // was but still updates the plus button and the scroll position. _tab is set before Fill, so
      // Fill refills the new tab's grid.
      switch (clickedTab)
      {
        case 0:
          _tab = TabState.GetItems;
          Fill(_shopInitParams, true);
          SwapGrids(_currentGrid, _gridBoosts);
          break;
        case 1:
          _tab = TabState.EarnItems;
          Fill(_shopInitParams, true);
          SwapGrids(_currentGrid, _gridEarnItems);
          _gridEarnItems.ChangeEarnCoinsState(_earnCoinState);
          break;
        case 2:
          _tab = TabState.Store;
          Fill(_shopInitParams, true);
          SwapGrids(_currentGrid, _gridStore);
          break;
      }

      _moneyPanel.HidePlus = _tab == TabState.Store;
      _scrollView.ResetPosition();
    }

    private void OnTabButtonClicked(int clickedTab)
    {
      // Fires on a click of the tab button itself, separately from the grid switch that
      // OnTabChanged performs.
      switch (clickedTab)
      {
        case 0:
          ShopTabActivated.Dispatch();
          break;
        case 1:
          EarnCoinsTabActivated.Dispatch();
          break;
        case 2:
          BankTabActivated.Dispatch();
          break;
      }
    }

    private void SwapGrids(ShopTable oldGrid, ShopTable newGrid)
    {
      // Compares against the tab last swapped in. _oldTab starts as None, so the first change
      // always swaps, and at that point oldGrid is still null.
      if (_tab == _oldTab)
      {
        return;
      }

      if (oldGrid != null)
      {
        oldGrid.gameObject.SetActive(false);
      }
      newGrid.OnPreviousTabHidden();
      _currentGrid = newGrid;
      _oldTab = _tab;
      newGrid.gameObject.SetActive(true);
      
      _shopTabs.OnToggleComplete();
    }

    public void Reset()
    {
      _scrollView.ResetPosition();
    }

    public void EarnCoinsMarkEnable(bool value)
    {
      _earnCoinsMark.SetActive(value);
    }

    [ContextMenu("Disable Earn Coins")]
    public void DisableEarnCoinsButton()
    {
      _shopTabs.DisableEarnCoinsButton();
    }

    [ContextMenu("Enable Earn Coins")]
    public void EnableEarnCoinsButton()
    {
      _shopTabs.EnableEarnCoinsButton();
    }

    public void CanClose(bool canClose)
    {
      _canClose = canClose;
      // The plus button is shown again regardless of the tab, and the money panel accepts touches
      // only when closing is allowed.
      _moneyPanel.HidePlus = false;
      _moneyPanel.SetTouchable(canClose);
    }

    /// <summary>
    /// The tabs by index, as SwitchToTab and OnTabChanged take them; Inventory is the bank.
    /// </summary>
    public enum DisplayingTabs
    {
      GetItems,

      EarnItems,

      Inventory
    }

    /// <summary>
    /// None is the value before the first tab change; OnShopButtonClick and RefillOwnedQuantities
    /// do nothing grid-related for it.
    /// </summary>
    public enum TabState
    {
      None,

      GetItems,

      EarnItems,

      Store
    
    }
  }
}
