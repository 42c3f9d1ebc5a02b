/*
 * Reads a SettingsAttribute applied at assembly level to the assembly that holds a given type, and
 * keeps the first result in a static field for the life of the process. If no such attribute
 * exists, it logs a warning and uses an instance made with the parameterless constructor instead.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace RalneVan.Impl
{
    public class SettingsAttribute : Attribute, ISettings
    {
        [DefaultValue("")]
        public string URL { get; private set; }

        [DefaultValue("")]
        public string ApiToken { get; private set; }

        [DefaultValue("")]
        public string PushToken { get; private set; }

        [DefaultValue("")]
        public string GoogleIapKey { get; private set; }

        public SettingsAttribute()
        {
        }

        public SettingsAttribute(string URL, string ApiToken, string PushToken, string GoogleIapKey)
        {
            this.URL = URL;
            this.ApiToken = ApiToken;
            this.PushToken = PushToken;
            this.GoogleIapKey = GoogleIapKey;
        }

        private static SettingsAttribute _instance;

        public static SettingsAttribute Instance(Type anchorType)
        {
            // After the first call, anchorType is ignored: later calls return the cached result
            // even for a type from another assembly.
            return _instance ?? (_instance = FindSettings(anchorType));
        }

        private static SettingsAttribute FindSettings(Type anchorType)
        {
            var assembly = Assembly.GetAssembly(anchorType);
            var custAttrs = assembly.GetCustomAttributes(typeof(SettingsAttribute), true);
            if (custAttrs.Length > 0)
            {
                // Only the first match is used when several are found.
                return custAttrs[0] as SettingsAttribute;
            }
            Log.W("Settings attribute not found in assembly " + assembly);
            // This fallback is cached too, so the lookup is not repeated.
            return new SettingsAttribute();
        }
    }
}
