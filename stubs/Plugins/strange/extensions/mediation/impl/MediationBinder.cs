// Part of the StrangeIoC stand-in: binds mediators to view types and attaches them when a view registers.
using System;
using System.Collections.Generic;
using System.Reflection;
using strange.extensions.injector.impl;

namespace strange.extensions.mediation.impl
{
    public class MediationBinder
    {
        private readonly InjectionBinder _injectionBinder;
        private readonly Dictionary<Type, MediationBinding> _bindings = new Dictionary<Type, MediationBinding>();

        public MediationBinder(InjectionBinder injectionBinder)
        {
            _injectionBinder = injectionBinder;
        }

        /// Mediators are bound to the view's exact type.
        public MediationBinding Bind<TView>() where TView : View
        {
            MediationBinding binding;
            if (!_bindings.TryGetValue(typeof(TView), out binding))
                _bindings[typeof(TView)] = binding = new MediationBinding();
            return binding;
        }

        /// The view is injected; then each bound mediator is added beside it, given the view (its
        /// [Inject] properties of the view's type, or of a base or interface type the binder does
        /// not answer), injected, and registered.
        internal void Add(View view)
        {
            _injectionBinder.injector.Inject(view);
            MediationBinding binding;
            if (!_bindings.TryGetValue(view.GetType(), out binding))
                return;
            var viewType = view.GetType();
            foreach (var mediatorType in binding.Mediators)
            {
                var mediator = (Mediator)view.gameObject.AddComponent(mediatorType);
                var given = new List<PropertyInfo>();
                foreach (var point in Injector.GetPoints(mediatorType))
                {
                    var type = point.Key.PropertyType;
                    if (point.Value == null && (type == viewType ||
                        type.IsAssignableFrom(viewType) && _injectionBinder.GetBinding(type, null) == null))
                    {
                        point.Key.SetValue(mediator, view);
                        given.Add(point.Key);
                    }
                }
                _injectionBinder.injector.Inject(mediator, given);
                view.Mediators.Add(mediator);
                mediator.OnRegister();
            }
        }

        internal void Remove(View view)
        {
            foreach (var mediator in view.Mediators.ToArray())
            {
                mediator.OnRemove();
                UnityEngine.Object.Destroy(mediator);
            }
            view.Mediators.Clear();
        }
    }

    /// To<M>() adds a mediator; several are added in the order given.
    public class MediationBinding
    {
        internal readonly List<Type> Mediators = new List<Type>();

        public MediationBinding To<TMediator>() where TMediator : Mediator
        {
            Mediators.Add(typeof(TMediator));
            return this;
        }
    }
}
