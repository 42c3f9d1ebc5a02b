/*
 * Shows common awards and collection awards in two tables, plus a money panel and, when logged
 * out, a login button in each table. Fill creates or refreshes one pooled item view per award id
 * and counts, per table, the awards whose received level exceeds their unlocked reward level,
 * which drives that tab's marker. UpdateAward later refreshes a single award and lowers the
 * matching count, so it relies on Fill having run first. Button clicks are forwarded through the
 * Login, ShareReward and TryReceiveReward events.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity;
using WELDAZO.Unity.ObjectPool;
using UnityEngine;

namespace WELDAZO.Runner.Views {

  internal class AwardsView : FocusableUiView {

    #region Serialized Fields

    [SerializeField]
    private UITable _achievTable;

    [SerializeField]
    private GameObject _awardPrefab;

    [SerializeField]
    private UITable _collectTable;

    [SerializeField]
    private GameObject _loginFBBtnPrefab;

    [SerializeField]
    private Transform _moneyPanelMountpoint;

    [SerializeField]
    private GameObject _moneyPanelPrefab;

    [SerializeField]
    private UIScrollView[] _scrollViews;

    [SerializeField]
    private UIToggle[] _tabToggles;

    [SerializeField]
    private GameObject _commonAwardsMark;

    [SerializeField]
    private GameObject _collectionAwardsMark;

    #endregion

    #region Member Variables

    /// <summary>
    /// Reset and recounted by Fill, lowered by one per UpdateAward on a common award; any value
    /// above zero shows _commonAwardsMark.
    /// </summary>
    private int _unlockedCommonAwardsCount;

    private int _unlockedCollectionAwardsCount;

    #endregion

    public event Action Login;

    public event Action<String> ShareReward;

    /// <summary>
    /// Carries the award id from an item view's receive button; ShareReward does the same for its
    /// share button.
    /// </summary>
    public event Action<String> TryReceiveReward;

    public override Boolean IsFullScreen {
      get {
        return true;
      }
    }

    protected override Boolean HasStandartCameraDisablerBehavior {
      get {
        return true;
      }
    }

    public void Fill(IEnumerable<CommonAward> commonAwards,
                     IEnumerable<CollectAward> collectAwards,
                     Dictionary<String, AwardProgressData> awardProgress,
                     Dictionary<String, Tuple<List<CollectionItem>, Dictionary<String, Int32>>> collectionsInfo,
                     Boolean loggedIn) {

      Debug.LogWarning("AwardsView.Fill, fbLogin: " + loggedIn);

      // Both login buttons are popped from the pool and wired only on the first logged-out Fill;
      // later calls just toggle their visibility, so the click listener is added once.
      if (!loggedIn) {
        if (!_loginBtns[0]) {
          _loginBtns[0] = PoolManagerSingleton.Pop(_loginFBBtnPrefab,
                                                   Vector3.zero,
                                                   _achievTable.transform).Instance;
          _loginBtns[1] = PoolManagerSingleton.Pop(_loginFBBtnPrefab,
                                                   Vector3.zero,
                                                   _collectTable.transform).Instance;
          foreach (var loginBtn in _loginBtns) {
            loginBtn.GetComponentsInChildren<UIButton>(true)[0].onClick
                    .Add(new EventDelegate(() => Login.Dispatch()));
          }
        } else {
          _loginBtns[0].SetActive(true);
          _loginBtns[1].SetActive(true);
        }
      } else {
        if (_loginBtns[0]) {
          _loginBtns[0].SetActive(false);
          _loginBtns[1].SetActive(false);
        }
      }

      _unlockedCommonAwardsCount = 0;
      foreach (var commonAward in commonAwards) {
        var item = GetItemView(commonAward, _achievTable.transform);
        var progress = new AwardProgressData();
        if (awardProgress.ContainsKey(commonAward.Id)) {
          progress = awardProgress[commonAward.Id];
        }

        item.FillCommon(commonAward, progress, loggedIn);
        // RecievedLevel 3 against UnlockedRewardLevel 2 counts toward the mark; equal levels do
        // not.
        if (progress.RecievedLevel > progress.UnlockedRewardLevel) {
          _unlockedCommonAwardsCount++;
        }
      }

      _commonAwardsMark.SetActive(_unlockedCommonAwardsCount > 0);
      _achievTable.repositionNow = true;

      _unlockedCollectionAwardsCount = 0;
      foreach (var collectAward in collectAwards) {
        var progress = new AwardProgressData();
        if (awardProgress.ContainsKey(collectAward.Id)) {
          progress = awardProgress[collectAward.Id];
        }

        var item = GetItemView(collectAward, _collectTable.transform);
        // This indexer throws if collectionsInfo lacks the award's CollectionId, unlike the
        // progress lookup above.
        item.FillCollect(collectAward, progress, collectionsInfo[collectAward.CollectionId], loggedIn);
        if (progress.RecievedLevel > progress.UnlockedRewardLevel) {
          _unlockedCollectionAwardsCount++;
        }
      }
      _collectionAwardsMark.SetActive(_unlockedCollectionAwardsCount > 0);
      _collectTable.repositionNow = true;
    }

    /// <summary>
    /// Picks the fill method by the award's runtime type; anything not a CommonAward is treated as
    /// a CollectAward, and only that path uses colInfo.
    /// </summary>
    public void UpdateAward(Award award,
                            AwardProgressData progress,
                            Boolean loggedIn,
                            Tuple<List<CollectionItem>, Dictionary<String, Int32>>
                              colInfo = null) {

      var view = GetItemView(award, _achievTable.transform);
      if (award is CommonAward) {
        view.FillCommon(award as CommonAward, progress, loggedIn);
        // Pre-decrements, so a count of 1 turns the mark off; the count drops on every call,
        // whatever the new progress is.
        _commonAwardsMark.SetActive(--_unlockedCommonAwardsCount > 0);

      } else {
        view.FillCollect(award as CollectAward, progress, colInfo, loggedIn);
        _collectionAwardsMark.SetActive(--_unlockedCollectionAwardsCount > 0);
      }
    }

    protected override IEnumerable<UIWidgetContainer> Buttons {
      get {
        return Enumerable.Empty<UIWidgetContainer>();
      }
    }

    protected override void Awake() {
      base.Awake();
      // Only the first toggle is listened to; OnTabToggled reads its value to choose which scroll
      // view to reset.
      _tabToggles[0].onChange.Add(new EventDelegate(OnTabToggled));

      _moneyPanel = _moneyPanelPrefab.InstantiatePrefab(_moneyPanelMountpoint)
                                     .GetComponent<MoneyPanelView>();
      if (_moneyPanel == null) { return; }
      _moneyPanel.Owner = this;
      _moneyPanel.HidePlus = false;
    }

    protected override void EnableButtonsActions(Boolean enable) { }

    protected override void OnEnable() {
      base.OnEnable();
      // Runs the reset on later frames rather than inside OnEnable.
      StartCoroutine(ResetScrollView());
    }

    /// <summary>
    /// Returns the view cached under award.Id, or pops a new one under root, caches it and
    /// subscribes its buttons; handlers are attached only on creation, so repeated Fill calls never
    /// duplicate them, and root matters only on the first call per id.
    /// </summary>
    private AwardItemView GetItemView(Award award, Transform root) {
      AwardItemView item;

      if (_instantiatedItems.ContainsKey(award.Id)) {
        item = _instantiatedItems[award.Id];
      } else {
        var obj = PoolManagerSingleton.Pop(_awardPrefab,
                                           Vector3.zero,
                                           root);
        item = obj.Instance.GetComponent<AwardItemView>();
        _instantiatedItems.Add(award.Id, item);
        item.BtnReceiveClicked += id => TryReceiveReward.Dispatch(id);
        item.BtnShareClicked += id => ShareReward.Dispatch(id);
      }

      return item;
    }

    private void OnTabToggled() {
      if (_tabToggles[0].value) {
        _scrollViews[0].ResetPosition();
      } else {
        _scrollViews[1].ResetPosition();
      }
    }

    /// <summary>
    /// With the first tab active, both scroll views are reset one frame after enabling and the
    /// second is deactivated a frame later; otherwise only the second view is reset.
    /// </summary>
    private IEnumerator ResetScrollView() {
      yield return null;
      if (_tabToggles[0].value) {
        _scrollViews[1].ResetPosition();
      }
      OnTabToggled();
      yield return null;
      if (_tabToggles[0].value) {
        _scrollViews[1].gameObject.SetActive(false);
      }
    }

    private Dictionary<String, AwardItemView> _instantiatedItems =
      new Dictionary<String, AwardItemView>();

    private MoneyPanelView _moneyPanel;

    /// <summary>
    /// Index 0 sits in the achievements table, index 1 in the collection table; both stay null
    /// until the first logged-out Fill.
    /// </summary>
    private GameObject[] _loginBtns = new GameObject[2];
  }
}
