/*
 * Picks at most one poster popup per session on game load: an event announcement, a rate-the-game
 * request, or a Facebook login poster. The choice comes from config rates, flags persisted in
 * PlayerPrefs and random rolls. Configure must run first, because it loads those flags and rates,
 * builds the store URL and subscribes to the rate signal. IsViewShowing opens or closes the single
 * popup and wires its handlers. Submitting the rate poster opens the store and marks the game
 * rated, and submitting the Facebook poster starts a Facebook login.
 */
namespace WELDAZO.Runner.Controllers
{
    using Generic.Config;
    using Model;
    using Model.Config;
    using Signals;
    using Stats;
    using UI.NGUI;
    using UnityEngine;
    using Views;

    using System;
    using System.Linq;

    public class PosterController : IConfigurable
    {
        /// <summary>
        /// Names of rows in the variables config table; the value is read from column 1.
        /// </summary>
        private const string ConfigFirstPauseName = "RateGameFirstPauseCount";
        private const string ConfigShowRateName = "RateGameShowRate";
        private const string EventPosterShowRateName = "EventPosterShowRate";
        private const string FacebookPosterShowRateName = "FacebookPosterShowRate";

        /// <summary>
        /// PlayerPrefs keys whose presence alone stores a flag; the stored int 0 is not read.
        /// </summary>
        private const string SaveDontRemindName = "RateGameDontRemind";
        private const string SeenEventAnnounceName = "SeenEventAnnounce";
        private const string SaveLoadingsCountName = "RateGameLoadingsCount";
        private const string SaveRateFlagName = "RateGameRateFlag";
        private const string SaveFirstTimeShowFlagName = "RateGameFirstTimeShowFlag";

        private const string RateUrlAndroudLocalizationKey = "RCR_RATE_URL_ANDROID";
        private const string RateUrlIos7NewLocalizationKey = "RCR_RATE_URL_IOS_7&NEW";

        public const string InternetConnectionCheckHost = "play.google.com";

        [Inject]
        public BratetorAccountController AccountController { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public RateGameRequiredSignal RateGameSignal { private get; set; }

        [Inject]
        public IRootUIViewManager UIManager { private get; set; }

        [Inject]
        public FacebookLoginController LoginController { private get; set; }

        [Inject]
        public IRunnerFacebookHelper FBHelper { private get; set; }

        /// <summary>
        /// The cached field is loaded in Configure; the setter writes or deletes the key only when
        /// the value changes. DontRemind, SeenEventAnnounce and IsRated follow the same pattern.
        /// </summary>
        private bool IsFirstTimeShown
        {
            get { return _isFirstTimeShown; }
            set
            {
                if (_isFirstTimeShown == value)
                    return;

                _isFirstTimeShown = value;
                if (value) PlayerPrefs.SetInt(SaveFirstTimeShowFlagName, 0);
                else PlayerPrefs.DeleteKey(SaveFirstTimeShowFlagName);
            }
        }

        private bool DontRemind
        {
            get { return _dontRemind; }
            set
            {
                if (_dontRemind == value)
                    return;

                _dontRemind = value;
                if (value) PlayerPrefs.SetInt(SaveDontRemindName, 0);
                else PlayerPrefs.DeleteKey(SaveDontRemindName);
            }
        }

        private bool SeenEventAnnounce
        {
            get { return _seenEventAnnounce; }
            set
            {
                if (_seenEventAnnounce == value)
                    return;

                _seenEventAnnounce = value;
                if (value) PlayerPrefs.SetInt(SeenEventAnnounceName, 0);
                else PlayerPrefs.DeleteKey(SeenEventAnnounceName);
            }
        }

        private bool IsRated
        {
            get { return _isRated; }
            set
            {
                if (_isRated == value)
                    return;

                _isRated = value;
                if (value) PlayerPrefs.SetInt(SaveRateFlagName, 0);
                else PlayerPrefs.DeleteKey(SaveRateFlagName);
            }
        }

        /// <summary>
        /// Reading returns the PosterType matching the open view's exact type, or None. Setting a
        /// poster opens it only when no popup is open, so a second request is dropped. Setting None
        /// saves PlayerPrefs, detaches the handlers, and hides and forgets the view.
        /// </summary>
        private PosterType IsViewShowing
        {
            get
            {
                PosterType show = PosterType.None;
                if (_view)
                {
                    if (_view.GetType() == typeof(RateGameView))       show = PosterType.RateGamePoster;
                    if (_view.GetType() == typeof(FacebookPosterView)) show = PosterType.FacebookPoster;
                    if (_view.GetType() == typeof(AnnouncePosterView)) show = PosterType.AnnouncePoster;
                }
                
                return show;
            }
            set
            {
                if (IsViewShowing == value) return;

                if (value != PosterType.None)
                {
                    if (_view) return;
                    

                    switch (value)
                    {
                        case PosterType.RateGamePoster:
                            RateGameView rateView = UIManager.ShowPopup<RateGameView>();
                            if (rateView)
                            {
                                // The rate view starts from DontRemind, and its checkbox event
                                // writes back to it.
                                rateView.Init(DontRemind);
                                rateView.RepeateShowFlagChanged += OnViewRepeateShowFlagChanged;
                                _view = rateView;
                            }
                            break;
                        case PosterType.FacebookPoster:
                            FacebookPosterView facebookView = UIManager.ShowPopup<FacebookPosterView>();
                            facebookView.From = FacebookPosterView.FromScreen.MainMenu;
                            _view = facebookView;
                            break;
                        case PosterType.AnnouncePoster:
                            AnnouncePosterView announceView = UIManager.ShowPopup<AnnouncePosterView>();
                            _view  = announceView;
                            break;
                        default: break;
                    }

                    if (_view)
                    {
                        _view.Submitted += OnViewSubmited;
                        _view.Canceled += OnViewCanceled;
                    }
                }
                else if (_view)
                {
                    // Flushes any flags changed while the poster was open.
                    PlayerPrefs.Save();

                    _view.Submitted -= OnViewSubmited;
                    _view.Canceled -= OnViewCanceled;
                    RateGameView rateView = _view as RateGameView;
                    if (rateView)
                        rateView.RepeateShowFlagChanged -= OnViewRepeateShowFlagChanged;

                    UIManager.HidePopup(_view);
                    _view = null;
                }
            }
        }

        private enum PosterType
        {
	        None,
	        RateGamePoster,
	        FacebookPoster,
            AnnouncePoster
        }

        /// <summary>
        /// _firstPause is the load count at which the first rate poster appears; the three rates
        /// are probabilities compared with rolls from Random.Range(0, 1).
        /// </summary>
        private int _firstPause;
        private float _showRate;
        private float _facebookRate;
        private float _eventPosterRate;
        /// <summary>
        /// Ensures ShowOnGameLoaded acts at most once per session.
        /// </summary>
        private bool _isTriedShowOnGameLoaded;
        private int _loadingsCount;
        private string _rateUrl = string.Empty;

        private FocusableUiView _view;
        private bool _isFirstTimeShown;
        private bool _dontRemind;
        private bool _seenEventAnnounce;
        private bool _isRated;

        public override string ToString()
        {
            return string.Format("AfishaeController: _isTriedShowOnGameLoaded: {0}, DontRemind: {1}, _isRateServiceResponceRecieved: {2}\n" +
                "_loadingsCount: {3}, _firstPause: {4}, _showRate: {5}",
                _isTriedShowOnGameLoaded, DontRemind, RalneVan.SdkMain.Reachability.IsBratetorReachable(),
                    _loadingsCount, _firstPause, _showRate.ToString("F2"));
        }

        /// <summary>
        /// Loads the persisted flags and load count, then reads the four config values. It formats
        /// the Android rate URL template with the bundle identifier and subscribes to
        /// RateGameRequiredSignal.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
        {
            _dontRemind    = PlayerPrefs.HasKey(SaveDontRemindName);
            _seenEventAnnounce = PlayerPrefs.HasKey(SeenEventAnnounceName);
            _isRated       = PlayerPrefs.HasKey(SaveRateFlagName);
            _isFirstTimeShown = PlayerPrefs.HasKey(SaveFirstTimeShowFlagName);
            _loadingsCount = PlayerPrefs.HasKey(SaveLoadingsCountName) ? PlayerPrefs.GetInt(SaveLoadingsCountName) : 0;

            VariablesConfigTable variablesTable = configTables.OfType<VariablesConfigTable>().FirstOrDefault();

            int row = FindRowIndex(variablesTable, ConfigFirstPauseName);
            _firstPause = variablesTable.GetInt(row, 1);

            row = FindRowIndex(variablesTable, ConfigShowRateName);
            _showRate = variablesTable.GetFloat(row, 1);

            row = FindRowIndex(variablesTable, FacebookPosterShowRateName);
            _facebookRate = variablesTable.GetFloat(row, 1);

            row = FindRowIndex(variablesTable, EventPosterShowRateName);
            _eventPosterRate = variablesTable.GetFloat(row, 1);

            _rateUrl = string.Format(Localization.Get(RateUrlAndroudLocalizationKey), WELDAZO.Unity.Build.BuildInfo.BundleIdentifier);

            RateGameSignal.AddListener(OnShowRateGameRequired);
        }

        /// <summary>
        /// Does nothing until the tutorial is finished. The first call after that counts a load,
        /// and further calls in the session are ignored.
        /// </summary>
        public void ShowOnGameLoaded()
        {
            bool tutorialFinished = GameState.TutorialFinished;
            bool facebookLinked   = AccountController.FacebookLinked;

            if (_isTriedShowOnGameLoaded || !tutorialFinished)
                return;

            _isTriedShowOnGameLoaded = true;
            // The prefix increment means this load is included both in what is stored and in the
            // comparison below.
            PlayerPrefs.SetInt(SaveLoadingsCountName, ++_loadingsCount);

            float currentRnd = UnityEngine.Random.Range(0f, 1f);
            // The announce poster wins when a compatible contest exists and has not been announced
            // yet. Once SeenEventAnnounce is set, it also shows whenever the roll falls under
            // _eventPosterRate, whether or not a contest exists.
            if ((ContestController.GetCompatibleContest() != null && !SeenEventAnnounce) ||
                (SeenEventAnnounce && currentRnd < _eventPosterRate))
            {
                IsViewShowing = PosterType.AnnouncePoster;
                SeenEventAnnounce = true;
                return;
            }  

            // Skips both remaining posters only when rating is finished or declined and Facebook
            // is already linked.
            if ((DontRemind || IsRated) && facebookLinked)
                return;

            if (!RalneVan.SdkMain.Reachability.IsBratetorReachable())
                return;

            // With _firstPause 3, the first two loads show nothing, and load 3 shows the rate
            // poster unconditionally. Later loads roll against _showRate, then prefer the Facebook
            // poster when Facebook is not linked and a second roll is under _facebookRate, and
            // otherwise show the rate poster unless it is declined or already rated.
            if (_loadingsCount >= _firstPause)
            {
                if (!IsFirstTimeShown)
                {
                    IsFirstTimeShown = true;
                    OnShowRateGameRequired();
                }
                else if (UnityEngine.Random.Range(0f, 1f) < _showRate)
                {
                    if (!facebookLinked && UnityEngine.Random.Range(0f, 1f) < _facebookRate)
                        OnShowFacebookPosterRequired();
                    else if (!DontRemind && !IsRated)
                        OnShowRateGameRequired();
                }
            }
        }

        private void OnShowRateGameRequired()
        {
            IsViewShowing = PosterType.RateGamePoster;
        }

        private void OnShowFacebookPosterRequired()
        {
            IsViewShowing = PosterType.FacebookPoster;
        }

        /// <summary>
        /// Returns the index of the first row with at least two cells whose first cell equals
        /// rowName, or -1 if there is none.
        /// </summary>
        private int FindRowIndex(ConfigTable table, string rowName)
        {
            return table.Rows.ToList().FindIndex(x => x.Length >= 2 && x[0] == rowName);
        }

        private void OnViewSubmited()
        {
            // The view type is checked before the popup is hidden, because hiding clears _view.
            if (_view != null && _view.GetType() == typeof(RateGameView))
            {
                StatsSender.OnUserPressedButton("Rate", "RateGame");
                Application.OpenURL(_rateUrl);
                IsRated = true;
            }
            
            if (_view != null && _view.GetType() == typeof(FacebookPosterView))
            {
                LoginController.TryToLoginFacebook("poster");
            }

            IsViewShowing = PosterType.None;
        }

        private void OnViewCanceled()
        {
            if (_view != null && _view.GetType() == typeof(RateGameView))
                StatsSender.OnUserPressedButton("Cancel", "RateGame");

            IsViewShowing = PosterType.None;
        }

        /// <summary>
        /// Tied to the rate view's checkbox.
        /// </summary>
        private void OnViewRepeateShowFlagChanged(bool flag)
        {
            DontRemind = flag;
        }
    }
}
