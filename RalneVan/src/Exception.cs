/*
 * Library exception type that tags its message with a bracketed prefix.
 */
using System;

namespace RalneVan
{
    public class Exception : System.Exception
    {
        public Exception(string msg) : base(msg) { }
        public override string Message { get { return "[RalneVan] " + base.Message; } }
    }
}
