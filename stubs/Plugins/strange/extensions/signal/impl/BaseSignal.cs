// Part of the StrangeIoC stand-in: the listener list shared by all signals.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.impl
{
    public class BaseSignal : IBaseSignal
    {
        private class Entry
        {
            public Delegate Callback;
            public bool Once;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        /// Called on every dispatch with the signal and its payload.
        public void AddListener(Action<IBaseSignal, object[]> callback)
        {
            Add(callback, false);
        }

        public void RemoveListener(Action<IBaseSignal, object[]> callback)
        {
            Remove(callback);
        }

        /// The payload types, in order; commands get the payload injected by these types.
        internal virtual Type[] PayloadTypes
        {
            get { return Type.EmptyTypes; }
        }

        /// A listener is added once: adding it again does nothing.
        internal void Add(Delegate callback, bool once)
        {
            if (_entries.Exists(e => e.Once == once && e.Callback.Equals(callback)))
                return;
            _entries.Add(new Entry { Callback = callback, Once = once });
        }

        internal void Remove(Delegate callback)
        {
            _entries.RemoveAll(e => e.Callback.Equals(callback));
        }

        /// Calls the listeners present when the dispatch starts, in the order they were added, as a
        /// multicast delegate would: adding or removing listeners meanwhile changes later dispatches only.
        internal void Fire(object[] args, Action<Delegate> call)
        {
            foreach (var entry in _entries.ToArray())
            {
                if (entry.Once && !_entries.Remove(entry))
                    continue;
                var raw = entry.Callback as Action<IBaseSignal, object[]>;
                if (raw != null)
                    raw(this, args);
                else
                    call(entry.Callback);
            }
        }
    }
}
