/*
 * Throws an exception naming the calling file and line when a condition is false; the calls
 * compile away unless ENABLE_ASSERT is defined.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace RalneVan
{
	internal static class Assert
	{
		[Conditional("ENABLE_ASSERT")]
		public static void Is(bool condition, string message = null)
		{
			if (!condition)
			{
				var sb = new StringBuilder();
				sb.Append("ASSERT");

				if (!string.IsNullOrEmpty(message))
				{
					sb.Append(" : ").Append(message);
				}

				var trace = new StackTrace(true);
				// Frame 1 is the caller of Is.
				var frame = trace.GetFrame(1);
				sb.Append(" (at ").Append(frame.GetFileName()).Append(":").Append(frame.GetFileLineNumber()).Append(")");

				throw new Exception(sb.ToString());
			}
		}
	}
}
