// Part of the StrangeIoC stand-in: fills [Inject] properties by reflection, then calls [PostConstruct] methods.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace strange.extensions.injector.impl
{
    public class Injector
    {
        private static readonly ConcurrentDictionary<Type, KeyValuePair<PropertyInfo, object>[]> Points =
            new ConcurrentDictionary<Type, KeyValuePair<PropertyInfo, object>[]>();
        private static readonly ConcurrentDictionary<Type, MethodInfo[]> PostConstructs =
            new ConcurrentDictionary<Type, MethodInfo[]>();

        private readonly InjectionBinder _binder;

        internal Injector(InjectionBinder binder)
        {
            _binder = binder;
        }

        public object Inject(object target)
        {
            return Inject(target, null);
        }

        /// Fills the target's [Inject] properties, but those in `given` (already set by the caller),
        /// from the binder, then calls its [PostConstruct] methods.
        internal object Inject(object target, ICollection<PropertyInfo> given)
        {
            if (target == null)
                return null;
            var type = target.GetType();
            foreach (var point in GetPoints(type))
                if (given == null || !given.Contains(point.Key))
                    point.Key.SetValue(target, _binder.GetInstance(point.Key.PropertyType, point.Value));
            foreach (var method in GetPostConstructs(type))
                method.Invoke(target, null);
            return target;
        }

        /// The public [Inject] properties of a type and its bases (each read from its declaring type,
        /// so private setters are found), with their binding names.
        internal static KeyValuePair<PropertyInfo, object>[] GetPoints(Type type)
        {
            return Points.GetOrAdd(type, FindPoints);
        }

        private static KeyValuePair<PropertyInfo, object>[] FindPoints(Type type)
        {
            var list = new List<KeyValuePair<PropertyInfo, object>>();
            for (var t = type; t != null; t = t.BaseType)
                foreach (var property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    var inject = (Inject)Attribute.GetCustomAttribute(property, typeof(Inject));
                    if (inject != null)
                        list.Add(new KeyValuePair<PropertyInfo, object>(property, inject.key));
                }
            return list.ToArray();
        }

        private static MethodInfo[] GetPostConstructs(Type type)
        {
            return PostConstructs.GetOrAdd(type, t => Array.FindAll(t.GetMethods(BindingFlags.Public | BindingFlags.Instance),
                m => m.IsDefined(typeof(PostConstruct), true)));
        }
    }
}
