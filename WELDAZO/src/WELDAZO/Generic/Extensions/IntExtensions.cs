using System;
using System.Collections.Generic;

namespace WELDAZO.Generic.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// Calls action with 0 to count - 1 in order; a count of zero or less calls nothing.
        /// </summary>
        public static void Times(this int count, Action<int> action)
        {
            for (var i = 0; i < count; i++)
            {
                action(i);
            }
        }

        /// <summary>
        /// Both ends are included: 3.EnumerateTo(5) gives 3, 4, 5. An end below the start gives
        /// nothing.
        /// </summary>
        public static IEnumerable<int> EnumerateTo(this int from, int to)
        {
            for (var i = from; i <= to; i++)
            {
                yield return i;
            }
        }
    }
}
