// Part of the StrangeIoC stand-in: the context base: its start steps, and the first context for views with no ContextView above them.
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class Context : IContext
    {
        /// The first context made (replaced once its ContextView is destroyed).
        public static Context firstContext;

        private readonly ContextStartupFlags _flags;

        /// Unless MANUAL_MAPPING is set, the constructor runs Start(): mapBindings() then runs before
        /// the constructor of a derived context gets to its body.
        public Context(MonoBehaviour view, ContextStartupFlags flags)
        {
            if (firstContext == null || firstContext.contextView == null)
                firstContext = this;
            contextView = view;
            _flags = flags;
            addCoreComponents();
            if ((flags & ContextStartupFlags.MANUAL_MAPPING) != ContextStartupFlags.MANUAL_MAPPING)
                Start();
        }

        public MonoBehaviour contextView { get; private set; }

        /// mapBindings(), postBindings(), then Launch() unless MANUAL_LAUNCH is set.
        public virtual void Start()
        {
            mapBindings();
            postBindings();
            if ((_flags & ContextStartupFlags.MANUAL_LAUNCH) != ContextStartupFlags.MANUAL_LAUNCH)
                Launch();
        }

        protected virtual void addCoreComponents()
        {
        }

        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }

        public virtual void Launch()
        {
        }

        internal virtual void AddView(View view)
        {
        }

        internal virtual void RemoveView(View view)
        {
        }
    }
}
