/*
 * Keyed store in which the key equal to default(T), as judged by the subclass's Equals, lives in
 * its own field with a set flag instead of the dictionary. Enumeration yields that default key
 * first, if it is set, and then the dictionary keys. Because of this, the subclasses' Count() and
 * ToArray see both.
 */
using System.Collections;
using System.Collections.Generic;

namespace WELDAZO.Runner.Model {
    public abstract class LocalNotificationPlanBase<T, V> : IEnumerable<T> {
        private readonly Dictionary<T, V> _plan = new Dictionary<T, V>();
        /// <summary>
        /// The flag below is needed because a stored value equal to default(V) can't be told apart
        /// from an unset slot.
        /// </summary>
        private V    _defaultKeyValue     = default (V);
        private bool _defaultKeyIsSetted;

        protected abstract bool Equals(T first, T second);

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public V this[T key] {
            get {
                // Sending the default key here lets nullable keys use null, which Dictionary
                // itself rejects with ArgumentNullException.
                if(Equals(key, default(T))) {
                    return _defaultKeyValue;
                }
                V value;

                value = default(V);
                // A missing key gives default(V), such as null for the plan types, without
                // throwing.
                _plan.TryGetValue(key, out value);
                return value;
            }
            set {
                if(Equals(key, default(T))) {
                    _defaultKeyValue = value;
                    _defaultKeyIsSetted = true;
                } else {
                    _plan[key] = value;
                }
            }
        }

        public void Remove(T key) {
            if( Equals(key, default(T))) {
                // Both the value and the flag are cleared, so the default key stops appearing in
                // enumeration.
                _defaultKeyValue = default(V);
                _defaultKeyIsSetted = false;
            } else {
                _plan.Remove(key);
            }
        }

        /// <summary>
        /// The keys are yielded lazily from the live dictionary. A removal during enumeration would
        /// throw, so callers copy the keys first.
        /// </summary>
        public IEnumerator<T> GetEnumerator() {
            if(_defaultKeyIsSetted) {
                yield return default(T);
            }
            foreach(T key in _plan.Keys) {
                yield return key;
            }
        }


    }
}
