/*
 * Run environment for the Adjust SDK; Sandbox is the zero default.
 */
using com.adjust.sdk;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox    = 0,
        Production = 1
    }
}
