// Stands in for the Adjust SDK's Adjust class (com.adjust.sdk; AdjustEnvironment and AdjustLogLevel are
// in the tree): tracked events are written to the log.
using UnityEngine;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Debug.Log("Adjust: " + adjustEvent);
        }
    }
}
