using System;
using System.Linq;

namespace WELDAZO.Generic
{
    public static class EnumUtils
    {
        /// <summary>
        /// The largest value of the enum as an int (with values 0 to 4 this is 4, so arrays
        /// indexed by the enum need GetMaxValue + 1 slots).
        /// </summary>
        public static int GetMaxValue<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<object>().Max(v => Convert.ToInt32(v));
        }

        public static int GetValuesCount<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Length;
        }
    }
}
