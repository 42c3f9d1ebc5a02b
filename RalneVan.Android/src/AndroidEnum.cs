/*
 * Maps C# values onto Java enum constants by their string names. The constructor reads every
 * constant of the named Java enum once, and Convert then looks one up by the C# value's ToString.
 */
using UnityEngine;
using System.Collections.Generic;


namespace RalneVan.Android {

    internal class AndroidEnum<T> {
        private readonly IDictionary<string, AndroidJavaObject> _values = new Dictionary<string, AndroidJavaObject>();
        
        public AndroidEnum(string className) {
            AndroidJavaClass enumClass = new AndroidJavaClass(className);
            AndroidJavaObject enumValues = enumClass.CallStatic<AndroidJavaObject>("values");
            var values = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(enumValues.GetRawObject());
            
            foreach(AndroidJavaObject value in values) {
                string str = value.Call<string>("toString");
                // Dictionary.Add throws if two constants give the same toString result.
                _values.Add(str, value);
            }      
        }
        
        public AndroidJavaObject Convert(T value) {
            return _values[value.ToString()];
        }
    }

}
