using System;
using System.Diagnostics;

namespace JetBrains.Annotations
{
	/// <summary>
	/// Indicates that the marked method builds string by format pattern and (optional) arguments.
	/// Parameter, which contains format string, should be given in constructor. The format string
	/// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
	public sealed class StringFormatMethodAttribute : Attribute
	{
		/// <summary>
		/// Hidden from debugger views. It is assigned only through the setter-only property below,
		/// and this class has no reader for it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _formatParameterName;
		/// <param name="formatParameterName">
		/// Specifies which parameter of an annotated method should be treated as format-string
		/// </param>
		public StringFormatMethodAttribute(string formatParameterName)
		{
			FormatParameterName = formatParameterName;
		}

		private string FormatParameterName { set { _formatParameterName = value; } }
	}
}
