using System;

namespace WELDAZO.Generic.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Blank means null, empty or only white space.
        /// </summary>
        public static bool IsBlank(this string str)
        {
            return string.IsNullOrEmpty(str) || str.Trim().Length == 0;
        }

        public static bool IsNotBlank(this string str)
        {
            return !str.IsBlank();
        }

        /// <summary>
        /// Unlike IsNotBlank, a string of spaces counts as not empty.
        /// </summary>
        public static bool IsNotEmpty(this string str)
        {
            return !string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Two nulls are equal; null and a string are not.
        /// </summary>
        public static bool EqualsIgnoreCase(this string str, string other)
        {
            return string.Equals(str, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
