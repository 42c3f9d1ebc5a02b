using strange.extensions.context.impl;
using UnityEngine;

namespace WELDAZO.Runner
{
    /// <summary>
    /// The start object of the first scene, named "Context": it makes the game's context, which binds
    /// everything and sets the game going, and keeps it across the loading of the main scene.
    /// </summary>
    public class RunnerContextView : ContextView
    {
        /// <summary>
        /// The token the SDK is started with.
        /// </summary>
        [SerializeField]
        private string _apiToken = "WELDAZO";

        private string _loadedLevel;

        public string ApiToken
        {
            get { return _apiToken; }
        }

        private void Awake()
        {
            _loadedLevel = Application.loadedLevelName;
            var runnerContext = new RunnerContext(this);
            context = runnerContext;
            runnerContext.Start();
        }

        /// <summary>
        /// Engine scenes are not written: when a level has loaded, the objects it holds are made here,
        /// before any other script of that frame reads them.
        /// </summary>
        private void Update()
        {
            if (Application.loadedLevelName == _loadedLevel)
            {
                return;
            }
            _loadedLevel = Application.loadedLevelName;
            ((RunnerContext)context).CreateLevelObjects(_loadedLevel);
        }
    }
}
