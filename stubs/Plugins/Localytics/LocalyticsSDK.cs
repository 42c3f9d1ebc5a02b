// Stands in for LocalyticsSDK, the Localytics analytics calls the game makes (in the namespace the
// caller imports): the session, events and screens are written to the log.
using RalneVan.Events;
using UnityEngine;

namespace WELDAZO.LocalyticsWrapper
{
    public static class LocalyticsSDK
    {
        public static void StartSession()
        {
            Debug.Log("Localytics: session started");
        }

        public static void TagEvent(string eventName, Props attributes, long customerValueIncrease = 0)
        {
            Debug.Log("Localytics: event " + eventName + " " + attributes + (customerValueIncrease != 0 ? " value " + customerValueIncrease : string.Empty));
        }

        public static void TagScreen(string screenName)
        {
            Debug.Log("Localytics: screen " + screenName);
        }
    }
}
