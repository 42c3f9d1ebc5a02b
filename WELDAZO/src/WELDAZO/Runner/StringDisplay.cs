/*
 * Formats numbers for display: whole numbers with a chosen group separator using a shared
 * invariant-culture format, and prices as a currency prefix plus two decimals.
 */
using System.Globalization;
using UnityEngine;

namespace WELDAZO.Runner
{
	public class StringDisplay : MonoBehaviour
	{

		private static NumberFormatInfo _nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();

		public static string GetStringWithSeparator(float number, string separator = " ")
		{
			_nfi.NumberGroupSeparator = separator;
			var stringNumber = number.ToString("N0", _nfi);
			return stringNumber;
		}

		public static string GetPriceString(float number, string currency = "$")
		{
			string stringNumber = currency + number.ToString("N2");
			return stringNumber;
		}
	}

}
