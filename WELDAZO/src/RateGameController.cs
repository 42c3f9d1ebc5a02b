/*
 * Decides whether to show a rate-the-game popup and handles the user's answer. Configure reads the
 * persisted flags and the loadings counter from PlayerPrefs, reads the first-pause count and show
 * probability from the variables config table, builds the store URL, and subscribes to
 * RateGameRequiredSignal, so it has to run before ShowOnGameLoaded. ShowOnGameLoaded counts
 * loadings, passes the don't-remind, reachability and first-pause checks, then shows the popup for
 * certain the first time and afterwards with probability _showRate. The popup's submit, cancel and
 * repeat-show events then update the persisted flags through the property setters.
 */
using System;
using System.Linq;
using RalneVan;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Extensions;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Models.Bonuses;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using WELDAZO.Unity.Build;

public class RateGameController : IConfigurable
{
    private const string ConfigFirstPauseName = "RateGameFirstPauseCount";
    private const string ConfigShowRateName = "RateGameShowRate";

    private const string SaveDontRemindName = "RateGameDontRemind";
    private const string SaveLoadingsCountName = "RateGameLoadingsCount";
    private const string SaveRateFlagName = "RateGameRateFlag";
    private const string SaveFirstTimeShowFlagName = "RateGameFirstTimeShowFlag";

    private const string RateUrlAndroudLocalizationKey = "RCR_RATE_URL_ANDROID";
    private const string RateUrlIos7NewLocalizationKey = "RCR_RATE_URL_IOS_7&NEW";
    private const string InternetConnectionCheckHost = "https://www.google.com/";

    [Inject]
    public StatsSender StatsSender { private get; set; }

    [Inject]
    public RateGameRequiredSignal RateGameSignal { private get; set; }

    private int _firstPause;
    private float _showRate;

    /// <summary>
    /// Set by the first ShowOnGameLoaded call, so later calls on this instance return false without
    /// counting another loading.
    /// </summary>
    private bool _isTriedShowOnGameLoaded;
    /// <summary>
    /// Persisted count of ShowOnGameLoaded runs across sessions, compared against _firstPause.
    /// </summary>
    private int _loadingsCount;
    private bool _isFirstTimeShown;

    /// <summary>
    /// The flag is persisted by key presence: Configure reads it back with HasKey, so the stored 0
    /// carries no meaning and clearing deletes the key. The early return skips redundant
    /// PlayerPrefs writes.
    /// </summary>
    private bool IsFirstTimeShown
    {
        get { return _isFirstTimeShown; }
        set
        {
            if (_isFirstTimeShown == value)
                return;

            _isFirstTimeShown = value;
            if (value)
            {
                UnityEngine.PlayerPrefs.SetInt(SaveFirstTimeShowFlagName, 0);
            }
            else
            {
                UnityEngine.PlayerPrefs.DeleteKey(SaveFirstTimeShowFlagName);
            }
        }
    }

    private bool _dontRemind;

    /// <summary>
    /// Uses the same key-presence persistence as IsFirstTimeShown.
    /// </summary>
    private bool DontRemind
    {
        get { return _dontRemind; }
        set
        {
            if (_dontRemind == value)
                return;

            _dontRemind = value;
            if (value)
            {
                UnityEngine.PlayerPrefs.SetInt(SaveDontRemindName, 0);
            }
            else
            {
                UnityEngine.PlayerPrefs.DeleteKey(SaveDontRemindName);
            }
        }
    }

    private bool _isRated;
    /// <summary>
    /// Uses the same key-presence persistence; once true, OnShowRateGameRequired never opens the
    /// popup.
    /// </summary>
    private bool IsRated
    {
        get { return _isRated; }
        set
        {
            if (_isRated == value)
                return;

            _isRated = value;
            if (value)
            {
                UnityEngine.PlayerPrefs.SetInt(SaveRateFlagName, 0);
            }
            else
            {
                UnityEngine.PlayerPrefs.DeleteKey(SaveRateFlagName);
            }
        }
    }

    private string _rateUrl = string.Empty;

    private RateGameView _view;
    /// <summary>
    /// True means a popup instance is held. Setting true when already showing does nothing, so
    /// repeated requests cannot open a second popup. If ShowPopup returns null, the property stays
    /// false.
    /// </summary>
    private bool IsViewShowing
    {
        get { return _view != null; }
        set
        {
            if (IsViewShowing == value)
                return;

            if (value)
            {
                _view = UIManager.ShowPopup<RateGameView>();
                if (_view != null)
                {
                    _view.Init(DontRemind);
                    _view.Submitted += OnViewSubmited;
                    _view.Canceled += OnViewCanceled;
                    _view.RepeateShowFlagChanged += OnViewRepeateShowFlagChanged;
                }
            }
            else
            {
                // Handlers are removed before hiding, so the hidden view can no longer call back
                // into the controller.
                _view.Submitted -= OnViewSubmited;
                _view.Canceled -= OnViewCanceled;
                _view.RepeateShowFlagChanged -= OnViewRepeateShowFlagChanged;

                UIManager.HidePopup(_view);
                _view = null;
            }
        }
    }

    [Inject]
    public IRootUIViewManager UIManager { private get; set; }

    public override string ToString()
    {
        // The third value is a live reachability check of the check host, run on each call.
        return string.Format("RateGameController: _isTriedShowOnGameLoaded: {0}, DontRemind: {1}, _isRateServiceResponceRecieved: {2}\n_loadingsCount: {3}, _firstPause: {4}, _showRate: {5}",
            _isTriedShowOnGameLoaded, DontRemind, SdkMain.Reachability.IsHostReachable(InternetConnectionCheckHost), _loadingsCount, _firstPause, _showRate.ToString("F2"));
    }

    public void Configure(params IConfigTable[] configTables)
    {
        // Flags come only from key presence. The loadings count defaults to 0 when no value is
        // saved.
        _dontRemind = UnityEngine.PlayerPrefs.HasKey(SaveDontRemindName);
        _isRated = UnityEngine.PlayerPrefs.HasKey(SaveRateFlagName);
        _isFirstTimeShown = UnityEngine.PlayerPrefs.HasKey(SaveFirstTimeShowFlagName);
        _loadingsCount = UnityEngine.PlayerPrefs.HasKey(SaveLoadingsCountName) ? UnityEngine.PlayerPrefs.GetInt(SaveLoadingsCountName) : 0;

        var variablesTable = configTables.OfType<VariablesConfigTable>().FirstOrDefault();
        // Rows are looked up by exact name in their first cell. FindRowIndex gives -1 when none
        // matches.
        var rowIndex = FindRowIndex(variablesTable, ConfigFirstPauseName);
        _firstPause = variablesTable.GetInt(rowIndex);

        rowIndex = FindRowIndex(variablesTable, ConfigShowRateName);
        _showRate = variablesTable.GetFloat(rowIndex);

        // The Android text is a format string that takes the bundle identifier as {0}.
        _rateUrl = string.Format(Localization.Get(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer
                                     ? RateUrlIos7NewLocalizationKey
                                     : RateUrlAndroudLocalizationKey),
                                 BuildInfo.BundleIdentifier);

        // The signal can open the popup outside ShowOnGameLoaded; only the IsRated check applies
        // on that path.
        RateGameSignal.AddListener(OnShowRateGameRequired);
    }

    /// <summary>
    /// Returns true when it requested the popup, even if OnShowRateGameRequired then skips it
    /// because the game is rated. The counter is incremented and saved before any check, so
    /// loadings count even while offline or after "don't remind".
    /// </summary>
    public bool ShowOnGameLoaded()
    {
        if (_isTriedShowOnGameLoaded)
            return false;

        _isTriedShowOnGameLoaded = true;
        UnityEngine.PlayerPrefs.SetInt(SaveLoadingsCountName, ++_loadingsCount);

        if (DontRemind)
            return false;

        if (!SdkMain.Reachability.IsHostReachable(InternetConnectionCheckHost))
            return false;

        // With _firstPause 3, loadings 1 and 2 stop here, and loading 3 is the first that can
        // show.
        if (_loadingsCount < _firstPause)
            return false;

        // The first eligible loading always shows the popup. The persisted flag sends later
        // loadings, including those in later sessions, to the random roll.
        if (!IsFirstTimeShown)
        {
            IsFirstTimeShown = true;
            OnShowRateGameRequired();

            return true;
        }

        // With _showRate 0.25, about one in four eligible loadings shows the popup.
        if (UnityEngine.Random.Range(0f, 1f) < _showRate)
        {
            OnShowRateGameRequired();

            return true;
        }

        return false;
    }

    private void OnShowRateGameRequired()
    {
        if (IsRated)
            return;

        IsViewShowing = true;
    }

    /// <summary>
    /// Copies the rows to a list and returns the index of the first row with at least two cells
    /// whose first cell equals rowName exactly, or -1.
    /// </summary>
    private int FindRowIndex(ConfigTable table, string rowName)
    {
        return table.Rows.ToList()
                        .FindIndex(x => x.Length >= 2 && x[0] == rowName);
    }

    /// <summary>
    /// The view is hidden before the store URL opens. Setting IsRated afterwards persists the flag,
    /// which stops both ShowOnGameLoaded and the signal from showing the popup again.
    /// </summary>
    private void OnViewSubmited()
    {
        StatsSender.OnUserPressedButton("Rate", "RateGame");

        IsViewShowing = false;
        UnityEngine.Application.OpenURL(_rateUrl);
        IsRated = true;
    }

    private void OnViewCanceled()
    {
        IsViewShowing = false;
        StatsSender.OnUserPressedButton("Cancel", "RateGame");
    }

    /// <summary>
    /// The view's repeat-show toggle maps straight onto DontRemind, which writes to PlayerPrefs at
    /// once.
    /// </summary>
    private void OnViewRepeateShowFlagChanged(bool flag)
    {
        DontRemind = flag;
    }
}
