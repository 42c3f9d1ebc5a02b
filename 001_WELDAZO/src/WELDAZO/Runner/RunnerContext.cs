using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace WELDAZO.Runner
{
    /// <summary>
    /// The game's context: every binding of the game, and the launch that sets it going.
    /// </summary>
    public class RunnerContext : MVCSContext
    {
        private static RunnerContext _instance;

        /// The MonoBehaviour that runs the coroutines of objects that are not MonoBehaviours (the
        /// ContextView, kept across scene loads).
        public static MonoBehaviour MonoInstance { get; private set; }

        /// Ids of the remote content that may hold the config bundle, tried in order.
        public static IEnumerable<string> ConfigContentId
        {
            get { return new[] { "config" }; }
        }

        /// What the running context binds to T (default when no context runs yet).
        public static T GetInstance<T>()
        {
            return _instance == null ? default(T) : _instance.injectionBinder.GetInstance<T>();
        }

        /// Made with manual mapping: the statics are set first, then the ContextView calls Start().
        public RunnerContext(MonoBehaviour view) : base(view, ContextStartupFlags.MANUAL_MAPPING)
        {
            _instance = this;
            MonoInstance = view;
        }
    }
}
