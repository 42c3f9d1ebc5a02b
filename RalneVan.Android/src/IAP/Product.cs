/*
 * Wraps a product object from the Android Java side and copies its fields into read-only C#
 * properties. FromJavaObject reads every field once through JNI calls and turns the Java content
 * map into a string dictionary. The Java reference is kept until Dispose releases it. ToString
 * writes one "Name:value" line per property for display or logging.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalneVan.IAP;

namespace RalneVan.Android.IAP
{
    /// <summary>
    /// All setters are private, so values are fixed once FromJavaObject has filled them.
    /// </summary>
    internal class Product : IProduct, IDisposable
    {
        // Properties

        public string Identifier
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public string LocalPrice
        {
            get;
            private set;
        }

        public bool IsConsumable
        {
            get;
            private set;
        }

        public string Currency
        {
            get;
            private set;
        }

        public float Price
        {
            get;
            private set;
        }

        public IDictionary<string, string> Content
        {
            get;
            private set;
        }

        public AndroidJavaObject AndroidJavaObject
        {
            get;
            private set;
        }

        // Dispose

        public void Dispose()
        {
            // Releases only the wrapped Java reference. The strings and numbers already copied
            // into the properties stay readable afterwards.
            this.AndroidJavaObject.Dispose();
        }

        // ToString

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.Append("Identifier:").AppendLine(this.Identifier);
            sb.Append("Title:").AppendLine(this.Title);
            sb.Append("Description:").AppendLine(this.Description);
            sb.Append("LocalPrice:").AppendLine(this.LocalPrice);
            sb.Append("IsConsumable:").AppendLine(this.IsConsumable.ToString());
            sb.Append("Currency:").AppendLine(this.Currency);
            sb.Append("Price:").AppendLine(this.Price.ToString());
            sb.Append("Content: ").AppendLine(this.ContentToString());

            return sb.ToString();
        }

        // Factory method

        public static IProduct FromJavaObject(AndroidJavaObject obj)
        {
            // Each Call name must match a method on the Java object. A mismatch fails at run time,
            // not at compile time.
            var product = new Product
            {
                AndroidJavaObject = obj,
                Identifier = obj.Call<string>("getProductId"),
                Title = obj.Call<string>("getTitle"),
                Description = obj.Call<string>("getDescription"),
                LocalPrice = obj.Call<string>("getLocalPrice"),
                IsConsumable = obj.Call<bool>("isConsumable"),
                Currency = obj.Call<string>("getCurrency"),
                Price = obj.Call<float>("getPrice"),
            };

            // Content stays null when getContent returns no object, and ContentToString keeps that
            // null.
            product.Content = ContentFromJavaObject(obj.Call<AndroidJavaObject>("getContent"));

            return product;
        }

        // Helpers

        private static IDictionary<string, string> ContentFromJavaObject(AndroidJavaObject json)
        {
            // A null map gives a null dictionary rather than an empty one, so callers can tell "no
            // content" from "empty content".
            if (json == null)
                return null;

            var dict = new Dictionary<string, string>();

            AndroidJavaObject keySet = json.Call<AndroidJavaObject>("keySet"); // java.util.Set<K>
            AndroidJavaObject keyArray = keySet.Call<AndroidJavaObject>("toArray"); // K[]
            AndroidJavaObject[] keys = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(keyArray.GetRawObject()); // Does not call its constructor, so AVOID DISPOSING.
            foreach (AndroidJavaObject key in keys)
            {
                AndroidJavaObject value = json.Call<AndroidJavaObject>("get", key); // V
                // Keys and values are both stored as their Java toString text. Dictionary.Add
                // throws if two Java keys produce the same string.
                dict.Add(key.Call<string>("toString"), value.Call<string>("toString"));
            }

            return dict;
        }

        private string ContentToString()
        {
            // For null, AppendLine in ToString writes nothing after "Content: ".
            if (this.Content == null)
                return null;

            var sb = new StringBuilder();

            sb.Append("{ ");
            // Aggregate throws on an empty sequence, hence the count check. An empty map prints "{
            // }", and {a:1, b:2} prints "{ a:1, b:2 }".
            if (this.Content.Count > 0)
                sb.Append(this.Content.Select(p => p.Key + ":" + p.Value).Aggregate((a, b) => a + ", " + b));

            sb.Append(" }");

            return sb.ToString();
        }
    }
}
