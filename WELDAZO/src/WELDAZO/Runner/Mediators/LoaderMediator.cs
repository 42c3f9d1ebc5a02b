/*
 * Drives the loading screen and startup order. When the view reports ShowFinished, five coroutines
 * start together: the splash, config loading, save initialisation, the progress-bar mirror and
 * LazyLoad. They coordinate only through the _configLoaded, _splashShown, _savesInited and
 * _objectsPlaced flags. LazyLoad waits on these flags in turn, then dispatches StartSignal, loads
 * the main scene asynchronously, fetches the main views and dispatches InitRunSignal. After
 * ObjectsPlacedSignal arrives and the bar fills, it deactivates those views, initialises the
 * account and shows the main menu. Throughout, _progress is written by LazyLoad and read every
 * frame by SetProgressBar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalneVan;
using RalneVan.RemoteContent;
using strange.extensions.mediation.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Controllers.Social;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Stats;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    class LoaderMediator : Mediator
    {
        private bool _configLoaded;
        private int _sdkLoadRetry = 2;
        private bool _splashShown;
        /// <summary>
        /// Views fetched after the scene loads. They are kept so they can be deactivated once the
        /// progress bar is full.
        /// </summary>
        private readonly List<View> _instantiatedViews = new List<View>();
        private bool _savesInited;
        /// <summary>
        /// Overall progress from 0 to 1. SetProgressBar stops once it reaches 1.
        /// </summary>
        private float _progress;
        private bool _sdkContentListLoaded;
        private bool _objectsPlaced;

        [Inject]
        public IConfigResources ConfigResources { private get; set; }

        [Inject]
        public CloudSaveController SaveController { private get; set; }

        [Inject]
        public InitRunSignal InitRunSignal { get; set; }

        [Inject]
        public ConfigureSignal ConfigureSignal { get; set; }

        [Inject]
        public ObjectsPlacedSignal ObjectsPlacedSignal { get; set; }

        [Inject]
        public StartSignal StartSignal { private get; set; }

        [Inject]
        public LoaderView View { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public IGameState GameState { private get; set; }

        [Inject]
        public ContestController ContestController { private get; set; }

        [Inject]
        public BratetorAccountController AccountController { private get; set; }

        [Inject]
        public ConsumePurchaseController ConsumePurchaseController { private get; set; }

        [Inject]
        public GameServicesController GameServicesController { private get; set; }

        [Inject]
        public FacebookLoginController FacebookLoginController { private get; set; }

        [Inject]
        public ShowNewCharacterController ShowNewCharacterController { private get; set; }

        [Inject]
        public StatsSender StatsSender { private get; set; }

        [Inject]
        public SplashScreenController Splash { private get; set; }

        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

        public override void OnRegister()
        {
            View.Action += OnLoaderAction;
            ObjectsPlacedSignal.AddListener(OnObjectsPlaced);
        }

        public override void OnRemove()
        {
            View.Action -= OnLoaderAction;
            ObjectsPlacedSignal.RemoveListener(OnObjectsPlaced);
        }

        private IEnumerator InitConfig()
        {
            // The content list gets at most about 5 s. Config initialisation continues whether or
            // not the request finished.
            yield return StartCoroutine(LoadSdkContentList());

            yield return StartCoroutine(ConfigResources.Initialize());

            ConfigureSignal.Dispatch();

            // One frame passes after ConfigureSignal before InitSaves and LazyLoad can see the
            // flag.
            yield return null;

            _configLoaded = true;

        }

        private void InitSocialPlatforms()
        {
            ShowNewCharacterController.Init();

            GameServicesController.Init();
            FacebookLoginController.Init();
        }

        private IEnumerator LoadSdkContentList()
        {
            var task = SdkMain.Content.RequestContentList();
            // Polled every 0.2 s, so roughly 25 checks before the timeout. The task's outcome is
            // never examined, so a failure and a timeout both simply end the wait.
            var timer = 5f;
            while (true)
            {
                yield return new WaitForSeconds(0.2f);
                timer -= 0.2f;
                if (task.Finished || timer <= 0)
                {
                    break;
                }
            }
        }

        private IEnumerator ShowSplash()
        {
            Splash.Setup();

            // An empty splash name skips both the display and the fade wait, so the flag is set
            // immediately.
            if (!string.IsNullOrEmpty(Splash.SplashScreen))
            {
                View.ShowSplash(Splash.SplashScreen);
                yield return new WaitForSeconds(Splash.FadeTime);
            }

            _splashShown = true;
            View.HideSplash();
        }

        private IEnumerator LazyLoad()
        {
            InitSocialPlatforms();
            // Each tick of 0.3–1 s closes half the remaining gap: 0, 0.15, 0.225 and so on. The
            // bar never reaches 0.3 on its own, so the snap below sets it exactly.
            var progressPoint = 0.3f;
            while (!_configLoaded)
            {
                yield return new WaitForSeconds(WELDAZO.Generic.RandomUtils.Range(0.3f, 1f));
                _progress += (progressPoint - _progress) / 2;
            }

            if (_progress < progressPoint)
            {
                _progress = progressPoint;
            }

            while (!_splashShown)
            {
                yield return null;
            }

            progressPoint = 0.5f;
            while (!_savesInited)
            {
                yield return new WaitForSeconds(WELDAZO.Generic.RandomUtils.Range(0.3f, 1f));
                _progress += (progressPoint - _progress) / 2;
            }

            if (_progress < progressPoint)
            {
                _progress = progressPoint;
            }

            StartSignal.Dispatch();

            yield return null;

            progressPoint = 0.7f;

            StatsSender.SendLoadingEvent("SceneLoadingStarted");

            var state = Application.LoadLevelAsync(Consts.Scene.MainScene.ToString());
            View.StartAnimation();

            while (!state.isDone)
            {
                // The scene's own progress is scaled to at most 0.7. Max keeps the bar from moving
                // back; for example, a scene progress of 0.5 gives 0.35, which is below the 0.5
                // already shown.
                _progress = Mathf.Max(_progress, progressPoint * state.progress);
                yield return null;
            }

            if (_progress < progressPoint)
            {
                _progress = progressPoint;
            }

            StatsSender.SendLoadingEvent("SceneLoadingComplete");

            _instantiatedViews.Add(ViewManager.GetView<HudView>());
            _instantiatedViews.Add(ViewManager.GetView<ShopView>());
            _instantiatedViews.Add(ViewManager.GetView<NewCharacterView>());
            _instantiatedViews.Add(ViewManager.GetView<AwardsView>());

            // If a "Views" object exists in the loaded scene, it is moved under "Context".
            var loadedViews = GameObject.Find("Views");
            if (loadedViews != null)
            {
                loadedViews.transform.SetParent(GameObject.Find("Context").transform);
            }

            StatsSender.SendLoadingEvent("InitRunSignal");
            InitRunSignal.Dispatch();

            progressPoint = 1f;
            // Halves the gap to 1 every frame until the run's objects are placed.
            while (!_objectsPlaced)
            {
                yield return null;
                _progress += (progressPoint - _progress) / 2;
            }

            StatsSender.SendLoadingEvent("ObjectsPlaced");

            // Reaching exactly 1 lets SetProgressBar send a final milestone and stop.
            _progress = 1;

            // Waits for the view's own animation to finish filling the bar.
            while (!View.ProgressBarFilled)
            {
                yield return null;
            }

            StatsSender.SendLoadingEvent("InstantiateViews");

            foreach (var instantiatedView in _instantiatedViews)
            {
                instantiatedView.gameObject.SetActive(false);
            }

            // Account initialisation must complete before the main menu is shown.
            yield return StartCoroutine(AccountController.Init());

            ViewManager.HideAll();
            ShowMainMenuSignal.Dispatch(true);

            StatsSender.SendLoadingEvent("LoadingComplete");
        }

        private void OnLoaderAction(LoaderAction loaderAction)
        {
            switch (loaderAction)
            {
                case LoaderAction.ShowFinished:
                    // All five coroutines start in the same frame. LazyLoad runs
                    // InitSocialPlatforms synchronously first, and the rest of the ordering
                    // depends on the flags, not on start order.
                    StartCoroutine(LazyLoad());
                    StartCoroutine(ShowSplash());

                    StartCoroutine(SetProgressBar());
                    StartCoroutine(InitConfig());
                    StartCoroutine(InitSaves());
                    break;
                case LoaderAction.Loaded:
                    break;
                case LoaderAction.HideFinished:
                    StatsSender.SendLoadingEvent("SwitchToMainMenu");
                    // Removes the loader view once its hide animation is done.
                    ViewManager.DestroyView<LoaderView>();
                    break;
            }
        }

        private IEnumerator InitSaves()
        {
            // Saves are initialised only after config has loaded, with one more frame before the
            // call.
            while (!_configLoaded)
            {
                yield return null;
            }

            yield return null;
            SaveController.InitSaves();
            while (!SaveController.Initialized)
            {
                yield return null;
            }

            _savesInited = true;
        }

        private void OnObjectsPlaced()
        {
            _objectsPlaced = true;
        }

        private IEnumerator SetProgressBar()
        {
            while (true)
            {
                View.SetMilestone(_progress);
                if (_progress >= 1)
                {
                    yield break;
                }

                yield return null;
            }
        }
    }
}
