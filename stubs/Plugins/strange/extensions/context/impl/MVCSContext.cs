// Part of the StrangeIoC stand-in: the context with the injection, command and mediation binders.
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    /// <summary>
    /// Builds three binders inside the base constructor, before Start; views added or removed go to
    /// the mediation binder.
    /// </summary>
    public class MVCSContext : Context
    {
        public MVCSContext(MonoBehaviour view, ContextStartupFlags flags) : base(view, flags)
        {
        }

        public InjectionBinder injectionBinder { get; private set; }
        public CommandBinder commandBinder { get; private set; }
        public MediationBinder mediationBinder { get; private set; }

        protected override void addCoreComponents()
        {
            injectionBinder = new InjectionBinder();
            commandBinder = new CommandBinder(injectionBinder);
            mediationBinder = new MediationBinder(injectionBinder);
        }

        internal override void AddView(View view)
        {
            mediationBinder.Add(view);
        }

        internal override void RemoveView(View view)
        {
            mediationBinder.Remove(view);
        }
    }
}
