using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Game.Tests.Level
{
    /// <summary>
    /// A stand-in for a game interface in tests: properties named in the values answer them, every
    /// other member does nothing and answers the default (a view, or any component, asked for is a
    /// new blank one).
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        private Dictionary<string, object> _values;

        public static T With(params (string Name, object Value)[] values)
        {
            var proxy = Create<T, Fake<T>>();
            var fake = (Fake<T>) (object) proxy;
            fake._values = new Dictionary<string, object>();
            foreach (var v in values)
            {
                fake._values[v.Name] = v.Value;
            }
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            object value;
            if (method.Name.StartsWith("get_") && _values.TryGetValue(method.Name.Substring(4), out value))
            {
                return value;
            }
            var type = method.ReturnType;
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(type.Name).AddComponent(type);
            }
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
