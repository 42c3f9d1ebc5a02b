/*
 * Reads typed values by key from a parsed JSON dictionary and never throws. When an entry is
 * missing, null or unparseable, it logs an error and returns a default: null for strings and false
 * for bools.
 */
using System;
using System.Collections.Generic;
using RalneVan.Impl.Common;

namespace RalneVan.Impl
{
	public static class JsonUtils
	{
		public static string GetString(this IDictionary<string, object> json, string key)
		{
			return GetStringImpl(json, key, null, true);
		}

		public static bool GetBool(this IDictionary<string, object> json, string key)
		{
			return GetBoolImpl(json, key, false, true);
		}

		private static string GetStringImpl(IDictionary<string, object> json, string key, string defaultValue, bool mandatory)
		{
			object obj;

			if (json != null && json.TryGetValue(key, out obj) && obj != null)
			{
				return obj.ToString();
			}

			if (mandatory)
			{
				Log.E("Missing entry: " + key + "");
			}
			return defaultValue;			
		}

		private static bool GetBoolImpl(IDictionary<string, object> json, string key, bool defaultValue, bool mandatory)
		{
			object obj;

			if (json != null && json.TryGetValue(key, out obj) && obj != null)
			{
				try
				{
					// The text is lowercased so that "True" parses; empty or "null" text falls
					// through to the missing-entry log. Unparseable text logs twice, once for the
					// parse failure and once as missing, and returns false.
					var str = obj.ToString().ToLower();
					if (StringIsNotNull(str))
					{
						return bool.Parse(str);
					}
				}
				catch (Exception)
				{
					Log.E("Can't parse '" + obj + "' as bool");
				}
			}

			if (mandatory)
			{
				Log.E("Missing entry: " + key + "");
			}
			return defaultValue;
		}

		private static bool StringIsNotNull(string str)
		{
			return !String.IsNullOrEmpty(str) && !str.Equals("null", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
