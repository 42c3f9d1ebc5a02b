using System;
using System.Globalization;

namespace RalneVan.Impl
{
	/// <summary>
	/// Dates as the SDK writes them into JSON and logs: ISO 8601 in UTC to the second.
	/// </summary>
	internal static class DateHelper
	{
		private const string Format = "yyyy-MM-dd'T'HH:mm:ss'Z'";

		/// <summary>
		/// A local or unspecified date is taken as local time and converted to UTC first, e.g.
		/// 1 June 2015 12:30 UTC gives "2015-06-01T12:30:00Z".
		/// </summary>
		public static string StringFromDate(DateTime date)
		{
			return date.ToUniversalTime().ToString(Format, CultureInfo.InvariantCulture);
		}
	}
}
