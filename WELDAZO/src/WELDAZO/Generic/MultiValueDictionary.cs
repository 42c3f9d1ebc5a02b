using System.Collections.Generic;

namespace WELDAZO.Generic
{
    /// <summary>
    /// A dictionary holding a list of values per key; values under one key keep the order they
    /// were added in.
    /// </summary>
    public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!TryGetValue(key, out values))
            {
                values = new List<TValue>();
                Add(key, values);
            }
            values.Add(value);
        }
    }
}
