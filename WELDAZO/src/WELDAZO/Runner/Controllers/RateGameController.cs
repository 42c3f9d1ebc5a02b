/*
 * Decides when to show a rate-the-game popup and handles the player's answer to it. Configure must
 * run first: it loads persisted flags and the load counter from PlayerPrefs, reads the pause count
 * and show rate from a variables config table, builds the store URL and subscribes to
 * RateGameRequiredSignal. ShowOnGameLoaded and the signal both lead to OnShowRateGameRequired,
 * which opens the view unless the game is already rated. The view's events then hide it, record
 * stats, and update the persisted flags.
 */
using UnityEngine;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Stats;
using System.Linq;
using WELDAZO.Unity.Build;

namespace WELDAZO.Runner.Controllers
{
    public class RateGameController : IConfigurable
    {
        const string ConfigFirstPauseName = "RateGameFirstPauseCount";
        const string ConfigShowRateName = "RateGameShowRate";

        /// <summary>
        /// PlayerPrefs keys; for the three flags only the key's presence matters, and the stored
        /// value is irrelevant.
        /// </summary>
        const string SaveDontRemindName = "RateGameDontRemind";
        const string SaveLoadingsCountName = "RateGameLoadingsCount";
        const string SaveRateFlagName = "RateGameRateFlag";
        const string SaveFirstTimeShowFlagName = "RateGameFirstTimeShowFlag";

        const string RateUrlAndroudLocalizationKey = "RCR_RATE_URL_ANDROID";
        const string RateUrlIos7NewLocalizationKey = "RCR_RATE_URL_IOS_7&NEW";

        /// <summary>
        /// _firstPause is the load count needed before any popup; _showRate is the chance of
        /// showing on later qualifying loads.
        /// </summary>
        int _firstPause = 0;
        float _showRate = 0;

        /// <summary>
        /// Makes ShowOnGameLoaded act at most once per controller instance.
        /// </summary>
        bool _isTriedShowOnGameLoaded = false;

        string _rateUrl = string.Empty;

        int _loadingsCount = 0;

        bool _isFirstTimeShown = false;
        /// <summary>
        /// Writes through to PlayerPrefs: true stores the key and false deletes it, matching the
        /// HasKey reads in Configure. DontRemind and IsRated follow the same pattern.
        /// </summary>
        bool IsFirstTimeShown
        {
            get { return _isFirstTimeShown; }
            set
            {
                if (_isFirstTimeShown == value)
                    return;

                _isFirstTimeShown = value;

                if (value)
                    PlayerPrefs.SetInt(SaveFirstTimeShowFlagName, 0);
                else
                    PlayerPrefs.DeleteKey(SaveFirstTimeShowFlagName);
            }
        }

        bool _dontRemind = false;
        bool DontRemind
        {
            get { return _dontRemind; }
            set
            {
                if (_dontRemind == value)
                    return;

                _dontRemind = value;

                if (value)
                    PlayerPrefs.SetInt(SaveDontRemindName, 0);
                else
                    PlayerPrefs.DeleteKey(SaveDontRemindName);
            }
        }

        bool _isRated = false;
        bool IsRated
        {
            get { return _isRated; }
            set
            {
                if (_isRated == value)
                    return;

                _isRated = value;

                if (value)
                    PlayerPrefs.SetInt(SaveRateFlagName, 0);
                else
                    PlayerPrefs.DeleteKey(SaveRateFlagName);
            }
        }

        RateGameView _view;
        /// <summary>
        /// Showing is derived from _view being non-null, so a null result from ShowPopup leaves it
        /// false. Hiding unsubscribes before clearing _view, so a later show does not stack
        /// duplicate handlers.
        /// </summary>
        bool IsViewShowing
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
                    _view.Submitted -= OnViewSubmited;
                    _view.Canceled -= OnViewCanceled;
                    _view.RepeateShowFlagChanged -= OnViewRepeateShowFlagChanged;

                    UIManager.HidePopup(_view);

                    _view = null;
                }
            }
        }

        [Inject]
        public RateGameRequiredSignal RateGameSignal { private get; set; }

        [Inject]
        public IRootUIViewManager UIManager { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        public override string ToString()
        {
            return string.Format(
                "RateGameController: " +
                "_isTriedShowOnGameLoaded: {0}, " +
                "DontRemind: {1}, " +
                "_isRateServiceResponceRecieved: {2}\n" +
                "_loadingsCount: {3}, " +
                "_firstPause: {4}, _showRate: {5}",
                _isTriedShowOnGameLoaded.ToString(),
                DontRemind.ToString(),
                RalneVan.SdkMain.Reachability.IsBratetorReachable(),
                _loadingsCount.ToString(),
                _firstPause.ToString(), _showRate.ToString("F2"));
        }

        #region IConfigurable implementation

        public void Configure(params IConfigTable[] configTables)
        {
            // Fields are set directly rather than through the properties, so loading does not
            // write back to PlayerPrefs.
            _dontRemind = PlayerPrefs.HasKey(SaveDontRemindName);
			_isRated = PlayerPrefs.HasKey(SaveRateFlagName);
            _isFirstTimeShown = PlayerPrefs.HasKey(SaveFirstTimeShowFlagName);

            _loadingsCount = PlayerPrefs.HasKey(SaveLoadingsCountName) ? PlayerPrefs.GetInt(SaveLoadingsCountName) : 0;

            // FindRowIndex matches rows whose first cell is the name and that have at least two
            // cells; the index is then passed to GetInt or GetFloat together with 1.
            var entry = configTables.OfType<VariablesConfigTable>().FirstOrDefault();

            var index = FindRowIndex(entry, ConfigFirstPauseName);
            _firstPause = entry.GetInt(index, 1);

            index = FindRowIndex(entry, ConfigShowRateName);
            _showRate = entry.GetFloat(index, 1);

			// The iPhone player uses the iOS template, and every other platform uses the Android
			// one; the bundle identifier fills the template's {0}.
			_rateUrl = string.Format(Localization.Get(Application.platform == RuntimePlatform.IPhonePlayer
			                             ? RateUrlIos7NewLocalizationKey
			                             : RateUrlAndroudLocalizationKey),
			                         BuildInfo.BundleIdentifier);

            // The signal can request the popup outside the load-count and DontRemind checks; only
            // IsRated still blocks it.
            RateGameSignal.AddListener(OnShowRateGameRequired);
        }

        #endregion

        public bool ShowOnGameLoaded()
        {
            if (_isTriedShowOnGameLoaded)
                return false;

            _isTriedShowOnGameLoaded = true;

            // The counter is incremented and saved before any check, so loads count even while the
            // popup is suppressed.
            PlayerPrefs.SetInt(SaveLoadingsCountName, ++_loadingsCount);

            if (DontRemind
                || !RalneVan.SdkMain.Reachability.IsBratetorReachable())
                return false;

            // With _firstPause 3, loads 1 and 2 return false and load 3 reaches the first-show
            // branch.
            if (_loadingsCount < _firstPause)
                return false;

            // The first qualifying load shows without the random roll. The return value only
            // reports that a show was requested, because OnShowRateGameRequired may still skip it
            // when IsRated is set.
            if (!IsFirstTimeShown)
            {
                IsFirstTimeShown = true;
                OnShowRateGameRequired();
                return true;
            }

            // A _showRate of 0.3 requests the popup on roughly 30% of later loads.
            if (Random.Range(0f, 1f) < _showRate)
            {
                OnShowRateGameRequired();
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the view is already open, the IsViewShowing setter returns without doing anything.
        /// </summary>
        void OnShowRateGameRequired()
        {
            if (IsRated)
                return;

            IsViewShowing = true;
        }

        int FindRowIndex(ConfigTable table, string rowName)
        {
            // FindIndex returns -1 when no row matches.
            return
                table.Rows.ToList()
                    .FindIndex(x => x.Length >= 2 && x[0] == rowName);
        }

        void OnViewSubmited()
        {
            StatsSender.OnUserPressedButton("Rate", "RateGame");

            // The popup is hidden before the URL opens, and IsRated is then set, which stops both
            // show paths for good.
            IsViewShowing = false;

            Application.OpenURL(_rateUrl);

            IsRated = true;
        }

        void OnViewCanceled()
        {
            // Cancelling leaves IsRated false, so later loads or signals can show the popup again.
            IsViewShowing = false;

            StatsSender.OnUserPressedButton("Cancel", "RateGame");
        }

        void OnViewRepeateShowFlagChanged(bool flag)
        {
            // The view's checkbox state is persisted at once; only ShowOnGameLoaded consults it.
            DontRemind = flag;
        }
    }
}
