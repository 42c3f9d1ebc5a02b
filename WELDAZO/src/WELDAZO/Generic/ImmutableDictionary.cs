using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WELDAZO.Generic
{
    /// <summary>
    /// A read-only copy of a dictionary: later changes to the source are not seen.
    /// (System.Collections.Immutable's type has no constructor from a dictionary.)
    /// </summary>
    public class ImmutableDictionary<TKey, TValue> : ReadOnlyDictionary<TKey, TValue>
    {
        public ImmutableDictionary(IDictionary<TKey, TValue> source)
            : base(new Dictionary<TKey, TValue>(source))
        {
        }
    }
}
