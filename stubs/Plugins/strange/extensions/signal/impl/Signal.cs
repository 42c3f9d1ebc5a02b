// Part of the StrangeIoC stand-in: signals with no payload and with one to three payload values.
using System;

namespace strange.extensions.signal.impl
{
    public class Signal : BaseSignal
    {
        public void AddListener(Action callback)
        {
            Add(callback, false);
        }

        /// The listener runs on the next dispatch only.
        public void AddOnce(Action callback)
        {
            Add(callback, true);
        }

        public void RemoveListener(Action callback)
        {
            Remove(callback);
        }

        /// <summary>
        /// Listeners run in the order they were added, with once-only ones mixed in among the rest,
        /// whereas StrangeIoC's Dispatch runs the typed listeners first, then the once listeners,
        /// then the base ones.
        /// </summary>
        public void Dispatch()
        {
            Fire(new object[0], d => ((Action)d)());
        }
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> callback)
        {
            Add(callback, false);
        }

        public void RemoveListener(Action<T> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1)
        {
            Fire(new object[] { type1 }, d => ((Action<T>)d)(type1));
        }

        internal override Type[] PayloadTypes
        {
            get { return new[] { typeof(T) }; }
        }
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> callback)
        {
            Add(callback, false);
        }

        public void RemoveListener(Action<T, U> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1, U type2)
        {
            Fire(new object[] { type1, type2 }, d => ((Action<T, U>)d)(type1, type2));
        }

        internal override Type[] PayloadTypes
        {
            get { return new[] { typeof(T), typeof(U) }; }
        }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> callback)
        {
            Add(callback, false);
        }

        public void RemoveListener(Action<T, U, V> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1, U type2, V type3)
        {
            Fire(new object[] { type1, type2, type3 }, d => ((Action<T, U, V>)d)(type1, type2, type3));
        }

        internal override Type[] PayloadTypes
        {
            get { return new[] { typeof(T), typeof(U), typeof(V) }; }
        }
    }
}
