/*
 * Typed view over a string-to-string dictionary: Key, PlanedTime and FireTime each read and write
 * one fixed entry, remove it on null (or empty, for Key), and return null when the entry is
 * missing. Dates go through ToString and TryParse in the current culture.
 */
using System;
using System.Collections.Generic;

namespace WELDAZO.LocalNotifications
{
	public class LocalNotificationCustomInfo: Dictionary<string, string>
	{
		const string _tokenKey = "token";
		const string _planedTimeKey = "planedTime";
		const string _fireTimeKey = "fireTime";

		public string Key
		{
			get
			{
				string value = null;
				TryGetValue(_tokenKey, out value);
				return value;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					this.Remove(_tokenKey);
				}
				else
				{
					this[_tokenKey] = value;
				}
			}
		}

		public DateTime? PlanedTime
		{
			get
			{
				DateTime result;
				string value;
				if (TryGetValue(_planedTimeKey, out value) && DateTime.TryParse(value, out result))
				{
					return result;
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value.HasValue)
				{
					// Default ToString drops fractions of a second, so a value read back loses its
					// milliseconds; a stored string that fails to parse reads as null.
					this[_planedTimeKey] = value.Value.ToString();
				}
				else
				{
					this.Remove(_planedTimeKey);
				}
			}
		}

		public DateTime? FireTime
		{
			get
			{
				DateTime result;
				string value;
				if (TryGetValue(_fireTimeKey, out value) && DateTime.TryParse(value, out result))
				{
					return result;
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value.HasValue)
				{
					this[_fireTimeKey] = value.Value.ToString();
				}
				else
				{
					this.Remove(_fireTimeKey);
				}
			}
		}
	}
}
