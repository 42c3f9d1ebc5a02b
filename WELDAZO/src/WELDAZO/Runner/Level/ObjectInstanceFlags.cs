/*
 * Bit flags for a placed object; Mirror is the only flag.
 */
using System;

namespace WELDAZO.Runner.Level
{
    [Flags]
    public enum ObjectInstanceFlags
    {
        None = 0,
        Mirror = 1 << 0
    }
}
