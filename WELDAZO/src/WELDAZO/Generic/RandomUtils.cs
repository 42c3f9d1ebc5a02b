using System.Collections.Generic;
using System.Linq;

namespace WELDAZO.Generic
{
    /// <summary>
    /// Random numbers from Unity's generator.
    /// </summary>
    public static class RandomUtils
    {
        /// <summary>
        /// min and max are both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// max is excluded: Range(1, 3) gives 1 or 2. When max is not above min, min is returned.
        /// </summary>
        public static int Range(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// 0 to max - 1.
        /// </summary>
        public static int Next(int max)
        {
            return Range(0, max);
        }

        /// <summary>
        /// Picks a value with probability weight / sum of weights; values with a weight of zero or
        /// less are never picked. Gives default(T) when no weight is positive.
        /// </summary>
        public static T GetRandomWeightedValue<T>(IEnumerable<Tuple<T, int>> weightedValues)
        {
            var values = weightedValues.Where(v => v.Second > 0).ToList();
            var roll = Range(0, values.Sum(v => v.Second));
            foreach (var value in values)
            {
                if (roll < value.Second)
                {
                    return value.First;
                }
                roll -= value.Second;
            }
            return default(T);
        }
    }
}
