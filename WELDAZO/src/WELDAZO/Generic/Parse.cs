using System;

namespace WELDAZO.Generic
{
    public static class Parse
    {
        /// <summary>
        /// The enum value named by value (case-sensitive); throws ArgumentException for an
        /// unknown name.
        /// </summary>
        public static TEnum ToEnum<TEnum>(string value) where TEnum : struct
        {
            return (TEnum)Enum.Parse(typeof(TEnum), value);
        }
    }
}
