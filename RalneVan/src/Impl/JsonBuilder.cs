/*
 * Writes JSON text step by step into one StringBuilder as callers open and close dictionaries and
 * arrays and add named or unnamed values. Each nesting depth keeps one bit of a ulong that records
 * whether it is a dictionary or an array. Named values are accepted only inside dictionaries, and
 * unnamed ones only at root or in arrays. A pending-comma flag puts separators between siblings,
 * and ToString refuses output while blocks are still open. A companion helper escapes strings and
 * chars as they are appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalneVan.Impl
{
	/// <summary>
	/// Builder producing JSON text
	/// </summary>
	internal class JsonBuilder
	{
		/// <summary>
		/// Pretty adds newlines, tab indentation by depth and a space after each name's colon; the
		/// default value 0 gives compact output.
		/// </summary>
		[Flags]
		public enum Option
		{
			Pretty	= 0x01,
		}

		#region constructors
		/// <summary>
		/// Create JSON builder with given options
		/// </summary>
		/// <param name="options">JSON building option</param>
		public JsonBuilder(Option options = default(Option))
		{
			_options = options;
		}

		/// <summary>
		/// Create JSON from given object with default options
		/// </summary>
		/// <param name="value">Value to wrap into Json</param>
		public JsonBuilder(object value, Option options = default(Option))
		{
			_options = options;
			Value(value);
		}
		#endregion constructors

		#region public
		/// <summary>
		/// Add dictionary
		/// </summary>
		/// <param name="name">Dictionary name (could be "null" to add to root/array)</param>
		/// <returns>this</returns>
		public JsonBuilder Dictionary(string name = null)
		{
			BlockValue(Context.Dictionary, name);
			return this;
		}

		/// <summary>
		/// End nearest dict (unnamed or named)
		/// </summary>
		/// <param name="name">Dictionary name (could be "null" to add to root/array)</param>
		/// <returns>this</returns>
		public JsonBuilder EndDictionary(string name = null)
		{
			End(Context.Dictionary);
			return this;
		}

		/// <summary>
		/// Add simple named value 
		/// </summary>
		/// <param name="name">Value name</param>
		/// <param name="value">Value</param>
		/// <returns>this</returns>
		public JsonBuilder Value(string name, object value)
		{
			// A null name would take the unnamed path and be checked against array context, so it
			// is rejected here instead.
			if (name == null)
			{
				throw new Exception("Name can't be null");
			}
			SimpleValue(name, value);
			return this;
		}

		/// <summary>
		/// Add simple unnamed value (only to root or to array)
		/// </summary>
		/// <param name="value">Value</param>
		/// <returns>this</returns>
		public JsonBuilder Value(object value)
		{
			SimpleValue(null, value);
			return this;
		}

		public override string ToString()
		{
			// _indent counts open blocks; for example, Dictionary() with no matching
			// EndDictionary() leaves it at 1 and makes this throw.
			if (_indent != 0)
			{
				throw new Exception("Mismatch blocks begins/ends");
			}
			return _sb.ToString();
		}
		#endregion public

		#region Private
		/// <summary>
		/// The values are stored as single bits in _context, so Array must stay 0, which is the
		/// implicit root context, and Dictionary must stay 1.
		/// </summary>
		private enum Context
		{
			Array = 0,
			Dictionary = 1,
		}

		private readonly StringBuilder _sb = new StringBuilder();
		private const char DictionaryOpen = '{';
		private const char DictionaryClose = '}';
		private const char ArrayOpen = '[';
		private const char ArrayClose = ']';
		private const string Delimiter = ":";
		private const string DelimiterPretty = ": ";

		private const char Colon = ',';
		private const char Quote = '"';
		private const char Eol = '\n';
		private const char Indent = '\t';

		private bool Pretty
		{
			get { return (_options & Option.Pretty) != 0; }
		}

		private readonly Option _options;

		private void BlockValue(Context c, string name)
		{
			// A named block must sit inside a dictionary and an unnamed one at root or in an
			// array; a comma, plus a newline in pretty mode, is written only when a sibling
			// precedes it.
			CheckContext(name != null ? Context.Dictionary : Context.Array);
			if (AppendColon())
			{
				AppendEol();
			}

			AppendIndent();
			if (name != null)
			{
				AppendName(name);
			}
			Bgn(c);
		}

		/// <summary>
		/// _first is cleared by the first simple value and never set again, so only the very first
		/// simple value of the whole output skips the leading newline.
		/// </summary>
		private bool _first = true;
		private int _indent = 0;

		/// <summary>
		/// Writes the opening bracket, goes one level deeper and records the new block's kind at
		/// that depth. Callers have already written any comma and name, and clearing _needColon
		/// keeps a comma from preceding the block's first entry.
		/// </summary>
		private void Bgn(Context c)
		{

			_sb.Append((c == Context.Dictionary) ? DictionaryOpen : ArrayOpen);
			_indent++;
			SetContext(c);
			_needColon = false;
		}

		private void End(Context c)
		{
			if (_indent <= 0)
			{
				throw new Exception("Too much ends");
			}
			// The kind is checked at the inner depth before _indent drops, so closing a dictionary
			// while an array is open throws.
			CheckContext(c);
			_indent--;

			// _needColon is true only if the block received at least one entry, so an empty block
			// closes on the same line as {} with no newline.
			if (_needColon)
			{
				AppendEol();
				AppendIndent();
			}

			_sb.Append((c == Context.Dictionary) ? DictionaryClose : ArrayClose);
			// Arms the flag so that a sibling following this closed block gets a comma.
			_needColon = true;
		}

		public void SimpleValue(string name, object value)
		{
			// Uses the same placement rule as blocks: named values need dictionary context, and
			// unnamed ones need array or root context.
			CheckContext(name != null ? Context.Dictionary : Context.Array);
			AppendColon();
			if (!_first)
			{
				AppendEol();
			}
			_first = false;

			AppendIndent();
			if (name != null)
			{
				AppendName(name);
			}
			AppendValue(value);
		}
		
		private void AppendName(string name)
		{
			_sb
				.Append(Quote)
				.Append(name)
				.Append(Quote)
				.Append(Pretty ? DelimiterPretty : Delimiter);
		}

		/// <summary>
		/// Type checks run in order and the first match wins. Strings, chars, dates, enums and
		/// other objects are quoted, while output from a nested JsonBuilder or IJsonable is
		/// inserted raw.
		/// </summary>
		private void AppendValue(object value)
		{
			if (value == null)
			{
				_sb
					.Append("null");
			}
			else if (value is string)
			{
				_sb
					.Append(Quote)
					.AppendEscaped((string) value)
					.Append(Quote);
			}
			else if (value is JsonBuilder)
			{
				// The nested builder's ToString throws if its own blocks are unbalanced.
				_sb.Append(value.ToString());
			}
			else if (value is IJsonable)
			{
				_sb.Append(((IJsonable)value).ToJSON());
			}
			else if (value is char)
			{
				_sb
					.Append(Quote)
					.AppendEscaped((char)value)
					.Append(Quote);
			}
			else if (value is DateTime)
			{
				_sb
					.Append(Quote)
					.Append(DateHelper.StringFromDate((DateTime)value))
					.Append(Quote);
			}
			else if (value is bool)
			{
				_sb.Append(((bool)value) ? "true" : "false");
			}
			else if (IsNumber(value))
			{
				// Invariant formatting keeps a dot as the decimal separator whatever the current
				// culture, so 1.5 stays 1.5.
				_sb.Append(((IConvertible)value).ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
			}
			else if (value is KeyValuePair<string, object>)
			{
				// No CheckContext or name is needed here because SimpleValue already wrote the
				// name. The pair becomes a one-entry object such as {"k":1}, and the inner Value
				// call checks dictionary context at the new depth.
				Bgn(Context.Dictionary);
				Value(((KeyValuePair<string, object>)value).Key, ((KeyValuePair<string, object>)value).Value);
				End(Context.Dictionary);
			}
			else if (value is IEnumerable<KeyValuePair<string, object>>)
			{
				Bgn(Context.Dictionary);
				foreach (var item in (IEnumerable<KeyValuePair<string, object>>) value)
				{
					Value(item.Key, item.Value);
				}
				End(Context.Dictionary);
			}
			else if (value is IEnumerable<object>)
			{
				Bgn(Context.Array);
				// Each item goes back through Value(object), so nested lists and dictionaries
				// recurse through AppendValue.
				foreach (var item in (IEnumerable<object>) value)
				{
					Value(item);
				}
				End(Context.Array);
			}
			else if (value is Enum)
			{
				_sb
					.Append(Quote)
					.Append(value)
					.Append(Quote);
			}
			else
			{
				// Any other type is written as its ToString result, escaped and quoted.
				_sb
					.Append(Quote)
					.AppendEscaped(value.ToString())
					.Append(Quote);
			}
		}

		/// <summary>
		/// Returns whether a comma was written. The first call after a block opens writes nothing
		/// and arms the flag for the next sibling.
		/// </summary>
		private bool AppendColon()
		{
			if (_needColon)
			{
				_sb.Append(Colon);
				return true;
			}
			_needColon = true;
			return false;
		}

		private void AppendEol()
		{
			if (Pretty)
			{
				_sb.Append(Eol);
			}
		}

		private void AppendIndent()
		{
			if (Pretty)
			{
				// In-Place Append is faster than less memory allocations
				// See http://stackoverflow.com/questions/16561527/c-sharp-stringbuilder-adding-strings-and-numbers
				_sb.Append(Indent, _indent);
			}
		}

		// Otherwise JSON will be invalid - missing commas
		private bool _needColon;

		/// <summary>
		/// Bit n holds the Context of nesting depth n, where 0 means array; it starts at 0, so the
		/// root behaves as an array.
		/// </summary>
		private ulong _context;

		private void SetContext(Context c)
		{
			// First clears bit _indent and every higher bit left over from earlier, deeper blocks,
			// then sets bit _indent to c. For example, with c = Dictionary and _indent = 2 the
			// mask keeps bits 0 to 2 and the OR sets bit 2.
			_context &= ~(~(ulong) c << _indent);
			_context |= (ulong) c << _indent;
		}

		private void CheckContext(Context c)
		{
			// Reads the bit for the current depth and throws, naming both kinds, when it differs
			// from the kind the caller requires.
			if (((int) (_context >> _indent) & 0x1) != (int) c)
			{
				throw new Exception("Calling " + c + " method in " + (Context) ((_context >> _indent) & 0x1) +
									" context");
			}
		}

		private static bool IsNumber(object value)
		{
			return value is sbyte
				|| value is byte
				|| value is short
				|| value is ushort
				|| value is int
				|| value is uint
				|| value is long
				|| value is ulong
				|| value is float
				|| value is double
				|| value is decimal;
		}
		#endregion Private
	}

	internal static class JsonBuilderHelpers
	{
		/// <summary>
		/// BadChars, BadSymbols and GoodSymbols are parallel arrays: index i of each refers to the
		/// same character, and each has 35 entries.
		/// </summary>
		private static readonly char[] BadChars = GenerateBadSymbols().ToArray();

		private static readonly string[] BadSymbols = GenerateBadSymbols()
			.Select(x => "" + x).ToArray();

		private static readonly string[] GoodSymbols = GenerateGoodSymbols().ToArray();

		/// <summary>
		/// Appends string to string builder with escaping
		/// </summary>
		/// <param name="sb">The string builder.</param>
		/// <param name="str">The STR.</param>
		public static StringBuilder AppendEscaped(this StringBuilder sb, string str)
		{
			// Appends first, then rewrites only the range from pos onward, so text already in the
			// builder is never touched.
			int pos = sb.Length;
			sb.Append(str);

			if (str.IndexOfAny(BadChars) != -1)
			{
				// Backslash is first in the table, so it is doubled before later replacements add
				// their own backslashes. For example, a"b becomes a\"b and not a\\"b.
				for (int i = 0; i < BadSymbols.Length; i++)
				{
					sb.Replace(BadSymbols[i], GoodSymbols[i], pos, sb.Length - pos);
				}
			}
			return sb;
		}

		/// <summary>
		/// Appends char to string builder with escaping
		/// </summary>
		/// <param name="sb">The string builder.</param>
		/// <param name="ch">The char.</param>
		public static StringBuilder AppendEscaped(this StringBuilder sb, char ch)
		{
			// A single char maps straight through the parallel tables, with no replace pass.
			int ind = System.Array.IndexOf(BadChars, ch);
			if (ind != -1)
			{
				sb.Append(GoodSymbols[ind]);
			}
			else
			{
				sb.Append(ch);
			}
			return sb;
		}

		private static IEnumerable<char> GenerateBadSymbols()
		{
			yield return '\\';
			yield return '/';
			yield return '\"';
			// Every control character below 32 is escaped.
			for (int ch = 0; ch < 32; ch++)
			{
				yield return (char)ch;
			}
		}

		private static IEnumerable<string> GenerateGoodSymbols()
		{
			yield return @"\\";
			yield return @"\/";
			yield return @"\""";

			for (int ch = 0; ch < 32; ch++)
			{
				switch (ch)
				{
					case 0x0D:
						yield return @"\r";
						break;
					case 0x0C:
						yield return @"\f";
						break;
					case 0x09:
						yield return @"\t";
						break;
					case 0x0A:
						yield return @"\n";
						break;
					case 0x08:
						yield return @"\b";
						break;
					default:
						yield return @"\u" + ch.ToString("X4");
						break;
				}
			}
		}
	}
}
