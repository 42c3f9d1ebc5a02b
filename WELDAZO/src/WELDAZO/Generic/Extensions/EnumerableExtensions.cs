using System;
using System.Collections.Generic;
using System.Linq;

namespace WELDAZO.Generic.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Each element is equally likely. An empty sequence gives default(T).
        /// </summary>
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T> ?? source.ToList();
            if (list.Count == 0)
            {
                return default(T);
            }
            return list[RandomUtils.Range(0, list.Count)];
        }

        public static IEnumerable<TResult> Map<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            return source.Select(selector);
        }

        /// <summary>
        /// Returns a sorted copy; the source is left as it is. Equal elements keep their order.
        /// </summary>
        public static IEnumerable<T> Sort<T>(this IEnumerable<T> source, Comparison<T> comparison)
        {
            return source.OrderBy(x => x, Comparer<T>.Create(comparison));
        }
    }
}
