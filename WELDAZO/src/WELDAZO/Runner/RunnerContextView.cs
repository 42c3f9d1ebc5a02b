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

        public string ApiToken
        {
            get { return _apiToken; }
        }

        private void Awake()
        {
            var runnerContext = new RunnerContext(this);
            context = runnerContext;
            runnerContext.Start();
        }

        /// <summary>
        /// Engine scenes are not written: the objects a loaded level holds are made here.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            ((RunnerContext)context).CreateLevelObjects(Application.loadedLevelName);
        }
    }
}
