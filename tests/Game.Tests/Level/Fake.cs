using System;
using System.Collections.Generic;
using System.Reflection;

namespace Game.Tests.Level
{
    /// <summary>
    /// A stand-in for a game interface in tests: properties named in the values answer them, every
    /// other member does nothing and answers the default.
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
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }
}
