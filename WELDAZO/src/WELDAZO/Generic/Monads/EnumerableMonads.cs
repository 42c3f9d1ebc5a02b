using System;
using System.Collections.Generic;

namespace WELDAZO.Generic.Monads
{
    public static class EnumerableMonads
    {
        /// <summary>
        /// Runs action on each element at once (arrays, queues, stacks, dictionaries; List has
        /// its own ForEach).
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }
    }
}
