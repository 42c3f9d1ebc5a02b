/*
 * Log levels numbered 1 to 6, so no member equals zero.
 */
using com.adjust.sdk;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Verbose = 1,
        Debug   = 2,
        Info    = 3,
        Warn    = 4,
        Error   = 5,
        Assert  = 6
    }
}
