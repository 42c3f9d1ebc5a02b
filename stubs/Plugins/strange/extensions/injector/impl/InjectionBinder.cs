// Part of the StrangeIoC stand-in: the injection binder, its bindings, and the lookups the game and the start make.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class InjectionBinder : IInjectionBinder
    {
        private readonly List<InjectionBinding> _bindings = new List<InjectionBinding>();

        public InjectionBinder()
        {
            injector = new Injector(this);
        }

        public Injector injector { get; private set; }

        /// A later binding of the same type and name replaces an earlier one.
        public InjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public InjectionBinding Bind(Type key)
        {
            var binding = new InjectionBinding(key);
            _bindings.Add(binding);
            return binding;
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        public object GetInstance(Type key)
        {
            return GetInstance(key, null);
        }

        public object GetInstance(Type key, object name)
        {
            var binding = GetBinding(key, name);
            if (binding == null)
                throw new InvalidOperationException("StrangeIoC: no injection binding for " + key.FullName +
                    (name != null ? " named \"" + name + "\"" : ""));
            return binding.GetInstance(injector);
        }

        internal InjectionBinding GetBinding(Type key, object name)
        {
            for (int i = _bindings.Count - 1; i >= 0; i--)
                if (_bindings[i].Keys.Contains(key) && Equals(_bindings[i].Name, name))
                    return _bindings[i];
            return null;
        }
    }

    /// Bind<A>().Bind<B>() gives A and B one binding, so one singleton; To<C>() names the class
    /// made (the first bound type when not given), ToSingleton() makes it once, ToValue(o) gives o,
    /// ToName(n) makes it answer [Inject(n)] only.
    public class InjectionBinding
    {
        internal readonly List<Type> Keys = new List<Type>();
        internal object Name;
        private Type _concrete;
        private bool _singleton;
        private bool _hasValue;
        private object _value;
        private bool _injected;

        internal InjectionBinding(Type key)
        {
            Keys.Add(key);
        }

        public InjectionBinding Bind<T>()
        {
            Keys.Add(typeof(T));
            return this;
        }

        public InjectionBinding To<T>()
        {
            _concrete = typeof(T);
            return this;
        }

        public InjectionBinding ToSingleton()
        {
            _singleton = true;
            return this;
        }

        /// The value is injected once, when it is first asked for.
        public InjectionBinding ToValue(object value)
        {
            _value = value;
            _hasValue = true;
            return this;
        }

        public InjectionBinding ToName(object name)
        {
            Name = name;
            return this;
        }

        internal object GetInstance(Injector injector)
        {
            if (!_hasValue)
            {
                var instance = Activator.CreateInstance(_concrete ?? Keys[0], true);
                if (!_singleton)
                    return injector.Inject(instance);
                _value = instance;
                _hasValue = true;
            }
            // Marked before injecting, so that a singleton met again while its own properties are
            // being filled is handed out as it is rather than injected twice.
            if (!_injected)
            {
                _injected = true;
                injector.Inject(_value);
            }
            return _value;
        }
    }
}
