using System;
using System.Linq;
using JetBrains.Annotations;
using RalneVan.Accounts;
using UnityEngine;

namespace RalneVan.Android
{
    /// <summary>
    /// Conversions between the Java SDK's objects and the C# ones: enums by name, java.util.Date,
    /// java.util.UUID, Java arrays and lists.
    /// </summary>
    internal static class AndroidHelper
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The constant of the Java enum class whose name is the value's name.
        /// </summary>
        public static AndroidJavaObject ToAndroidEnum<T>(string className, T value)
        {
            return new AndroidEnum<T>(className).Convert(value);
        }

        /// <summary>
        /// The C# value named as the Java constant, e.g. the Java Daily gives TimeScope.Daily; an
        /// unknown name throws.
        /// </summary>
        public static T FromAndroidEnum<T>(this AndroidJavaObject value)
        {
            return (T) Enum.Parse(typeof(T), value.Call<string>("toString"));
        }

        /// <summary>
        /// A java.util.Date as a UTC date.
        /// </summary>
        public static DateTime ConvertDateTime([NotNull] this AndroidJavaObject date)
        {
            return UnixEpoch.AddMilliseconds(date.Call<long>("getTime"));
        }

        public static DateTime ConvertDateTime([CanBeNull] AndroidJavaObject date, DateTime defaultValue)
        {
            return date != null ? date.ConvertDateTime() : defaultValue;
        }

        /// <summary>
        /// A java.util.UUID, or null for no id (which the Java SDK reads as the main account).
        /// </summary>
        [CanBeNull]
        public static AndroidJavaObject ConvertUid(this Guid? uid)
        {
            return uid.HasValue
                ? new AndroidJavaClass("java.util.UUID").CallStatic<AndroidJavaObject>("fromString", uid.Value.ToString())
                : null;
        }

        public static Guid? ConvertUid([CanBeNull] AndroidJavaObject uid)
        {
            return uid != null ? new Guid(uid.Call<string>("toString")) : (Guid?) null;
        }

        public static Guid ConvertUidNotNull([NotNull] AndroidJavaObject uid)
        {
            Assert.Is(uid != null, "uid is null");
            return new Guid(uid.Call<string>("toString"));
        }

        /// <summary>
        /// Converts each element of a Java array; a null array gives null.
        /// </summary>
        [CanBeNull]
        public static T[] ConvertArray<T>([CanBeNull] this AndroidJavaObject array, Func<AndroidJavaObject, T> converter)
        {
            return array != null
                ? AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(array.GetRawObject()).Select(converter).ToArray()
                : null;
        }

        /// <summary>
        /// Converts each element of a java.util.List.
        /// </summary>
        public static T[] ConvertList<T>([NotNull] this AndroidJavaObject list, Func<AndroidJavaObject, T> converter)
        {
            return list.Call<AndroidJavaObject>("toArray").ConvertArray(converter);
        }

        [NotNull]
        public static IAccount GetAccount(this Guid? accountId)
        {
            return SdkAndroid.GetAccount(accountId);
        }
    }
}
